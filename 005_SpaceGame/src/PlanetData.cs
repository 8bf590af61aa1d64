/*
 * Holds a planet's placement values (angle, distance, parent, rotation speed, scale) and builds
 * its Planet at construction. The planet gets uniform scale on all axes. A value of 0.075 degrees
 * on the Y axis is passed to the constructor, converted to radians.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SpaceGame
{
    public struct PlanetData
    {
        public Planet planet;
        public float angle;
        public float distance;
        public int parent;
        public float rotationSpeed;
        public float scale;

        public PlanetData(PLANETS pPlanetType, float pAngle, float pDistance, int pParent, float pScale, float pRotationSpeed)
        {
            angle = pAngle;
            distance = pDistance;
            parent = pParent;
            rotationSpeed = pRotationSpeed;
            scale = pScale;

            planet = new Planet("Planet",
                pPlanetType, new Vector3(0, 0, 0),
                new Vector3(0, MathHelper.ToRadians(0), 0),
                new Vector3(pScale, pScale, pScale),
                new Vector3(0, MathHelper.ToRadians(0.075f), 0),
                new Vector3(0, MathHelper.ToRadians(0), 0));

            // Lighting is taken from a sun position set to the world origin.
            planet.OverrideSunPosition = Vector3.Zero;
            planet.UseSunPositionForLight = true;
        }
    }
}
