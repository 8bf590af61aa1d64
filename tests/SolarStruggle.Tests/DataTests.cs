/*
 * Checks that a MapCache keeps its content on both paths the game uses to get a map. One path is
 * MapSaver writing a file that MapOpener reads back. The other is an XNB asset that
 * JadeContentManager loads through MapReader. SampleMap builds the same fixture for writing and
 * for comparing, and AssertSameMap checks the loaded copy. WriteMapXnb lays the XNB out by hand,
 * so its field order must match what MapReader reads, and ScenarioTests also calls it through
 * reflection.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MapSerializing;
using MapSerializing.Data;
using ZalnoVia.XnaUtilities;
using Xunit;

namespace SolarStruggle.Tests
{
    // MonoGame keeps one MapReader, which holds the map it reads: maps load one at a time.
    [Collection("GraphicsDevice")]
    public class DataTests
    {
        /// <summary>
        /// One object of each kind with distinct non-zero values, so a field read into the wrong
        /// place or swapped with another shows up as a mismatch.
        /// </summary>
        static MapCache SampleMap()
        {
            MapCache map = new MapCache();
            map.LightAngle = 1.25f;
            map.AddMarker("start", new Vector3(1, 2, 3), 50);
            map.AddShip("enemy", "Drone", new Vector3(100, 0, -5), new Vector3(0, 1, 0), Vector3.One);
            // AssertSameMap expects scale 2 on each axis and speed 3 back from these arguments.
            map.AddAsteroid("rock", "asteroid1", new Vector3(-40, 0, 8), Vector3.Zero, new Vector3(2), new Vector3(0, 0.5f, 0), 3);
            map.AddPlanet("home", 2, new Vector3(0, -900, 0), Vector3.Zero, new Vector3(300), Vector3.UnitY, Vector3.UnitX);
            // AssertSameMap reads these back as scale 400, density 60, particle size 8, texture
            // "nebula" and minimum distance 90.
            map.AddNebular("cloud", new Vector3(10, 20, 30), new Vector3(400), 60, 8, "nebula", 90);
            return map;
        }

        /// <summary>
        /// Assert.Single fails if a load drops or duplicates an object. Each tuple compares several
        /// fields in one assertion, so a failure prints them together.
        /// </summary>
        static void AssertSameMap(MapCache expected, MapCache actual)
        {
            Assert.Equal(expected.LightAngle, actual.LightAngle);
            Marker m = actual.GetMarkerByID("start");
            Assert.Equal(new Vector3(1, 2, 3), m.mTranslation);
            Assert.Equal(50, m.mRadius);
            Ship s = Assert.Single(actual.GetShipsByID("enemy"));
            Assert.Equal("Drone", s.modelName);
            Assert.Equal(new Vector3(100, 0, -5), s.mTranslation);
            Assert.Equal(new Vector3(0, 1, 0), s.mRotation);
            Asteroid a = Assert.Single(actual.Asteroids);
            // MapOpener gives asteroids a random spin of its own: the spin is not compared.
            Assert.Equal(("rock", "asteroid1", new Vector3(2), 3f), (a.objectID, a.modelName, a.mScale, a.mSpeed));
            Planet p = Assert.Single(actual.Planets);
            Assert.Equal(("home", 2, new Vector3(0, -900, 0), Vector3.UnitY, Vector3.UnitX), (p.objectID, p.planetId, p.mTranslation, p.mSpin, p.mCloudSpin));
            Nebular n = Assert.Single(actual.Nebulars);
            Assert.Equal(("cloud", new Vector3(400), 60, 8, "nebula", 90f), (n.objectID, n.mScale, n.mDensity, n.mParticleSize, n.mTextureName, n.mMinDistance));
        }

        [Fact]
        public void SavedMapOpensWithTheSameContent()
        {
            string path = Path.GetTempFileName();
            new MapSaver(path).Save(SampleMap());
            // A fresh SampleMap supplies the expected values, apart from the instance that was
            // saved.
            AssertSameMap(SampleMap(), new MapOpener(path).Load());
        }

        // The map as content: an XNB whose object MapReader reads.
        static void WriteMapXnb(string path, MapCache map)
        {
            // The XNB payload after its header: a count of one type reader, named with its
            // assembly, then an int 0, no shared resources, and 1 to select that first reader for
            // the main object, followed by the map itself.
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write7BitEncodedInt(1);
            w.Write("MapSerializing.MapReader, MapSerializing");
            w.Write(0);
            w.Write7BitEncodedInt(0);
            w.Write7BitEncodedInt(1);
            w.Write(map.LightAngle);
            w.Write(map.Markers.Count);
            // Each list is a count followed by its objects, and every vector is three floats
            // through Vec.
            foreach (Marker m in map.Markers) { w.Write(m.objectID); Vec(w, m.mTranslation); w.Write(m.mRadius); }
            w.Write(map.Ships.Count);
            foreach (Ship s in map.Ships) { w.Write(s.objectID); w.Write(s.modelName); Vec(w, s.mTranslation); Vec(w, s.mRotation); Vec(w, s.mScale); }
            w.Write(map.Asteroids.Count);
            foreach (Asteroid a in map.Asteroids) { w.Write(a.objectID); w.Write(a.modelName); Vec(w, a.mTranslation); Vec(w, a.mRotation); Vec(w, a.mScale); Vec(w, a.mSpin); w.Write(a.mSpeed); }
            w.Write(map.Planets.Count);
            foreach (Planet p in map.Planets) { w.Write(p.objectID); w.Write(p.planetId); Vec(w, p.mTranslation); Vec(w, p.mRotation); Vec(w, p.mScale); Vec(w, p.mSpin); Vec(w, p.mCloudSpin); }
            w.Write(map.Nebulars.Count);
            foreach (Nebular n in map.Nebulars) { w.Write(n.objectID); Vec(w, n.mTranslation); Vec(w, n.mScale); w.Write(n.mDensity); w.Write(n.mParticleSize); w.Write(n.mTextureName); w.Write(n.mMinDistance); }
            w.Flush();
            // TestContent/Maps may not exist yet under the output folder, and File.Create would
            // fail without it.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter f = new BinaryWriter(File.Create(path)))
            {
                f.Write("XNBd"u8.ToArray());
                f.Write((byte)5);
                f.Write((byte)0);
                // The header is 10 bytes (4 magic bytes, two single bytes and this 4-byte size),
                // so the size counts those plus the body.
                f.Write((uint)(10 + body.Length));
                f.Write(body.ToArray());
            }
        }

        static void Vec(BinaryWriter w, Vector3 v) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); }

        [Fact]
        public void MapContentLoadsThroughJadeContentManager()
        {
            // Written beside the test assembly; the load below names it without the .xnb
            // extension, as ContentManager asset names go.
            WriteMapXnb(Path.Combine(AppContext.BaseDirectory, "TestContent", "Maps", "sample.xnb"), SampleMap());
            ContentManager content = new JadeContentManager(new GameServiceContainer());
            AssertSameMap(SampleMap(), content.Load<MapCache>(@"TestContent\Maps\sample"));
        }

        [Fact]
        public void MissingAssetFailsWithContentLoadException()
        {
            ContentManager content = new JadeContentManager(new GameServiceContainer());
            // No file was written under this name, so the load is expected to throw rather than
            // return null.
            Assert.Throws<ContentLoadException>(() => content.Load<MapCache>(@"TestContent\Maps\nothing_here"));
        }
    }
}
