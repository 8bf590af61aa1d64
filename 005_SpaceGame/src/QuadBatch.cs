using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// This helper class makes it easy to batch up drawing of a bunch of Work!
    /// To use it, create one of these from the LoadContent method, each frame, call QueueQuad 
    /// to add work for the quads you want then call RenderBatch at the end of the game loop. after
    /// calling RenderBatch, you can queue up more quads.
    /// 
    /// Maybe it can be smarted about texture-swapping, but that's a rather large optimization,
    /// we're going to make this as is work.
    /// </summary>
    public class QuadBatch
    {
        // You want this to be big, but  unfortunately we have to hardcode
        // the size of things.
        // assuming 16 bits this gives us 64000 bytes. 
        // we have to set a max since we send an array of vertices directly
        // "void RenderUserIndexedPrimitives(PrimitiveType type, T[] vertexData, int vertexOffset,int numVertices, Array indexData,int indexOffset,int primitiveCount )"
        // if we sent a big array, there's a lot of temporary data, and the CF allocates memory
        // slowly.
        private const int batch_size = 1000;

        // vertex declaration for textured with color vertices
        private VertexDeclaration vertexDecl;

        // vertices for indexed quads (two tris)
        private VertexPositionColorTexture[] verts;
        // u16 indices for two tris
        private short[] ib;

        // how many quads we currently have batched 
        private int batched_quads;

        // some memory so we don't have to keep creating it.
        Vector3[] source_vectors = new Vector3[4];
        Vector3[] destination_vectors = new Vector3[4];

        public QuadBatch() { }

        /// <summary>
        /// Once 1000 quads are queued, further quads are dropped without notice until Reset.
        /// Corners a, b, c and d get texture coordinates (0,0), (1,0), (1,1) and (0,1) in that
        /// order.
        /// </summary>
        public void QueueQuad(ref Vector3 a, ref Vector3 b, ref Vector3 c, ref Vector3 d, ref Color color)
        {
            if (batched_quads == batch_size)
            {

                return;
            }

            // Four vertices per quad, so quad 999 uses vertices 3996 to 3999. Only position and
            // color are written, while texture coordinates stay as set in LoadContent.
            int i = batched_quads * 4;
            verts[i].Position = a;
            verts[i+1].Position = b;
            verts[i+2].Position = c;
            verts[i +3].Position = d;


            verts[i ].Color = color;
            verts[i + 1].Color = color;
            verts[i + 2].Color = color;
            verts[i + 3].Color = color;
            batched_quads++;
        }


        public void QueueConstrainedBillboard(ref Vector3 p, Vector2 s, ref Vector3 axis)
        {
            QueueConstrainedBillboard(ref p, s, ref axis, Color.White);
        }
        /// <summary>
        /// Make a quad billboard, constrained to the specific direction.
        /// </summary>
        public void QueueConstrainedBillboard(ref Vector3 p, Vector2 s, ref Vector3 axis, Color color)
        {
            // Halving centres the quad on p, so a size of (20,10) gives corners at ±10 and ±5.
            s /= 2;
            source_vectors[0].X = s.X; source_vectors[0].Y = s.Y; source_vectors[0].Z = 0;
            source_vectors[1].X = -s.X; source_vectors[1].Y = s.Y; source_vectors[1].Z = 0;
            source_vectors[2].X = -s.X; source_vectors[2].Y = -s.Y; source_vectors[2].Z = 0;
            source_vectors[3].X = s.X; source_vectors[3].Y = -s.Y; source_vectors[3].Z = 0;

            Matrix m;
            // Rotates the quad only around axis while turning it toward the camera, as for beams
            // or trails.
            Matrix.CreateConstrainedBillboard(ref p, ref globals.camera.position, ref axis, globals.camera.cameraTarget, Vector3.UnitZ, out m);

            Vector3.Transform(source_vectors, ref m, destination_vectors);

            QueueQuad(ref destination_vectors[0], ref destination_vectors[1], ref destination_vectors[2], ref destination_vectors[3], ref color);
        }

        /// <summary>
        /// Lies flat in the XZ plane at p, turned by rotation about Y, whatever the camera's
        /// position.
        /// </summary>
        public void QueueFlatBillboard(ref Vector3 p, Vector2 s, float rotation, Color color)
        {
            Matrix rot;
            Matrix.CreateRotationY(rotation, out rot);
            
            s /= 2;
            source_vectors[0].X = s.X; source_vectors[0].Z = -s.Y; source_vectors[0].Y = 0;
            source_vectors[1].X = -s.X; source_vectors[1].Z = -s.Y; source_vectors[1].Y = 0;
            source_vectors[2].X = -s.X; source_vectors[2].Z = s.Y; source_vectors[2].Y = 0;
            source_vectors[3].X = s.X; source_vectors[3].Z = s.Y; source_vectors[3].Y = 0;

            // Rotation only. The position is added afterwards, so the quad turns about its own
            // centre.
            Vector3.Transform(source_vectors, ref rot, destination_vectors);

            Vector3.Add(ref destination_vectors[0], ref p, out destination_vectors[0]);
            Vector3.Add(ref destination_vectors[1], ref p, out destination_vectors[1]);
            Vector3.Add(ref destination_vectors[2], ref p, out destination_vectors[2]);
            Vector3.Add(ref destination_vectors[3], ref p, out destination_vectors[3]);

            QueueQuad(ref destination_vectors[0], ref destination_vectors[1], ref destination_vectors[2], ref destination_vectors[3], ref color);
        }
        // make a quad facing the camera from p with the size specified.
        public void QueueBillboard(ref Vector3 p, Vector2 s)
        {
            QueueBillboard(ref p, s, Color.White);
        }

        // make a quad facing the camera from p with the size specified.
        public void QueueBillboard(ref Vector3 p, Vector2 s, Color color)
        {
            s /= 2;
            source_vectors[0].X = s.X; source_vectors[0].Y = s.Y; source_vectors[0].Z = 0;
            source_vectors[1].X = -s.X; source_vectors[1].Y = s.Y; source_vectors[1].Z = 0;
            source_vectors[2].X = -s.X; source_vectors[2].Y = -s.Y; source_vectors[2].Z = 0;
            source_vectors[3].X = s.X; source_vectors[3].Y = -s.Y; source_vectors[3].Z = 0;

            Matrix m;
            Vector3 up = globals.camera.Up;
            // Faces the camera fully, using the camera's up vector for the quad's vertical.
            Matrix.CreateBillboard(ref p, ref globals.camera.position, ref up, globals.camera.cameraTarget, out m);
            
            Vector3.Transform(source_vectors, ref m, destination_vectors);

            QueueQuad(ref destination_vectors[0], ref destination_vectors[1], ref destination_vectors[2], ref destination_vectors[3], ref color);
        }


        /// <summary>
        /// Does not clear the queue, so the caller must call Reset afterwards or the same quads are
        /// drawn again. Two triangles are drawn per quad.
        /// </summary>
        public void RenderBatch(GraphicsDevice device)
        {
            if (batched_quads == 0)
            {
                return;
            }

            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, verts, 0, batched_quads * 4, ib, 0, batched_quads * 2, vertexDecl);
        }

        public void Reset()
        {
            batched_quads = 0;
        }

        /// <summary>
        /// Must run before any quad is queued, since verts and ib are created here.
        /// </summary>
        public void LoadContent(GraphicsDevice device)
        {

            vertexDecl = VertexPositionColorTexture.VertexDeclaration;
            verts = new VertexPositionColorTexture[batch_size * 4];

            // init our tex coordinates, Note that we could have used 4 differnt ones for some cool effects 
            for (int i = 0; i < batch_size; i++)
            {

                verts[i * 4 + 0].TextureCoordinate = new Vector2(0, 0);
                verts[i * 4 + 1].TextureCoordinate = new Vector2(1, 0);
                verts[i * 4 + 2].TextureCoordinate = new Vector2(1, 1);
                verts[i * 4 + 3].TextureCoordinate = new Vector2(0, 1);
            }


            // setup ib's .
            ib = new short[batch_size * 6];
            // Each quad uses triangles (0,1,2) and (2,3,0) of its four vertices. 16-bit indices
            // reach at most 32767, which allows a batch_size of up to 8192.
            for (int i = 0; i < batch_size; i++)
            {

                ib[i * 6 + 0] = (short)(i * 4 + 0);
                ib[i * 6 + 1] = (short)(i * 4 + 1);
                ib[i * 6 + 2] = (short)(i * 4 + 2);
                ib[i * 6 + 3] = (short)(i * 4 + 2);
                ib[i * 6 + 4] = (short)(i * 4 + 3);
                ib[i * 6 + 5] = (short)(i * 4 + 0);
            }

            batched_quads = 0;

        }
    }
}
