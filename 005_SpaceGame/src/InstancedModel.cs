/*
 * Keeps a mesh's parts as arrays until Initialize copies each part into its own vertex and index
 * buffer and sets up a lit BasicEffect. DrawInstances then binds each part once and draws it at
 * every given world transform. Initialize must run first, because DrawInstances takes the device
 * from the effect.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// A mesh of one or more indexed triangle-list parts that is drawn at many transforms
    /// at once (asteroids, debris, artifacts), lit by the scene's light. Read by InstancedModelReader.
    /// </summary>
    public class InstancedModel
    {
        private VertexPositionNormalTexture[][] my_vertices;
        private ushort[][] my_indices;
        private VertexBuffer[] my_vertex_buffers;
        private IndexBuffer[] my_index_buffers;
        private BasicEffect my_effect;
        private InstancingTechnique my_technique;
        private BoundingSphere my_bounds;

        public InstancedModel(VertexPositionNormalTexture[][] vertices, ushort[][] indices)
        {
            my_vertices = vertices;
            my_indices = indices;
            // All parts are flattened into one point set, so the sphere encloses the whole mesh
            // rather than any single part.
            my_bounds = BoundingSphere.CreateFromPoints(vertices.SelectMany(part => part).Select(v => v.Position));
        }

        public BoundingSphere Bounds { get { return my_bounds; } }

        public InstancingTechnique InstancingTechnique { get { return my_technique; } }

        /// <summary>
        /// Creates the parts' vertex and index buffers and the effect on the device.
        /// </summary>
        public void Initialize(GraphicsDevice device)
        {
            my_vertex_buffers = new VertexBuffer[my_vertices.Length];
            // Both arrays are sized by the vertex part count, so indices needs at least as many
            // parts, and part i of each array belongs together.
            my_index_buffers = new IndexBuffer[my_vertices.Length];
            for (int i = 0; i < my_vertices.Length; i++)
            {
                my_vertex_buffers[i] = new VertexBuffer(device, VertexPositionNormalTexture.VertexDeclaration, my_vertices[i].Length, BufferUsage.WriteOnly);
                my_vertex_buffers[i].SetData(my_vertices[i]);
                // Sixteen-bit indices match the ushort arrays, so one part can address at most
                // 65536 vertices.
                my_index_buffers[i] = new IndexBuffer(device, IndexElementSize.SixteenBits, my_indices[i].Length, BufferUsage.WriteOnly);
                my_index_buffers[i].SetData(my_indices[i]);
            }
            my_effect = new BasicEffect(device);
            my_effect.EnableDefaultLighting();
            // EnableDefaultLighting turns on three lights; switching two off leaves only light 0,
            // which DrawInstances sets from the scene's light.
            my_effect.DirectionalLight1.Enabled = false;
            my_effect.DirectionalLight2.Enabled = false;
        }

        public void SetInstancingTechnique(InstancingTechnique technique)
        {
            my_technique = technique;
        }

        /// <summary>
        /// Draws the first count transforms of instances.
        /// </summary>
        public void DrawInstances(Matrix[] instances, int count, Matrix view, Matrix projection)
        {
            GraphicsDevice device = my_effect.GraphicsDevice;
            my_effect.View = view;
            my_effect.Projection = projection;
            my_effect.DirectionalLight0.Direction = globals.lightDirection;
            my_effect.DirectionalLight0.DiffuseColor = globals.LightColor;
            my_effect.AmbientLightColor = globals.AmbientLightColor;

            for (int part = 0; part < my_vertex_buffers.Length; part++)
            {
                device.SetVertexBuffer(my_vertex_buffers[part]);
                device.Indices = my_index_buffers[part];
                for (int i = 0; i < count; i++)
                {
                    my_effect.World = instances[i];
                    // The pass is applied again after each World change so that the new transform
                    // reaches the device; 2 parts and 50 instances make 100 draw calls.
                    my_effect.CurrentTechnique.Passes[0].Apply();
                    // The triangle count is the index count divided by 3, so 36 indices draw 12
                    // triangles; count must not exceed instances.Length.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, my_indices[part].Length / 3);
                }
            }
        }
    }
}
