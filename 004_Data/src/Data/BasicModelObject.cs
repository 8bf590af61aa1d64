/*
 * Holds the placement data every map object shares: a string ID, a model name and translation,
 * rotation and scale vectors, all public fields that the constructor fills and subclasses extend.
 */
using Microsoft.Xna.Framework;

namespace MapSerializing.Data
{
    public class BasicModelObject
    {
        public string objectID;
        public string modelName;
        public Vector3 mTranslation;
        public Vector3 mRotation;
        public Vector3 mScale;

        public BasicModelObject(string ObjectID, string Modelname, Vector3 Translation, Vector3 Rotation, Vector3 Scale)
        {
            objectID = ObjectID;
            modelName = Modelname;
            mTranslation = Translation;
            mRotation = Rotation;
            mScale = Scale;
        }
    }
}
