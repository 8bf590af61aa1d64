/*
 * Draws many copies of loaded instanced models by hardware instancing, keeping one group per mesh.
 * InitializeMeshForInstancing maps a mesh name to an integer index, loads the model and stores its
 * group at that index. Each frame, callers PushInstance world matrices by that index. DrawAll then
 * renders every group holding any instances with the global view and projection, and Reset empties
 * the groups for the next frame.
 */
using System;
using System.Collections.Generic;
using Velronor.GUI.DebugMenu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SpaceGame
{
    /// <summary>
    /// Central class for rendering (hardware) instances of meshes. Use
    /// InitializeMeshForInstancing to define which meshes you want to
    /// pushinstance to.
    /// </summary>
    internal class InstancedMeshesRenderer
    {
        private class InstanceGroup
        {
            /// <summary>
            /// Static, so one debug-menu choice applies to every group; a change reaches the models
            /// only at their next Reset.
            /// </summary>
            [DebugMenuItemEnumeration("Rendering.Instacing Technique")]
            public static InstancingTechnique UseInstancingTechinque = InstancingTechnique.ShaderInstancing;

            /// <summary>
            /// Reused across frames rather than cleared; only the first
            /// my_allocated_instances_count entries belong to the current frame.
            /// </summary>
            private Matrix[] my_instance_transforms = new Matrix[250];

            private int my_allocated_instances_count = 0;

            private InstancedModel my_model;


            public InstancedModel Model { get { return my_model; } }


            public InstanceGroup(InstancedModel model)
            {
                my_model = model;
                my_model.Initialize(globals.graphics.GraphicsDevice);
                my_model.SetInstancingTechnique(UseInstancingTechinque);
            }


            private void ReallocateMatrices(int new_capacity)
            {
                Matrix[] new_transforms = new Matrix[new_capacity];
                Array.Copy(my_instance_transforms, new_transforms, my_instance_transforms.Length);
                my_instance_transforms = new_transforms;
            }

            public void AddInstance(Matrix transform)
            {
                if (my_allocated_instances_count == my_instance_transforms.Length)
                {
                    // Grows in steps of 50 and never shrinks: the 251st transform in a frame grows
                    // the array from 250 to 300 slots, keeping the old 250.
                    ReallocateMatrices(my_allocated_instances_count + 50);
                }
                my_instance_transforms[my_allocated_instances_count++] = transform;
            }

            public void Draw()
            {
                if (my_allocated_instances_count > 0)
                {
                    my_model.DrawInstances(my_instance_transforms, my_allocated_instances_count, globals.view, globals.proj);
                }
            }

            public void Reset()
            {
                my_allocated_instances_count = 0;
                // The technique is switched only here, after the frame's instances are drawn, so a
                // model never changes technique in the middle of a frame.
                if (my_model.InstancingTechnique != UseInstancingTechinque)
                {
                    my_model.SetInstancingTechnique(UseInstancingTechinque);
                }
            }
        }


        private ContentManager my_content;

        private Dictionary<string, int> my_mesh_indices = new Dictionary<string, int>();
        private int my_mesh_index_counter = 0;

        private InstanceGroup[] my_instance_groups = new InstanceGroup[10];
        


        public InstancedMeshesRenderer(ContentManager c)
        {
            my_content = c;
        }


        public int InitializeMeshForInstancing(string mesh_name)
        {
            int mesh_index = GetMeshIndexForMeshName(mesh_name);

            // Indices come from a running counter, so a mesh given index 10 grows the array to 15
            // slots; the new slots stay null and are skipped by DrawAll and Reset.
            if (my_instance_groups.Length <= mesh_index)
            {
                // enlarge!
                InstanceGroup[] old = my_instance_groups;
                my_instance_groups = new InstanceGroup[mesh_index + 5];
                Array.Copy(old, my_instance_groups, old.Length);
            }

            if (my_instance_groups[mesh_index] != null)
            {
                throw new InvalidOperationException("Cannot initialize mesh '" + mesh_name + "' twice for instancing!");
            }
            my_instance_groups[mesh_index] = new InstanceGroup(my_content.Load<InstancedModel>(@"Content/InstancedModels/"+mesh_name));

            return mesh_index;
        }

        public int GetMeshIndexForMeshName(string mesh_name)
        {
            // An unknown name gets the next counter value, so indices are dense and never reused,
            // and the same name always maps to the same index.
            if (!my_mesh_indices.ContainsKey(mesh_name))
            {
                my_mesh_indices[mesh_name] = my_mesh_index_counter++;
            }
            return my_mesh_indices[mesh_name];
        }

        public InstancedModel GetModelForIndex(int index)
        {
            return my_instance_groups[index].Model;
        }

        public void PushInstance(int mesh_index, Matrix instance_transformation)
        {
            // No bounds or null check here, so the index must be one returned by
            // InitializeMeshForInstancing.
            my_instance_groups[mesh_index].AddInstance(instance_transformation);
        }

        public void DrawAll()
        {
            for (int i = 0; i < my_instance_groups.Length; i ++)
            {
                if (my_instance_groups[i] != null)
                {
                    my_instance_groups[i].Draw();
                }
            }
        }

        public void Reset()
        {
            for (int i = 0; i < my_instance_groups.Length; i++)
            {
                if (my_instance_groups[i] != null)
                {
                    my_instance_groups[i].Reset();
                }
            }
        }
    }
}
