/*
 * Serializable data that describes a ship type, nested classes included. It covers model and
 * shield model names, localisation identifiers, armour, left and right system slot counts, scale,
 * marker size, price, generator and capacitor sizes, engine stats and collision and explosion
 * geometry. Every field is private, behind a public get/set property of the same value, so
 * serializers that set properties can rebuild it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace SolarStruggle.Components
{
    [Serializable]
    public class SpaceshipDescription
    {
        private float my_BoundingSphereRadius;
        private string my_NameIdentfier;
        private string my_DescriptionIdentifier;
        private string my_Modelname;
        private string my_ShieldModelname;
        private int my_MaxArmor;
        private int my_SystemsLeftCount;
        private int my_SystemsRightCount;
        private float my_InternalArmor;
        private Vector3 my_Scale;
        private Vector2 my_MarkerSize;
        private int my_Price;
        private int my_GeneratorSize;
        private int my_CapaciatorSize;
        private EngineDescription my_Engine;
        /// <summary>
        /// The lists start empty, so a description with none of these entries still enumerates
        /// without null checks, though the setters accept any value, null included.
        /// </summary>
        private List<CollisionSphereDescription> my_CollisionSpheres = new List<CollisionSphereDescription>();
        private List<ConvexPolygonDescription> my_CollisionConvexPolygons = new List<ConvexPolygonDescription>();
        private List<ExplosionPointDescription> my_ExplosionPoints = new List<ExplosionPointDescription>();
        /// <summary>
        /// Each entry follows the layout Engine's constructor reads: xyz is the mount's local
        /// position and w its size.
        /// </summary>
        private List<Vector4> my_EnginePositions = new List<Vector4>();

        [Serializable]
        public class EngineDescription
        {
            private float my_MaxVelocity;
            private float my_Accelration;
            private float my_RotationSpeed;

            public float My_MaxVelocity { get { return my_MaxVelocity; } set { my_MaxVelocity = value; } }
            public float Accelration { get { return my_Accelration; } set { my_Accelration = value; } }
            public float RotationSpeed { get { return my_RotationSpeed; } set { my_RotationSpeed = value; } }
        }

        [Serializable]
        public class CollisionSphereDescription
        {
            private Vector3 my_RelativePosition;
            private float my_Radius;

            /// <summary>
            /// The empty constructors let property-based serializers such as XmlSerializer create
            /// instances before setting properties.
            /// </summary>
            public CollisionSphereDescription()
            { }

            public CollisionSphereDescription(Vector3 rpos, float radius)
            {
                my_RelativePosition = rpos;
                my_Radius = radius;
            }

            /// <summary>
            /// RelativePosition is a 3D offset from the ship with a Radius around it, while
            /// polygons below use 2D points.
            /// </summary>
            public Vector3 RelativePosition { get { return my_RelativePosition; } set { my_RelativePosition = value; } }
            public float Radius { get { return my_Radius; } set { my_Radius = value; } }
        }

        [Serializable]
        public class ConvexPolygonDescription
        {
            /// <summary>
            /// Starts as an empty array so LocalPoints is never null unless a setter assigns null.
            /// </summary>
            private Vector2[] my_local_points = new Vector2[] { };
            public ConvexPolygonDescription() { }

            public ConvexPolygonDescription(params Vector2[] edgepoints)
            {
                // Stores the passed array itself, so a caller that passes an existing array shares
                // it with this description.
                my_local_points = edgepoints;
            }

            public Vector2[] LocalPoints { get { return my_local_points; } set { my_local_points = value; } }
        }

        [Serializable]
        public class ExplosionPointDescription
        {
            private Vector3 my_Position;
            public ExplosionPointDescription() { }

            public ExplosionPointDescription(Vector3 pos)
            {
                my_Position = pos;
            }

            public Vector3 Position { get { return my_Position; } set { my_Position = value; } }
        }

        public List<CollisionSphereDescription> CollisionSpheres { get { return my_CollisionSpheres; } set { my_CollisionSpheres = value; } }
        public List<ConvexPolygonDescription> CollisionConvexPolygons { get { return my_CollisionConvexPolygons; } set { my_CollisionConvexPolygons = value; } }
        public List<ExplosionPointDescription> ExplosionPoints { get { return my_ExplosionPoints; } set { my_ExplosionPoints = value; } }
        public float BoundingSphereRadius { get { return my_BoundingSphereRadius; } set { my_BoundingSphereRadius = value; } }
        public string NameIdentfier { get { return my_NameIdentfier; } set { my_NameIdentfier = value; } }
        public string DescriptionIdentifier { get { return my_DescriptionIdentifier; } set { my_DescriptionIdentifier = value; } }
        public string Modelname { get { return my_Modelname; } set { my_Modelname = value; } }
        public string ShieldModelname { get { return my_ShieldModelname; } set { my_ShieldModelname = value; } }
        public int MaxArmor { get { return my_MaxArmor; } set { my_MaxArmor = value; } }
        
        public int SystemsLeftCount { get { return my_SystemsLeftCount; } set { my_SystemsLeftCount = value; } }
        public int SystemsRightCount { get { return my_SystemsRightCount; } set { my_SystemsRightCount = value; } }
        public float InternalArmor { get { return my_InternalArmor; } set { my_InternalArmor = value; } }
        public Vector3 Scale { get { return my_Scale; } set { my_Scale = value; } }
        public Vector2 MarkerSize { get { return my_MarkerSize; } set { my_MarkerSize = value; } }
        public int Price { get { return my_Price; } set { my_Price = value; } }
        public int GeneratorSize { get { return my_GeneratorSize; } set { my_GeneratorSize = value; } }
        /// <summary>
        /// GeneratorSize and CapaciatorSize hold integer sizes, the same kind of value passed as
        /// pSize to Generator and Capacitor.
        /// </summary>
        public int CapaciatorSize { get { return my_CapaciatorSize; } set { my_CapaciatorSize = value; } }
        public EngineDescription Engine { get { return my_Engine; } set { my_Engine = value; } }
        public List<Vector4> EnginePositions { get { return my_EnginePositions; } set { my_EnginePositions = value; } }
    }
}
