/*
 * Holds one quad batch per texture and draws them all in a single explicit call.
 * GetBatchWithTexture hands out a batch by its QuadBatchTexture value so quads can be added to it.
 * ManualDraw sets shared render states and the billboard transform, then renders and empties each
 * batch with its texture. Batches are created in LoadContent, so they must exist before
 * GetBatchWithTexture is used.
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
    public class QuadBatchManager : DrawableGameComponent
    {//batches all draw quads
        /// <summary>
        /// Runs parallel to Batches: the name at index i is the texture bound when batch i draws.
        /// So a QuadBatchTexture value that casts to n picks the batch drawn with the nth name
        /// here.
        /// </summary>
        private static string[] QuadBatchTextureNames = { "Bullet", "Bullet2", "Plasma1", "Exhaust2", "PickupIcon" };
        private QuadBatch[] Batches = new QuadBatch[5];

        [DebugMenuItemBoolean("Rendering.Sprite Batches", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawSpriteBatches = true;

        public QuadBatchManager(Game g)
            : base(g)
        {
        }

        public QuadBatch GetBatchWithTexture(QuadBatchTexture texture)
        {
            return Batches[(int)texture];
        }


        protected override void LoadContent()
        {
            for (int i = 0; i < Batches.Length; i++)
            {
                Batches[i] = new QuadBatch();
                Batches[i].LoadContent(GraphicsDevice);
            }

            base.LoadContent();
        }

        public virtual void ManualDraw()
        {
            if (!DrawSpriteBatches)
                return;

            globals.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            // Depth is tested but not written, so quads are hidden behind solid geometry without
            // hiding each other. Culling is off so quads show from either side.
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            globals.graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            globals.BillboardEffect billboard_effect = globals.billboard_effect;
            billboard_effect.age_param.SetValue(1);
            billboard_effect.worldViewProj_param.SetValueTranspose(globals.view * globals.proj);

            DrawBatchesWithEffect(billboard_effect);

            globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        private void DrawBatchesWithEffect(globals.BillboardEffect billboard_effect)
        {
            Effect effect = billboard_effect.effect;

            for (int i = 0; i < Batches.Length; i++)
            {
                billboard_effect.baseTexture_param.SetValue(globals.textures[QuadBatchTextureNames[i]]);
                billboard_effect.first_pass.Apply();

                Batches[i].RenderBatch(GraphicsDevice);
                // Emptying each batch after rendering means it holds only the quads added since
                // the last ManualDraw.
                Batches[i].Reset();
            }
            
        }
    }
}
