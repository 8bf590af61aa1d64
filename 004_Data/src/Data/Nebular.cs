/*
 * Nebula record whose constructor fixes the model name to "none" and rotation to zero, so only ID,
 * position, scale, density, particle size, texture name and minimum distance vary per instance.
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class Nebular : BasicModelObject
    {
        //Density = amount of particles
        public int mDensity; 
        public int mParticleSize;

        public string mTextureName;

        public float mMinDistance;

        public Nebular(string ID, Vector3 Translation, Vector3 Scale, int Density, int ParticleSize, string TextureName, float MinDistance)
            : base(ID, "none", Translation, Vector3.Zero, Scale)
        {
            mDensity = Density;
            mParticleSize = ParticleSize;
            mTextureName = TextureName;
            mMinDistance = MinDistance;
        }
    }
}
