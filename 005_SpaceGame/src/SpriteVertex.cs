using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SpaceGame
{
    /// <summary>
    /// Per-particle vertex. Velocity and Acceleration reach the shader as texture coordinates 0 and
    /// 1. lifeTime has no vertex element.
    /// </summary>
    [Serializable()]
    public struct SpriteVertex
    {
        public Vector3 Position;         // Vertices have a position...
        public Color Color;              // ...a color or a texture tint...
        public float lifeTime;
        public Vector3 Velocity;
        public Vector3 Acceleration;


        /// <summary>
        /// Motion starts at rest; callers set Velocity and Acceleration afterwards.
        /// </summary>
        public SpriteVertex(Vector3 position, Color color, float pLifeTime)
        {
            this.Position = position;
            this.Color = color;
            this.lifeTime = pLifeTime;
            this.Velocity = Vector3.Zero;
            this.Acceleration = Vector3.Zero;
        }

        /// <summary>
        /// Offsets follow the field order: Position at 0..11, Color at 12..15 (4 bytes), lifeTime
        /// at 16..19 is skipped, Velocity at 20 (5 floats) and Acceleration at 32 (8 floats).
        /// Reordering or adding fields means moving these offsets too.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
		{
			new VertexElement( 0, VertexElementFormat.Vector3, 
				VertexElementUsage.Position, 0 ),

            new VertexElement( sizeof( float) *3, VertexElementFormat.Color, 
				VertexElementUsage.Color, 0 ),

            new VertexElement( sizeof( float )*5, VertexElementFormat.Vector3, 
				VertexElementUsage.TextureCoordinate, 0 ),
            
            new VertexElement( sizeof( float )*8, VertexElementFormat.Vector3, 
				VertexElementUsage.TextureCoordinate,1 )

		};

        public static int SizeInBytes { get { return 48; } }

        public static bool operator !=(SpriteVertex left, SpriteVertex right)
        {
            if (left.GetHashCode() != right.GetHashCode())
            {
                return true;
            }
            return false;
        }

        public static bool operator ==(SpriteVertex left, SpriteVertex right)
        {
            if (left.GetHashCode() == right.GetHashCode())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks equality between two structs by calling GetHashCode() on each struct and comparing their HashCodes.
        /// </summary>
        /// <param name="obj">Struct to be compared for equality.</param>
        /// <returns>True or False depending on equality</returns>
        public override bool Equals(object obj)
        {
            return this == (SpriteVertex)obj;
        }

        /// <summary>
        /// Gets an Int32 from this struct by OR'ing the HashCodes of its members.
        /// </summary>
        /// <returns>Int32 for this struct.</returns>
        public override int GetHashCode()
        {
            // lifeTime takes no part in the hash, so vertices that differ only in it compare equal
            // through == and Equals.
            return Position.GetHashCode() | Color.GetHashCode() | this.Velocity.GetHashCode() | this.Acceleration.GetHashCode();
        }

        /// <summary>
        /// Returns this struct in string form.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the position is printed.
            return string.Format("{0},{1},{2}", this.Position.X, this.Position.Y, this.Position.Z);
        }
    }
}
