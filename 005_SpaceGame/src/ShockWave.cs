/*
 * Draws an expanding shockwave billboard, with an optional short white flash at its centre. update
 * grows the radius at a fixed rate and removes the object once the radius reaches maxRadius. draw
 * renders a quad of that radius through the shared billboard effect, with its brightness set by
 * how far the wave has grown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    public class ShockWave : GameObject
    {
        public Vector3 viewerPosition;
        public Texture2D texture;
        public float maxRadius;
        bool isExplosion;
        Matrix world;
        float explosionSize = 0.1f;
        /// <summary>
        /// Flash lifetime in milliseconds; it counts down to about -300, and the flash shows only
        /// while the value is 0 or more.
        /// </summary>
        float remainingFlashTime = 300;

        public ShockWave(Texture2D pTexture, Vector3 pPosition, Vector3 pViewerPosition, float pSize, bool pIsExplosion)
        {
            Name = "BillBoard";
            texture = pTexture;
            Position = pPosition;
            viewerPosition = pViewerPosition;
            BS_Radius = 0;
            isExplosion = pIsExplosion;
            if (isExplosion)
            {
                // A radius of 5000 also keeps explosions from flashing, because draw allows the
                // flash only below a maxRadius of 4000.
                maxRadius = 5000;
            }
            else
            {
                maxRadius = pSize*40;
            }
            // About one wave in four gets no flash.
            if (globals.rand.NextDouble() > 0.75)
                remainingFlashTime = 0;
        }


        protected override void update(GameTime gameTime)
        {                                    
            if (BS_Radius >=  maxRadius) 
            {
                remove();
            }
            else
            {
                // Grows by 1750 units per second of game time, so an explosion wave takes about
                // 2.9 seconds to reach 5000.
                BS_Radius += (float)gameTime.ElapsedGameTime.TotalSeconds * 1750;
            }
            if(remainingFlashTime > -300)
                remainingFlashTime -= gameTime.ElapsedGameTime.Milliseconds;
        }

        public override  void draw()
       {

            if (texture != null)
            {
                globals.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                // Tests against the depth buffer without writing to it, so the translucent quad
                // does not hide what is drawn after it.
                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

                globals.effects["billboardEffect"].Parameters["baseTexture"].SetValue(texture);
                // Faces the viewer position fixed at construction, not the current camera
                // position.
                world = Matrix.CreateBillboard(Position, viewerPosition, Vector3.Up, globals.camera.cameraTarget);
                globals.effects["billboardEffect"].Parameters["worldViewProj"].SetValueTranspose(world * globals.view * globals.proj);
                // With r = BS_Radius/maxRadius, age is r(1-r)^2 times 6.7. It is 0 at the start
                // and end, and peaks near 1 at r = 1/3 (4/27 × 6.7 ≈ 0.99).
                globals.effects["billboardEffect"].Parameters["age"].SetValue((float)((BS_Radius / maxRadius) * (1 - BS_Radius / maxRadius) * (1 - BS_Radius / maxRadius) * 6.7));
                globals.effects["billboardEffect"].Techniques[0].Passes[0].Apply();
                globals.quadRenderer.Render(Vector3.Zero, new Vector2(BS_Radius));


                if (remainingFlashTime >= 0 && maxRadius < 4000)
                {
                    globals.effects["billboardEffect"].Parameters["baseTexture"].SetValue(globals.textures["Flash_White"]);
                    world = Matrix.CreateBillboard(Position, globals.camera.position, Vector3.Up, globals.camera.cameraTarget);
                    globals.effects["billboardEffect"].Parameters["age"].SetValue(1.0f);
                    globals.effects["billboardEffect"].Techniques[0].Passes[0].Apply();
                    if (remainingFlashTime >= 0)
                        globals.quadRenderer.Render(Vector3.Zero, new Vector2(remainingFlashTime / 80) * globals.textures["Flash_White"].Width);
                }


                // Restores the default states, so later opaque drawing is neither blended nor left
                // without depth writes.
                globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }
        }
        public override RenderPriority RenderPriority { get { return RenderPriority.Shockwave; } }
    }
}
