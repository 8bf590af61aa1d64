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

                RenderState render_state = globals.graphics.GraphicsDevice.RenderState;
                render_state.DepthBufferEnable = true;
                render_state.AlphaBlendEnable = false;
                render_state.AlphaTestEnable = false;

                globals.instanced_renderer.DrawAll();
                globals.instanced_renderer.Reset();
            }
        }
    }
}
