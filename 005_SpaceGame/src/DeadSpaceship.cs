/*
 * Stands in for a destroyed SpaceShip: it copies the ship's model, position, velocity, scale and
 * rotation, then falls, tumbles and fades out. update runs a 5 second countdown. While more than
 * half of it is left, it emits explosion and smoke particles. When it reaches zero, the object
 * removes itself. draw renders every mesh with the normal-mapping effect, a scrolling
 * damaged-metal texture and an alpha taken from the same countdown. OnModelChanged fills the bone
 * transforms that draw indexes by each mesh's parent bone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace SpaceGame {
    class DeadSpaceship : GameObject {
        /// <summary>
        /// Starts at zero and gains a fixed angular acceleration every update, so the tumble speeds
        /// up over the wreck's life.
        /// </summary>
        private Vector3 my_angular_velocity = Vector3.Zero;
        private Effect my_normal_mapping_effect;
        /// <summary>
        /// Colour is weighted by source alpha against the inverse source colour, and alpha is
        /// added, so the wreck blends into what lies behind it as alpha falls.
        /// </summary>
        private static readonly BlendState fade_blend = new BlendState { ColorSourceBlend = Blend.SourceAlpha, ColorDestinationBlend = Blend.InverseSourceColor, AlphaSourceBlend = Blend.One, AlphaDestinationBlend = Blend.One };
        /// <summary>
        /// Seconds left, counting down from the duration; draw divides one by the other for the
        /// fade.
        /// </summary>
        private float my_fade_out_countdown = 5.0f, my_fade_out_countdown_duration = 5.0f;
        /// <summary>
        /// Starts at zero, so the first update already drives it negative and emits particles.
        /// </summary>
        private float my_time_to_next_particle_emission;

        public DeadSpaceship(SpaceShip from_ship) {
            Model = from_ship.Model;
            Position = from_ship.Position;
            Velocity = from_ship.Velocity;
            // The starting downward acceleration; update makes it stronger by 15 per second,
            // reaching -125 after the full 5 seconds.
            this.ac.Y = -50f; //gravity for good measure
            Scale = from_ship.Scale;
            rotation = from_ship.rotation;
            my_normal_mapping_effect = globals.effects["normalMappingSelfIllumination"];
        }

        protected override void OnModelChanged() {
            base.OnModelChanged();
            // One matrix per bone; draw looks them up by mesh.ParentBone.Index.
            transforms = new Matrix[Model.Bones.Count];
            Model.CopyAbsoluteBoneTransformsTo(transforms);
            InitializeEffect();
        }

        /// <summary>
        /// setzt die normalen Licht-eigenschaften für das Modell
        /// </summary>
        private void InitializeEffect() {
            // Only the first effect of each mesh is set up.
            foreach(ModelMesh mesh in Model.Meshes) {
                if(mesh.Effects[0] is BasicEffect) {
                    if(this.DefaultLighting) {
                        ((BasicEffect)mesh.Effects[0]).EnableDefaultLighting();
                    }
                    ((BasicEffect)mesh.Effects[0]).PreferPerPixelLighting = true;
                    ((BasicEffect)mesh.Effects[0]).DirectionalLight0.Enabled = true;
                    ((BasicEffect)mesh.Effects[0]).SpecularColor = globals.LightColor;
                    ((BasicEffect)mesh.Effects[0]).AmbientLightColor = globals.AmbientLightColor;
                    ((BasicEffect)mesh.Effects[0]).SpecularPower = 30;
                } else {
                    // Non-BasicEffect materials must declare these four parameters for the lookups
                    // to work.
                    mesh.Effects[0].Parameters["LightColor"].SetValue(globals.LightColor);
                    mesh.Effects[0].Parameters["AmbientLightColor"].SetValue(globals.AmbientLightColor);
                    mesh.Effects[0].Parameters["Shininess"].SetValue(shininess);
                    mesh.Effects[0].Parameters["SpecularPower"].SetValue(specularPower);
                }
            }
        }

        public override void draw() {
            if(isAlive) {
                // Scale, then rotate with yaw from rotation.Y, pitch from X and roll from Z, then
                // translate.
                Matrix mGlobal = Matrix.CreateScale(this.Scale) * Matrix.CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(this.rotation.Y, this.rotation.X, this.rotation.Z)) * Matrix.CreateTranslation(this.Position);
                GraphicsDevice device = globals.graphics.GraphicsDevice;
                for(int m = 0; m < Model.Meshes.Count; m++) {
                    ModelMesh mesh = Model.Meshes[m];
                    // alpha = 1 − (1 − left/duration)^10. At 5 s left this is 1, at 2.5 s about
                    // 0.999, at 0.5 s about 0.65, and at 0 it is 0, so the wreck stays nearly
                    // opaque until its last second.
                    float current_alpha = 1 - (float)Math.Pow(1 - (my_fade_out_countdown / my_fade_out_countdown_duration), 10.0);
                    Matrix relative = transforms[mesh.ParentBone.Index] * mGlobal;
                    my_normal_mapping_effect.Parameters["World"].SetValue(relative);
                    my_normal_mapping_effect.Parameters["View"].SetValue(globals.view);
                    my_normal_mapping_effect.Parameters["Projection"].SetValue(globals.proj);
                    my_normal_mapping_effect.Parameters["Shininess"].SetValue(0.0f);
                    my_normal_mapping_effect.Parameters["SpecularPower"].SetValue(0.0f);
                    my_normal_mapping_effect.Parameters["Alpha"].SetValue(current_alpha);
                    my_normal_mapping_effect.Parameters["NormalMap"].SetValue(globals.textures["destroyedMetalNormalMap"]);
                    my_normal_mapping_effect.Parameters["Texture"].SetValue(globals.textures["destroyedMetalDiffuse"]);
                    // Scrolls U by 0.1 per second of total game time, which is the same for every
                    // wreck.
                    my_normal_mapping_effect.Parameters["TextureScroll"].SetValue(new Vector2((float)(globals.gameTime.TotalGameTime.TotalSeconds) * 0.1f, 0));
                    device.BlendState = fade_blend;
                    // Tests depth without writing it, so the translucent wreck does not hide what
                    // is drawn after it.
                    device.DepthStencilState = DepthStencilState.DepthRead;
                    for(int i = 0; i < my_normal_mapping_effect.CurrentTechnique.Passes.Count; i++) {
                        my_normal_mapping_effect.CurrentTechnique.Passes[i].Apply();

                        // Each mesh part binds its own vertex and index buffers before it is
                        // drawn.
                        for(int j = 0; j < mesh.MeshParts.Count; j++) {
                            ModelMeshPart i_part = mesh.MeshParts[j];
                            device.SetVertexBuffer(i_part.VertexBuffer);
                            device.Indices = i_part.IndexBuffer;
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, i_part.VertexOffset, i_part.StartIndex, i_part.PrimitiveCount);
                        }
                    }
                }
            }
        }

        protected override void update(GameTime gameTime) {
            if(isAlive) {
                float delta_time = (float)gameTime.ElapsedGameTime.TotalSeconds;
                this.my_fade_out_countdown -= delta_time;
                this.ac.Y -= delta_time * 15.0f;

                // Uses the angular velocity from before this frame's increase.
                this.rotation += my_angular_velocity * delta_time;
                my_angular_velocity.X += delta_time * 0.08f; // the actual angular acceleration
                my_angular_velocity.Y += delta_time * 0.04f;
                my_angular_velocity.Z += delta_time * -0.09f;
                // Position moves here by ac times frame time.
                this.position += this.ac * delta_time; //Euler Integration
                my_time_to_next_particle_emission -= delta_time;
                if(this.my_fade_out_countdown > my_fade_out_countdown_duration / 2) {
                    // Emits one explosion and smoke pair per 0.1 s and catches up on long frames:
                    // from 0, a 0.25 s frame gives -0.25, so three pairs are emitted and it ends
                    // at 0.05.
                    while(my_time_to_next_particle_emission < 0.0f) {
                        globals.particleSystems["Explosion"].AddParticle(position, Vector3.Zero);
                        globals.particleSystems["ExplosionSmoke"].AddParticle(position, Vector3.Zero);
                        my_time_to_next_particle_emission += 0.1f;
                    }
                }
                // Once the countdown reaches zero the wreck removes itself, and isAlive then
                // guards update and draw.
                if(this.my_fade_out_countdown <= 0.0f) {
                    this.remove();
                }
            }
        }

        public override RenderPriority RenderPriority {
            get {
                return RenderPriority.Shockwave;
            }
        }
    }
}
