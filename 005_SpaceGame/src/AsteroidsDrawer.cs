/*
 * Each frame, every asteroid in Asteroid.AllAsteroids is queued as a hardware instance of its
 * model. Then opaque blending and default depth testing are set, and the shared instanced renderer
 * draws and clears what was queued. Nothing happens while the debug-menu flag is off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Velronor.GUI.DebugMenu;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
namespace SpaceGame
{
    static class AsteroidsDrawer
    {
        [DebugMenuItemBoolean("Rendering.Asteroids", DefaultBooleanNames.VisibleInvisible)]
        public static bool DrawAsteroids = true;

        public static void Draw()
        {
            if (DrawAsteroids)
            {
                List<Asteroid> asteroids = Asteroid.AllAsteroids;
                for (int i = 0; i < asteroids.Count; i ++)
                {
                    Asteroid asteroid = asteroids[i];
                    globals.instanced_renderer.PushInstance(asteroid.InstancedModelID, asteroid.WorldMatrix);
                }

                globals.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                globals.graphics.GraphicsDevice.BlendState = BlendState.Opaque;

                globals.instanced_renderer.DrawAll();
                // Reset empties every group after drawing so the next frame starts from zero
                // instances; without it the same asteroids would pile up frame after frame.
                globals.instanced_renderer.Reset();
            }
        }
    }
}
