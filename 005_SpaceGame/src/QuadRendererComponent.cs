using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Draws a textured quad with the effect pass the caller has applied (the billboard
    /// effect, whose worldViewProj places it).
    /// </summary>
    public class QuadRendererComponent : DrawableGameComponent
    {
        private VertexPositionTexture[] my_vertices = new VertexPositionTexture[4];

        public QuadRendererComponent(Game game)
            : base(game)
        {
            // V is 1 on the bottom vertices and 0 on the top ones, so the texture's top row lands
            // at +Y.
            my_vertices[0].TextureCoordinate = new Vector2(0, 1);
            my_vertices[1].TextureCoordinate = new Vector2(1, 1);
            my_vertices[2].TextureCoordinate = new Vector2(0, 0);
            my_vertices[3].TextureCoordinate = new Vector2(1, 0);
        }

        /// <summary>
        /// Draws the quad in the XY plane around center, reaching halfSize to each side,
        /// front-facing when seen from -Z (as Matrix.CreateBillboard turns it to the camera).
        /// </summary>
        public void Render(Vector3 center, Vector2 halfSize)
        {
            // The order bottom-left, bottom-right, top-left, top-right forms the two-triangle
            // strip. Reordering changes which side faces the camera.
            my_vertices[0].Position = center + new Vector3(-halfSize.X, -halfSize.Y, 0);
            my_vertices[1].Position = center + new Vector3(halfSize.X, -halfSize.Y, 0);
            my_vertices[2].Position = center + new Vector3(-halfSize.X, halfSize.Y, 0);
            my_vertices[3].Position = center + new Vector3(halfSize.X, halfSize.Y, 0);
            // Two primitives come from four strip vertices. They are drawn with whatever effect
            // pass was applied beforehand.
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, my_vertices, 0, 2);
        }
    }
}
