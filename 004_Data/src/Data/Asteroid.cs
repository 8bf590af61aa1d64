/*
 * Extends the shared model placement with a spin vector and a speed, both copied straight into
 * public fields by the constructor.
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class Asteroid : BasicModelObject
    {
        public Vector3 mSpin;
        public float mSpeed;

        public Asteroid(string ID, string Name, Vector3 Translation, Vector3 Rotation, Vector3 Scale, Vector3 Spin, float Speed)
            : base(ID, Name, Translation, Rotation, Scale)
        {
            mSpin = Spin;
            mSpeed = Speed;
        }
    }
}
