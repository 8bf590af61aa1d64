/*
 * Draws a flickering glow billboard at a target ship's position, then a growing screen-space flash
 * over it, and removes itself after 25 seconds. update adds frame time to elapsedTime in
 * milliseconds and, by which time band it falls in, grows or shrinks glowSize or grows
 * explosionSize. draw reads both sizes each frame, switches blend and depth state for the glow,
 * and sets them back to Opaque and Default before the flash is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame {
    public class BigBang:GameObject {
        public float maxRadius;
        public SpaceShip target;
        /// <summary>
        /// Milliseconds since creation; update picks its phase from it and draw shows the flash
        /// only after 10000.
        /// </summary>
        public double elapsedTime;

        /// <summary>
        /// Both sizes start at 0.1 and are changed by multiplying or dividing once per update call,
        /// so they change per frame rather than per second.
        /// </summary>
        float glowSize = 0.1f;
        float explosionSize = 0.1f;
        Matrix world;
        public BigBang(SpaceShip pTarget) {
            Name = "BillBoard";
            this.target = pTarget;
            BS_Radius = 0f;
            maxRadius = 3000;
        }

        protected override void update(GameTime gameTime) {
            // Checked before this frame's time is added, so the object runs one more update after
            // passing 25000.
            if(elapsedTime >= 25000) {
                remove();
            }
            // Milliseconds is the millisecond part of the TimeSpan, which equals the whole frame
            // time for any frame shorter than a second.
            elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            if(elapsedTime > 10000) {
                // From 0.1, growing 1.35 times per frame passes 40 after 20 frames, because 0.1 ×
                // 1.35^20 ≈ 40.5; growth then stops.
                if(explosionSize < 40.0f) {
                    explosionSize *= 1.35f;
                }
            } else {
                // Glow bands: up to 1 s ×1.03, 1–3 s ×1.01, 3–5 s shrink, 5–7 s ×1.015, 7–9 s
                // shrink, 9–10 s ×1.018; shrinking stops once the size is not above 0.1.
                if(elapsedTime > 9000) {
                    glowSize *= 1.018f;
                } else {
                    if(elapsedTime > 7000) {
                        if(glowSize > 0.1f) {
                            glowSize /= 1.01f;
                        }
                    } else {
                        if(elapsedTime > 5000) {
                            glowSize *= 1.015f;
                        } else {
                            if(elapsedTime > 3000) {
                                if(glowSize > 0.1f) {
                                    glowSize /= 1.01f;
                                }
                            } else {
                                if(elapsedTime > 1000) {
                                    glowSize *= 1.01f;
                                } else {
                                    glowSize *= 1.03f;
                                }
                            }
                        }
                    }
                }
            }
        }
        public override void draw() {
            globals.graphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            globals.effects["billboardEffect"].Parameters["baseTexture"].SetValue(globals.textures["ArtifactGlow"]);

            // Builds a world matrix at the target position that turns the quad to face the camera.
            world = Matrix.CreateBillboard(target.Position, globals.camera.position, Vector3.Up, globals.camera.cameraTarget);
            globals.effects["billboardEffect"].Parameters["worldViewProj"].SetValueTranspose(world * globals.view * globals.proj);
            globals.effects["billboardEffect"].Parameters["age"].SetValue(1);
            globals.effects["billboardEffect"].Techniques[0].Passes[0].Apply();
            // Adds up to 0.1 of random flicker and scales to world units, so glowSize 0.5 gives a
            // quad 500 to 600 wide.
            globals.quadRenderer.Render(Vector3.Zero, new Vector2((glowSize + (float)globals.rand.NextDouble() * 0.1f)) * 1000.0f);
            globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Identity is the world matrix because target.Position is already in world space; the
            // result is in pixels.
            screenCoord = globals.graphics.GraphicsDevice.Viewport.Project(target.Position, globals.proj, globals.view, Matrix.Identity);
            if(elapsedTime > 10000) {
                globals.ForegroundBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // The origin is the texture centre, so the flash stays centred on the ship as
                // explosionSize grows.
                globals.ForegroundBatch.Draw(globals.textures["Flash"], new Vector2(screenCoord.X, screenCoord.Y), null, Color.White, 0, new Vector2(globals.textures["Flash"].Width * 0.5f, globals.textures["Flash"].Height * 0.5f), explosionSize, SpriteEffects.None, 0);
                globals.ForegroundBatch.End();
            }

        }

        public override RenderPriority RenderPriority {
            get { return RenderPriority.LastRenderQueue; }
        }
    }
}
