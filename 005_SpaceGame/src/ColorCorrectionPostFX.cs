/*
 * Redraws the finished frame through a color correction effect. Draw copies the back buffer into a
 * CPU array, uploads it into a texture of the same size, and draws that texture over the screen
 * with a 3D tonemap bound in texture slot 1. LoadContent sizes the array and texture from the back
 * buffer, and Draw calls it again whenever that size changes.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Velronor.GUI.DebugMenu;

namespace SpaceGame
{
    //tonemapping for color correction
    public class ColorCorrectionPostFX : DrawableGameComponent
    {//toneMapping for color correction

        /// <summary>
        /// Shared by every instance; when false, Draw does nothing, so the frame is shown
        /// uncorrected.
        /// </summary>
        [DebugMenuItemBoolean("Rendering.Color Correction", DefaultBooleanNames.EnabledDisabled)]
        public static bool DrawColorCorrection = true;

        public bool my_is_enabled = false;
        private Texture2D resolveTarget;
        private Color[] resolveData;
        private Effect my_correction_effect;
        private Texture3D my_current_tonemap = null;

        public bool isEnabled
        {
            get { return my_is_enabled; }
            set { my_is_enabled = value; }
        }

        public ColorCorrectionPostFX(Game g)
            : base(g)
        {
            
        }

        protected override void LoadContent()
        {

            base.LoadContent();

            my_correction_effect = base.Game.Content.Load<Effect>("Content\\Effects\\PostColorCorrection");

            PresentationParameters pp = globals.graphics.GraphicsDevice.PresentationParameters;
            int BackBufferWidth = pp.BackBufferWidth;
            int BackBufferHeight = pp.BackBufferHeight;
            SurfaceFormat Format = pp.BackBufferFormat;
            resolveTarget = new Texture2D(globals.graphics.GraphicsDevice, BackBufferWidth, BackBufferHeight, false, Format);
            resolveData = new Color[BackBufferWidth * BackBufferHeight];

        }

        public override void Draw(GameTime gameTime)
        {

            if (DrawColorCorrection)
            {

                // The array length is width times height, so 1280x720 gives 921600. After a change
                // to 1920x1080 the product differs, and the texture and array are rebuilt before
                // the back buffer is read.
                if (resolveData.Length != globals.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth * globals.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight)
                {
                    resolveTarget.Dispose();
                    LoadContent(); // the back buffer was resized since (MonoGame resizes it with the window)
                }
                globals.graphics.GraphicsDevice.GetBackBufferData(resolveData);
                resolveTarget.SetData(resolveData);
                // Immediate mode sends each sprite as soon as it is drawn, so the effect pass
                // applied just before the Draw call is the one used. Opaque blending replaces the
                // screen pixels with the corrected image instead of mixing with them.
                globals.ForegroundBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

                // SpriteBatch puts the sprite texture in slot 0, so the tonemap goes in slot 1 for
                // the effect to sample.
                globals.graphics.GraphicsDevice.Textures[1] = my_current_tonemap;
                foreach (EffectPass pass in my_correction_effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    globals.ForegroundBatch.Draw(resolveTarget, new Vector2(0, 0), Color.White);
                }
                globals.ForegroundBatch.End();
            }
        }
        public Texture3D Tonemap
        {
            get { return my_current_tonemap; }
            set { my_current_tonemap = value; }
        }
    }

}
