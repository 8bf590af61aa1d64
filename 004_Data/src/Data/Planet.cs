/*
 * Planet record with a numeric planetId beside the string ID, plus spin and cloud-spin vectors;
 * the constructor fixes the model name to "Planet".
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class Planet : BasicModelObject
    {
        public int planetId;
        public Vector3 mSpin;
        public Vector3 mCloudSpin;

        public Planet(string ID, int PlanetId, Vector3 Translation, Vector3 Rotation, Vector3 Scale, Vector3 Spin, Vector3 CloudSpin)
            : base(ID, "Planet", Translation, Rotation, Scale)
        {
            planetId = PlanetId;
            mSpin = Spin;
            mCloudSpin = CloudSpin;
        }
    }
}
