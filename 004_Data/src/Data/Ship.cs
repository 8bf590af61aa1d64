/*
 * Ship record that adds nothing to the shared placement data; every field comes from
 * BasicModelObject.
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class Ship : BasicModelObject
    {
        public Ship(string ID, string Name, Vector3 Translation, Vector3 Rotation, Vector3 Scale)
            : base(ID, Name, Translation, Rotation, Scale)
        {

        }
    }

    
}
