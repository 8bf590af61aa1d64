using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
    /// <summary>
    /// Reads an InstancedModel: int32 part count; per part an int32 vertex count, that many
    /// vertices of 8 floats (position, normal, texture coordinate), an int32 index count
    /// and that many uint16 indices.
    /// </summary>
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            // A negative count read here makes the array creation throw.
            int parts = input.ReadInt32();
            var vertices = new VertexPositionNormalTexture[parts][];
            var indices = new ushort[parts][];
            for (int p = 0; p < parts; p++)
            {
                vertices[p] = new VertexPositionNormalTexture[input.ReadInt32()];
                for (int i = 0; i < vertices[p].Length; i++)
                {
                    // C# evaluates the arguments left to right, so the reads follow the file
                    // order: position, normal, texture coordinate.
                    vertices[p][i] = new VertexPositionNormalTexture(input.ReadVector3(), input.ReadVector3(), input.ReadVector2());
                }
                indices[p] = new ushort[input.ReadInt32()];
                for (int i = 0; i < indices[p].Length; i++)
                {
                    indices[p][i] = input.ReadUInt16();
                }
            }
            return new InstancedModel(vertices, indices);
        }
    }
}
