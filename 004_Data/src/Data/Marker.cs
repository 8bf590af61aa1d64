/*
 * Marker with only a position and a radius; the constructor fixes the model name to empty,
 * rotation to zero and scale to one.
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class Marker : BasicModelObject
    {
        public float mRadius;

        public Marker(string ID, Vector3 Translation, float Radius) 
            : base(ID, "", Translation, Vector3.Zero, Vector3.One)
        {
            mRadius = Radius;
        }
    }
}
