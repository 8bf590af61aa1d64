/*
 * Draws the "Planet" model as a sky sphere through one shared effect, which update feeds with the
 * current view and projection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceGame
{
	public class SkyBox : GameObject
	{
		public SkyBox()
			: base()
		{	
			this.Name = "SkyBox";
			Model = globals.models["Planet"];
			foreach (ModelMesh mesh in Model.Meshes)
			{
				foreach (ModelMeshPart part in mesh.MeshParts)
				{
					part.Effect = globals.effects["skySphereEffect"];
				}
			}
		}
		public bool isEnabled = true;

		/// <summary>
		/// Replaces the base update entirely, so the position, blink and debug steps never run for
		/// the sky box.
		/// </summary>
		protected override void update(GameTime gameTime)
		{
			globals.effects["skySphereEffect"].Parameters["ViewMatrix"].SetValue(globals.view);
			globals.effects["skySphereEffect"].Parameters["ProjectionMatrix"].SetValue(globals.proj);
		}

		public override void draw()
		{
			foreach (ModelMesh mesh in Model.Meshes)
			{
				foreach (ModelMeshPart part in mesh.MeshParts)
				{
					part.Effect = globals.effects["skySphereEffect"];
				}
				mesh.Draw();
			}
			// Restores default depth testing after all meshes are drawn.
			globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
		}
	}
}
