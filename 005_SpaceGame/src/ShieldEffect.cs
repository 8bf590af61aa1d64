/*
 * Draws a shield mesh with a shader that shows animated impact spots. ShieldEffect looks up the
 * shader's parameters once and then draws a model with them. Each shield owns an Instance, which
 * keeps its impacts in the model's local space, ages them in Update and recycles expired ones
 * through a pool shared by all instances. Instance.Draw packs the live impacts into a shared
 * Vector4 array (xyz position, w remaining life) and passes it to ShieldEffect.Draw. That method
 * sets matrices, time, noise, color and impacts, then draws every mesh part once per effect pass.
 * AddImpact uses the inverse world matrix computed by the latest Update, so Update should run
 * before impacts are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    //Shield effect, a shield by any other name...
    //Contains all the shader params and parameters affecting related to the effect.
    public class ShieldEffect
    {
        public class Instance
        {
            public Instance(ShieldEffect e, Model shield_model)
            {
                my_shield_effect = e;
                my_shield_model = shield_model;
            }

            public void Update(ref Matrix world_matrix, float delta_time)
            {
                // The inverse is cached so AddImpact can convert world-space hit points into the
                // shield's local space.
                Matrix.Invert(ref world_matrix, out my_inverse_world_matrix);
                
                // Update the impacts
                for (int i = 0; i < my_impacts.Count; ++i)
                {
                    my_impacts[i].Update(delta_time);
                }

                // Enqueue impacts that are done
                int count = my_impacts.Count;
                // When an impact is removed, the next item shifts into slot i, so i is not
                // advanced and count shrinks instead; this visits every impact exactly once.
                for (int i = 0; i < count;)
                {
                    if (my_impacts[i].life_time <= 0.0f)
                    {
                        // Pooled impacts can later be reused by any shield instance. The pool's
                        // capacity of 100 is only an initial size, and the queue grows past it.
                        the_impact_pool.Enqueue(my_impacts[i]);
                        my_impacts.RemoveAt(i);
                        --count;
                    }
                    else
                    {
                        ++i;
                    }
                }
            }

            public void AddImpact(Vector3 world_position)
            {
                ShieldImpact impact;
                if (the_impact_pool.Count > 0)
                {
                    impact = the_impact_pool.Dequeue();
                }
                else
                {
                    impact = new ShieldImpact();
                }
                // Storing the hit in local space keeps the spot attached to the shield as the
                // shield moves and rotates.
                Vector3.Transform(ref world_position, ref my_inverse_world_matrix, out impact.object_position);
                // Life is reduced by delta_time on each Update, so for example 60 updates of 1/60
                // s bring it to 0 and the impact is removed.
                impact.life_time = 1.0f;
                my_impacts.Add(impact);
            }

            public void Draw(ref Matrix world_matrix, float shield_power)
            {
                // Only the first ImpactPoints (50) impacts are sent to the shader; any beyond that
                // keep aging but are not drawn. Unused slots get w = 0.
                for (int i = 0; i < the_temp_impact_array.Length; ++i)
                {
                    if (i < my_impacts.Count)
                    {
                        the_temp_impact_array[i].X = my_impacts[i].object_position.X;
                        the_temp_impact_array[i].Y = my_impacts[i].object_position.Y;
                        the_temp_impact_array[i].Z = my_impacts[i].object_position.Z;
                        the_temp_impact_array[i].W = my_impacts[i].life_time;
                    }
                    else
                    {
                        the_temp_impact_array[i].W = 0.0f;
                    }
                }
                my_shield_effect.Draw(my_shield_model, world_matrix, the_temp_impact_array, shield_power);
            }

            private ShieldEffect my_shield_effect;
            private Matrix my_inverse_world_matrix;
            private Model my_shield_model;
            private List<ShieldImpact> my_impacts = new List<ShieldImpact>();

            /// <summary>
            /// Shared by every instance and filled again on each Draw, so its contents are valid
            /// only during a single Draw call.
            /// </summary>
            private static Vector4[] the_temp_impact_array = new Vector4[ShieldEffect.ImpactPoints];

            private static Queue<ShieldImpact> the_impact_pool = new Queue<ShieldImpact>(100);

            private class ShieldImpact
            {
                public Vector3 object_position;
                public float life_time;

                public ShieldImpact()
                {
                }

                public void Update(float delta_time)
                {
                    life_time -= delta_time*1.0f;
                }
            }
        }

        /// <summary>
        /// Sets the length of the array uploaded to the shader's Impacts parameter, and the size of
        /// both impact arrays.
        /// </summary>
        const int ImpactPoints = 50;

        /// <summary>
        /// The strings must match the parameter names declared in the shader. The lookups happen
        /// once here so drawing does not have to search by name.
        /// </summary>
        public ShieldEffect(Effect e, Texture3D noise_texture)
        {
            my_effect = e;
            my_noise_texture = noise_texture;
            my_impact_points_param = my_effect.Parameters["Impacts"];
            my_world_matrix_param = my_effect.Parameters["WorldXf"];
            my_view_matrix_param = my_effect.Parameters["ViewXf"];
            my_projection_matrix_param = my_effect.Parameters["ProjectionXf"];
            my_world_view_projection_matrix_param = my_effect.Parameters["WvpXf"];
            my_time_param = my_effect.Parameters["Time"];
            my_extrusion_param = my_effect.Parameters["ExtrusionDistance"];
            my_shield_color_param = my_effect.Parameters["ShieldColor"];
            my_noise_sampler_param = my_effect.Parameters["NoiseTexture"];
        }

        private void Draw(Model shield_model, Matrix world_matrix, Vector4[] impact_points, float shield_power)
        {
            Matrix inverse_world_matrix;
            Matrix.Invert(ref world_matrix, out inverse_world_matrix);

            // Copies the caller's array into this effect's own fixed-size array, filling any slots
            // the input does not cover with zero.
            for (int i = 0; i < ImpactPoints; ++i)
            {
                if (i < impact_points.Length)
                {
                    my_impact_points_array[i] = impact_points[i];
                }
                else
                {
                    my_impact_points_array[i] = Vector4.Zero;
                }
            }

            // Copies every bone's absolute transform into the shared 100-element array, so a
            // shield model can have at most 100 bones.
            shield_model.CopyAbsoluteBoneTransformsTo(the_temp_bone_matrix_array);

            my_world_matrix_param.SetValue(world_matrix);
            my_projection_matrix_param.SetValue(globals.proj);
            my_view_matrix_param.SetValue(globals.view);
            my_world_view_projection_matrix_param.SetValue(world_matrix * globals.view * globals.proj);
            my_impact_points_param.SetValue(my_impact_points_array);
            my_time_param.SetValue((float)globals.gameTime.TotalGameTime.TotalSeconds);
            my_noise_sampler_param.SetValue(my_noise_texture);
            my_extrusion_param.SetValue(1.5f);
            // Color moves from red at power 0 to blue at power 1. Alpha is 1 - (1.05 - p)^10: p =
            // 0.5 gives about 0.997, p = 0.2 about 0.80, and p = 0.05 gives 0; below 0.05 alpha
            // becomes negative.
            Vector4 shield_color = new Vector4(Vector3.Lerp(red_shield, blue_shield, shield_power), 1.0f - (float)Math.Pow(1.05f - shield_power, 10));
            my_shield_color_param.SetValue(shield_color);
            GraphicsDevice device = globals.graphics.GraphicsDevice;
            // The world and WVP values set above are replaced for each mesh. They are set before
            // Apply so that each pass picks up that mesh's own bone transform.
            for (int i = 0; i < my_effect.CurrentTechnique.Passes.Count; ++i)
            {
                for (int j = 0; j < shield_model.Meshes.Count; ++j)
                {
                    ModelMesh mesh = shield_model.Meshes[j];
                    Matrix world = the_temp_bone_matrix_array[mesh.ParentBone.Index] * world_matrix;
                    my_world_matrix_param.SetValue(world);
                    my_world_view_projection_matrix_param.SetValue(world * globals.view * globals.proj);
                    my_effect.CurrentTechnique.Passes[i].Apply();

                    for (int k = 0; k < mesh.MeshParts.Count; ++k)
                    {
                        ModelMeshPart meshpart = mesh.MeshParts[k];
                        device.SetVertexBuffer(meshpart.VertexBuffer);
                        device.Indices = meshpart.IndexBuffer;
                        // VertexOffset is passed as the base vertex, and StartIndex and
                        // PrimitiveCount pick out this part's triangles within the shared buffers.
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshpart.VertexOffset, meshpart.StartIndex, meshpart.PrimitiveCount);
                    }
                }
            }
        }

        Effect my_effect;
        EffectParameter my_impact_points_param;
        EffectParameter my_world_view_projection_matrix_param;
        EffectParameter my_world_matrix_param;
        EffectParameter my_view_matrix_param;
        EffectParameter my_projection_matrix_param;
        EffectParameter my_time_param;
        EffectParameter my_extrusion_param;
        EffectParameter my_shield_color_param;
        EffectParameter my_noise_sampler_param;

        Texture3D my_noise_texture;
        
        Vector4[] my_impact_points_array = new Vector4[ImpactPoints];

        /// <summary>
        /// Static, so the bone array is shared by all ShieldEffect objects.
        /// </summary>
        static Matrix[] the_temp_bone_matrix_array = new Matrix[100];

        static Vector3 blue_shield = new Vector3(0.1f, 0.3f, 1.0f);
        static Vector3 red_shield = new Vector3(1.0f, 0.3f, 0.1f);
    }
}
