/*
 * Reads back the finished frame on the CPU and keeps its bright parts as averages of 4x4 blocks.
 * It blurs them with two box passes and draws them back stretched over the whole screen with
 * additive blending. Only what is on the back buffer when Draw runs can glow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Bloom post-processing: Draw takes what is on the back buffer, keeps its parts
    /// brighter than the threshold at quarter resolution, blurs them and adds them
    /// back onto the screen as a glow.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings Settings = BloomSettings.PresetSettings[0];

        private Color[] my_screen;
        private Vector3[] my_bright;
        private Vector3[] my_blurred;
        private Color[] my_glow;
        private Texture2D my_glow_texture;
        private SpriteBatch my_batch;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // With zero intensity, as in the "Off" preset, nothing is read back or computed.
            if (Settings.BloomIntensity <= 0)
                return;

            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;
            int w = width / 4, h = height / 4;
            // The buffers are made once and made again only when the number of back buffer pixels
            // changes. The glow arrays and texture use the quarter size w by h.
            if (my_screen == null || my_screen.Length != width * height)
            {
                my_screen = new Color[width * height];
                my_bright = new Vector3[w * h];
                my_blurred = new Vector3[w * h];
                my_glow = new Color[w * h];
                my_glow_texture = new Texture2D(GraphicsDevice, w, h);
                my_batch = new SpriteBatch(GraphicsDevice);
            }
            GraphicsDevice.GetBackBufferData(my_screen);

            Vector3 threshold = new Vector3(Settings.BloomThreshold);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int r = 0, g = 0, b = 0;
                    for (int i = 0; i < 16; i++)
                    {
                        // i / 4 gives the row and i % 4 the column inside the 4x4 block that this
                        // quarter-resolution pixel covers.
                        Color c = my_screen[(y * 4 + i / 4) * width + x * 4 + i % 4];
                        r += c.R;
                        g += c.G;
                        b += c.B;
                    }
                    // Divides the block sum by 16 * 255 to get the average in 0..1, then maps the
                    // threshold..1 range onto 0..1 and drops negatives. With threshold 0.25, an
                    // average of 0.625 gives (0.625 - 0.25) / 0.75 = 0.5, and an average of 0.2
                    // gives 0.
                    my_bright[y * w + x] = Vector3.Max(Vector3.Zero, (new Vector3(r, g, b) / (16 * 255f) - threshold) / (1 - Settings.BloomThreshold));
                }
            }

            int radius = (int)Settings.BlurAmount;
            // The first pass blurs along the rows (h lines of w elements, one apart). The second
            // blurs along the columns (w lines of h elements, w apart) and writes back into
            // my_bright, which is why the glow is built from my_bright.
            Blur(my_bright, my_blurred, h, w, w, 1, radius);
            Blur(my_blurred, my_bright, w, h, 1, w, radius);
            for (int i = 0; i < my_glow.Length; i++)
            {
                // Scaling by the intensity can push a channel above 1. Color clamps it to full
                // brightness.
                my_glow[i] = new Color(my_bright[i] * Settings.BloomIntensity);
            }
            my_glow_texture.SetData(my_glow);

            my_batch.Begin(SpriteSortMode.Immediate, BlendState.Additive, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            my_batch.Draw(my_glow_texture, new Rectangle(0, 0, width, height), Color.White);
            my_batch.End();
        }

        // Box blur of each of the lines (lineStep apart) along its length elements (step apart).
        private static void Blur(Vector3[] source, Vector3[] target, int lines, int length, int lineStep, int step, int radius)
        {
            for (int line = 0; line < lines; line++)
            {
                for (int i = 0; i < length; i++)
                {
                    Vector3 sum = Vector3.Zero;
                    for (int j = i - radius; j <= i + radius; j++)
                    {
                        // Indices beyond the ends are clamped, so edge pixels are repeated. With
                        // radius 4, each output is the mean of 9 samples.
                        sum += source[line * lineStep + MathHelper.Clamp(j, 0, length - 1) * step];
                    }
                    target[line * lineStep + i * step] = sum / (2 * radius + 1);
                }
            }
        }
    }
}
