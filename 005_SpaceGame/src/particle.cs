/*
 * Holds one particle's position, visibility and rotation; the constructor always starts rotation
 * at zero.
 */
using Microsoft.Xna.Framework;

namespace SpaceGame
{
	public class particle
	{
		public particle(Vector3 pPosition, float pVisibility)
		{
			position = pPosition;
			visibility = pVisibility;
			rotation = 0;
		}

		public Vector3 position;  // Position des Particles
		public float visibility;		// Transparenz/Sichtbarkeit
		public float rotation;
	}
}
