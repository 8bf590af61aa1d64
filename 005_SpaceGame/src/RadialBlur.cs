/*
 * Applies a full-screen post-process blur whose width follows the first player's ship velocity.
 * draw copies the finished back buffer into a texture and redraws it through the post_radialBlur
 * effect. Setting isEnabled makes Update fade an intensity between 0 and 1, and that intensity
 * scales the blur width, so switching the blur on or off eases in over a tenth of a second. The
 * static DrawRadialBlur flag, exposed in the debug menu, suppresses drawing whatever the instance
 * state.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Velronor.GUI.DebugMenu;

namespace SpaceGame 
{
    public class RadialBlur
    {
        [DebugMenuItemBoolean("Rendering.Radial Blur", DefaultBooleanNames.EnabledDisabled)]
        public static bool DrawRadialBlur = true;
        public bool my_is_enabled;

        private RenderTarget2D colorRT;
        private RenderTarget2D depthRT;
        private Texture2D resolveTarget;
        private Color[] resolveData;
        private float my_intensity = 0;

        public bool isEnabled
        {
            get { return my_is_enabled; }
            set { my_is_enabled = value; }
        }
        /// <summary>
        /// Starts the effect with zero blur width and the Main technique. It then sizes a texture
        /// and a Color array to the back buffer's width, height and format, so the frame can be
        /// copied into them.
        /// </summary>
        public RadialBlur()
        {
            globals.effects["post_radialBlur"].Parameters["BlurWidth"].SetValue(0);
            globals.effects["post_radialBlur"].CurrentTechnique = globals.effects["post_radialBlur"].Techniques["Main"];

            PresentationParameters pp = globals.graphics.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            colorRT = new RenderTarget2D(globals.graphics.GraphicsDevice, width, height, false, format, DepthFormat.None, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
            resolveTarget = new Texture2D(globals.graphics.GraphicsDevice, width, height, false, format);
            resolveData = new Color[width * height];

        }
        public void draw()
        {
            if (my_intensity > 0 && DrawRadialBlur)
            {

                if (globals.players.Count > 0)
                {
                    // The width is the ship velocity scaled by -0.015 and by the current
                    // intensity. With no players, the width from the previous frame is kept.
                    globals.effects["post_radialBlur"].Parameters["BlurWidth"].SetValue((-globals.players[0].ship.CurVel * 0.015f) * my_intensity);
                }
                globals.effects["post_radialBlur"].Parameters["BlurStart"].SetValue(1);
                // Reads the back buffer into resolveData and uploads it to resolveTarget, giving
                // the shader a copy of the finished frame as its input.
                globals.graphics.GraphicsDevice.GetBackBufferData(resolveData);
                resolveTarget.SetData(resolveData);

                // Immediate mode makes each pass.Apply take effect for the Draw that follows it,
                // and Opaque replaces the screen pixels outright.
                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

                foreach (EffectPass pass in globals.effects["post_radialBlur"].CurrentTechnique.Passes)
                {
                    pass.Apply();
                    globals.ForegroundBatch.Draw(resolveTarget, new Vector2(0, 0), Color.White);
                }

                globals.ForegroundBatch.End();
            }
        }

        public void Update(float delta_time) {
            if (my_is_enabled) {
                // At 10 per second, the intensity goes from 0 to 1 in 0.1 s; a 1/60 s frame moves
                // it by about 0.167.
                my_intensity = Math.Min(my_intensity + delta_time * 10, 1.0f);                
            } else {
                my_intensity = Math.Max(my_intensity - delta_time * 10, 0.0f);                
            }
        }
    }
}
