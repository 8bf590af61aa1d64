/*
 * Checks rendering code against a real graphics device. ParticleSystem is drawn into a 32x32
 * render target whose lit pixels show where a particle is. InstancedMeshesRenderer is fed a
 * one-triangle model XNB written by hand. StartGame makes the device with one frame of a bare
 * Game, and WhiteContent hands out a white pixel for textures so particles need no asset files.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceGame;
using Xunit;

namespace SolarStruggle.Tests
{
    [Collection("GraphicsDevice")]
    public class RenderingTests
    {
        // A game with its graphics device, made on the test's thread as MonoGame wants.
        static Game StartGame()
        {
            Game game = new Game();
            globals.graphics = new GraphicsDeviceManager(game);
            // RunOneFrame makes the GraphicsDeviceManager create the device, so
            // game.GraphicsDevice is usable once it returns.
            game.RunOneFrame();
            return game;
        }

        // Hands out a white pixel for any texture.
        class WhiteContent : ContentManager
        {
            Game game;
            public WhiteContent(Game game) : base(game.Services) { this.game = game; }
            public override T Load<T>(string assetName)
            {
                // A new texture each call; the cast throws InvalidCastException if T is neither
                // Texture2D nor one of its base types.
                var texture = new Texture2D(game.GraphicsDevice, 1, 1);
                texture.SetData(new[] { Color.White });
                return (T)(object)texture;
            }
        }

        // Two units wide, living two seconds, no random velocity.
        class TestParticles : ParticleSystem
        {
            public TestParticles(Game game) : base(game, new WhiteContent(game)) { }
            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "white";
                settings.MaxParticles = 10;
                settings.Duration = TimeSpan.FromSeconds(2);
                // With all four sizes equal, a particle stays 2x2 pixels its whole life. Blend.One
                // on the destination adds the particle to the black background rather than
                // covering it.
                settings.MinStartSize = settings.MaxStartSize = settings.MinEndSize = settings.MaxEndSize = 2;
                settings.DestinationBlend = Blend.One;
            }
        }

        // Indices of the lit pixels of a 32x32 picture, one pixel per world unit around the origin.
        static int[] LitPixels(ParticleSystem particles)
        {
            GraphicsDevice device = particles.GraphicsDevice;
            var target = new RenderTarget2D(device, 32, 32);
            globals.view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            // 32 by 32 units over 32 by 32 pixels is one pixel per unit; viewing from z = 10 with
            // near 1 and far 100 keeps z = 0 in view.
            globals.proj = Matrix.CreateOrthographic(32, 32, 1, 100);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            particles.Draw(new GameTime());
            device.SetRenderTarget(null);
            var pixels = new Color[32 * 32];
            target.GetData(pixels);
            // Indices run row by row from the top (row * 32 + column), and any red above zero
            // counts as lit.
            return Enumerable.Range(0, pixels.Length).Where(i => pixels[i].R > 0).ToArray();
        }

        [Fact]
        public void ParticleIsWhereItsVelocityPutsItAndGoneAfterItsDuration()
        {
            using Game game = StartGame();
            var particles = new TestParticles(game);
            particles.AddParticle(new Vector3(-8, -2, 0), new Vector3(4, 4, 0));
            // One second at velocity (4, 4) from (-8, -2) gives (-4, 2); being 2 units wide, it
            // spans x -5 to -3 and y 1 to 3, mapped through column = x + 16 and row = 16 - y.
            particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            // At (-4, 2): columns 11 and 12, rows 13 and 14.
            Assert.Equal(new[] { 13 * 32 + 11, 13 * 32 + 12, 14 * 32 + 11, 14 * 32 + 12 }, LitPixels(particles));

            // Another 1.1 seconds makes 2.1 seconds of age, past the 2-second Duration.
            particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.1)));
            Assert.Empty(LitPixels(particles));
        }

        [Fact]
        public void InstancedMeshesRendererRefusesToInitializeAMeshTwice()
        {
            // One triangle in the InstancedModel XNB format.
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write((byte)1);
            w.Write("SpaceGame.InstancedModelReader, SolarStruggle");
            w.Write(0);
            w.Write((byte)0);
            w.Write((byte)1);
            w.Write(1);
            w.Write(3);
            foreach (Vector3 p in new[] { Vector3.Zero, Vector3.UnitX, Vector3.UnitY })
                foreach (float f in new[] { p.X, p.Y, p.Z, 0, 0, 1, p.X, p.Y })
                    w.Write(f);
            w.Write(3);
            foreach (ushort i in new ushort[] { 0, 1, 2 })
                w.Write(i);
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Content", "InstancedModels"));
            using (var file = new BinaryWriter(File.Create(Path.Combine(root, "Content", "InstancedModels", "rock.xnb"))))
            {
                file.Write("XNBd"u8.ToArray());
                file.Write((byte)5);
                file.Write((byte)0);
                // 10 header bytes plus the body, as in DataTests.WriteMapXnb; this int takes the
                // same four bytes as the uint written there.
                file.Write(10 + (int)body.Length);
                file.Write(body.ToArray());
            }

            using Game game = StartGame();
            var renderer = new InstancedMeshesRenderer(new ContentManager(game.Services, root));
            renderer.InitializeMeshForInstancing("rock");
            // A second call for the same mesh name is expected to throw rather than replace the
            // first.
            Assert.Throws<InvalidOperationException>(() => renderer.InitializeMeshForInstancing("rock"));
            Directory.Delete(root, true);
        }
    }
}
