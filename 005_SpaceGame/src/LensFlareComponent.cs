using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// The sun's glow and the lens flares along the line from it through the screen
    /// centre. The sun lies infinitely far away in the direction -LightDirection.
    /// </summary>
    public class LensFlareComponent : DrawableGameComponent
    {
        public Vector3 LightDirection;
        public Matrix View;
        public Matrix Projection;

        // Place on the line (0 the sun, 1 the screen centre, 2 mirrored), size, colour, texture index.
        private static readonly (float position, float scale, Color color, int texture)[] my_flares =
        {
            (-0.4f, 0.6f, new Color(60, 30, 60), 1),
            (0.4f, 0.5f, new Color(80, 200, 160), 1),
            (1.3f, 1.1f, new Color(90, 60, 40), 1),
            (0.8f, 0.8f, new Color(160, 60, 40), 2),
            (0.2f, 0.3f, new Color(40, 160, 200), 2),
            (1.6f, 1.5f, new Color(30, 60, 110), 3),
        };
        private static readonly string[] my_texture_names =
        {
            @"Content\Textures\glow", @"Content\Textures\flare1", @"Content\Textures\flare2", @"Content\Textures\flare3"
        };

        private Texture2D[] my_textures;
        private SpriteBatch my_batch;

        public LensFlareComponent(Game game)
            : base(game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // Initialize runs before the graphics device exists; the textures come with the first frame.
            if (my_textures == null)
            {
                my_textures = new Texture2D[my_texture_names.Length];
                for (int i = 0; i < my_textures.Length; i++)
                {
                    my_textures[i] = Game.Content.Load<Texture2D>(my_texture_names[i]);
                }
                my_batch = new SpriteBatch(GraphicsDevice);
            }

            // A direction (w = 0) projects without the camera's translation.
            Vector4 clip = Vector4.Transform(new Vector4(-LightDirection, 0), View * Projection);
            // W ≤ 0 means the sun is behind the camera; projecting it would mirror it onto the
            // screen.
            if (clip.W <= 0)
                return;
            Viewport viewport = GraphicsDevice.Viewport;
            // Maps the -1..1 range to pixels. Y is flipped because screen Y grows downward, so
            // (0,0) lands on the centre.
            Vector2 light = new Vector2((clip.X / clip.W + 1) * viewport.Width / 2, (1 - clip.Y / clip.W) * viewport.Height / 2);
            Vector2 centre = new Vector2(viewport.Width, viewport.Height) / 2;

            // Additive blending makes overlapping flares brighten rather than cover each other.
            my_batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            Texture2D glow = my_textures[0];
            // The glow is always 400 px wide, whatever the texture size.
            my_batch.Draw(glow, light, null, Color.White, 0, new Vector2(glow.Width, glow.Height) / 2, 400f / glow.Width, SpriteEffects.None, 0);
            foreach (var flare in my_flares)
            {
                Texture2D texture = my_textures[flare.texture];
                // Flares are scale × 128 px wide; 1.5 gives 192 px.
                my_batch.Draw(texture, Vector2.Lerp(light, centre, flare.position), null, flare.color, 0,
                    new Vector2(texture.Width, texture.Height) / 2, flare.scale * 128f / texture.Width, SpriteEffects.None, 0);
            }
            my_batch.End();
        }
    }
}
