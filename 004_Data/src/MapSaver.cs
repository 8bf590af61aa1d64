/*
 * Writes a MapCache to a binary file in the layout MapOpener reads: a single-precision light
 * angle, then markers, ships, asteroids, planets and nebulae, each as an Int32 count followed by
 * its records. Save keeps the cache in a field so the section writers can reach it, and calls them
 * in that fixed order. Strings use BinaryWriter's length-prefixed form, and vectors are widened to
 * three doubles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using MapSerializing.Data;

namespace MapSerializing
{
    public class MapSaver
    {
        private string mFilepath;
        private MapCache map;

        public MapSaver(string Filepath)
        {
            mFilepath = Filepath;
        }

        public void Save(MapCache map)
        {
            this.map = map;

            //Open
            Stream fileOE = System.IO.File.Open(mFilepath, System.IO.FileMode.Create);
            if (fileOE == null)
            {
                System.Console.WriteLine("Could not open filepath.");
                return;
            }

            //Create Binary Writer
            BinaryWriter writer = new BinaryWriter(fileOE);

            //Save File
            SaveHeader(writer);
            SaveMarkers(writer);
            SaveShips(writer);
            SaveAsteroids(writer);
            SavePlanets(writer);
            SaveNebular(writer);

            //Close file
            fileOE.Close();
        }

        private void SaveHeader(BinaryWriter writer)
        {
            writer.Write(map.LightAngle);
        }

        private void SaveMarkers(BinaryWriter writer)
        {
            // The count is written before the records so the reader knows how many to read; it
            // must equal the number the loop writes.
            writer.Write(map.Markers.Count);
            foreach (Marker m in map.Markers)
            {
                // Only ID, position and radius are stored; model name, rotation and scale come
                // back from the Marker constructor on load.
                writer.Write(m.objectID);
                WriteVector3(writer, m.mTranslation);
                writer.Write(m.mRadius);
            }
        }

        private void SaveShips(BinaryWriter writer)
        {
            writer.Write(map.Ships.Count);
            foreach (Ship s in map.Ships)
            {
                // A null ID or model name makes BinaryWriter.Write(string) throw
                // ArgumentNullException.
                writer.Write(s.objectID);
                writer.Write(s.modelName);
                WriteVector3(writer, s.mTranslation);
                WriteVector3(writer, s.mRotation);
                WriteVector3(writer, s.mScale);
            }
        }

        private void SaveAsteroids(BinaryWriter writer)
        {
            writer.Write(map.Asteroids.Count);
            foreach (Asteroid a in map.Asteroids)
            {
                writer.Write(a.objectID);
                writer.Write(a.modelName);
                WriteVector3(writer, a.mTranslation);
                WriteVector3(writer, a.mRotation);
                WriteVector3(writer, a.mScale);
                WriteVector3(writer, a.mSpin);
                writer.Write(a.mSpeed);
            }
        }

        private void SavePlanets(BinaryWriter writer)
        {
            writer.Write(map.Planets.Count);
            foreach (Planet p in map.Planets)
            {
                writer.Write(p.objectID);
                // Only planetId is saved; the "Planet" model name is restored by the constructor.
                writer.Write(p.planetId);
                WriteVector3(writer, p.mTranslation);
                WriteVector3(writer, p.mRotation);
                WriteVector3(writer, p.mScale);
                WriteVector3(writer, p.mSpin);
                WriteVector3(writer, p.mCloudSpin);
            }
        }

        private void SaveNebular(BinaryWriter writer)
        {
            writer.Write(map.Nebulars.Count);
            foreach (Nebular n in map.Nebulars)
            {
                writer.Write(n.objectID);
                WriteVector3(writer, n.mTranslation);
                WriteVector3(writer, n.mScale);

                // Ints and the float are written in their 4-byte forms, matching the reader's
                // ReadInt32 and ReadSingle.
                writer.Write(n.mDensity);
                writer.Write(n.mParticleSize);
                writer.Write(n.mTextureName);
                writer.Write(n.mMinDistance);
            }
        }

        private void WriteVector3(BinaryWriter writer, Vector3 vector)        
        {
            // Widening float to double is exact; a vector takes 24 bytes, e.g. (1, 2, 3) as three
            // 8-byte doubles.
            writer.Write((double)vector.X);
            writer.Write((double)vector.Y);
            writer.Write((double)vector.Z);
        }

        private void WriteQuaternion(BinaryWriter writer, Quaternion quaternion)
        {
            // W is written first, the order ReadQuaternion expects.
            writer.Write((double)quaternion.W);
            writer.Write((double)quaternion.X);
            writer.Write((double)quaternion.Y);
            writer.Write((double)quaternion.Z);
        }

        
    }
}
