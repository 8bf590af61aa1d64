/*
 * The test checks that a guided missile launcher fires one guided missile per shot, takes only
 * from the ship's guided count, and stops when that count reaches zero. It needs a real
 * GraphicsDevice, puts placeholder content into the globals, and builds the ship and mount without
 * running their constructors. It then runs ten updates of one second each and collects the ship's
 * projectiles from the global object list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceGame;
using Xunit;

namespace SolarStruggle.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so only one test at a time creates
    /// a game and graphics device.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class WeaponTests
    {
        [Fact]
        public void LauncherFiresOneMissileOfItsKindPerShotUntilTheShipHasNoneLeft()
        {
            using Game game = new Game();
            new GraphicsDeviceManager(game);
            // Running one frame creates the GraphicsDevice that the texture and model below need.
            game.RunOneFrame();
            // Placeholder content goes into the global tables under these names, so no content
            // files are loaded.
            globals.textures["Icon_MissileLauncherGuided"] = null;
            globals.textures["Bullet"] = new Texture2D(game.GraphicsDevice, 3, 3);
            globals.models["Missile_Guided"] = new Model(game.GraphicsDevice, new List<ModelBone>(), new List<ModelMesh>());
            globals.audioManager = (AudioManager)RuntimeHelpers.GetUninitializedObject(typeof(AudioManager));
            AudioManager.Play3DCues = false;

            SpaceShip ship = (SpaceShip)RuntimeHelpers.GetUninitializedObject(typeof(SpaceShip));
            ship.missiles_guided = 2;
            // The unguided count must still be 5 afterwards, which shows that the launcher draws
            // only from its own kind.
            ship.missiles_unguided = 5;
            WeaponMount mount = (WeaponMount)RuntimeHelpers.GetUninitializedObject(typeof(WeaponMount));
            mount.ship = ship;
            Weapon launcher = new MissileLauncherGuided(mount, 1, 1f);
            launcher.BeginFire();
            // One second a frame: a shot a second while missiles are left.
            globals.gameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1));
            // Ten one-second frames would allow ten shots, so finding exactly two missiles proves
            // that firing stops at zero.
            for (int i = 0; i < 10; i++)
                launcher.UpdateObject(globals.gameTime);
            AudioManager.Play3DCues = true;

            List<Projectile> missiles = Enumerable.Range(0, globals.objects.AliveObjectCount)
                .Select(i => globals.objects[i]).OfType<Projectile>().Where(p => p.Owner == ship).ToList();
            // The fired missiles are removed from the shared object list so that later tests do
            // not find them.
            missiles.ForEach(p => p.remove());
            globals.objects.RemoveScheduledObjectsFromAliveList();
            Assert.Equal(2, missiles.Count);
            Assert.Equal(0, ship.missiles_guided);
            Assert.Equal(5, ship.missiles_unguided);
        }
    }
}
