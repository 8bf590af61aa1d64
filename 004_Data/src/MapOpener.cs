/*
 * Reads a map file written by MapSaver into a MapCache. Load opens the file read-only, reads a
 * single-precision light angle and then five sections in fixed order (markers, ships, asteroids,
 * planets, nebulae), each an Int32 count followed by that many records; the order must match the
 * writer byte for byte. Vectors are stored as three doubles and narrowed to floats. A missing file
 * prints a message and yields null, while other IO errors and a file that ends early surface as
 * exceptions.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace MapSerializing
{
    public class MapOpener
    {
        private string mFilepath;
        /// <summary>
        /// Created once in the constructor, so each Load call appends to the same cache instead of
        /// starting empty.
        /// </summary>
        private MapCache map;

        public MapOpener(string Mapfilepath)
        {
            mFilepath = Mapfilepath;
            map = new MapCache();
        }

        public MapCache Load()
        {
            //Open File
            Stream fileOE;
            try {
                fileOE = System.IO.File.Open(mFilepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            catch (FileNotFoundException e) {
                System.Console.WriteLine("Could not find map file. Error:" + e.Message);
                return null; 
            }

            if (fileOE == null) {
                System.Console.WriteLine("Could not open map file. Error: Unknown");
                return null; 
            }

            //Create Reader
            BinaryReader Reader = new BinaryReader(fileOE);

            //Load File
            LoadHeader(Reader);
            LoadMarkers(Reader);
            LoadShips(Reader);
            LoadAsteroids(Reader);
            LoadPlanets(Reader);
            LoadNebular(Reader);

            //Close File
            fileOE.Close();

            return map;
        }

        private void LoadHeader(BinaryReader Reader)
        {
            // The header is just the light angle as a 4-byte single.
            map.LightAngle = Reader.ReadSingle();
        }

        private void LoadMarkers(BinaryReader Reader)
        {
            // The count is read once as the loop start; a count of zero or less reads no records.
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                Vector3 Translation = ReadVector3(Reader);
                float Radius = Reader.ReadSingle();

                map.AddMarker(ID, Translation, Radius);
            }
        }

        private void LoadShips(BinaryReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                string ShipName = Reader.ReadString();
                Vector3 Translation = ReadVector3(Reader);
                Vector3 Rotation = ReadVector3(Reader);
                
                Vector3 Scale = ReadVector3(Reader);

                map.AddShip(ID, ShipName, Translation, Rotation, Scale);
            }
        }

        private void LoadAsteroids(BinaryReader Reader)
        {
            int size = Reader.ReadInt32();

            Random random = new Random();

            for (; size > 0; size--)
            {
                string ID = Reader.ReadString();
                string AstroidModelName = Reader.ReadString();
                Vector3 Translation = ReadVector3(Reader);
                Vector3 Rotation = ReadVector3(Reader);
                Vector3 Scale = ReadVector3(Reader);
                // The stored spin must still be read so the stream stays aligned on the speed that
                // follows, even though the next line replaces it.
                Vector3 Spin = ReadVector3(Reader);
                // The file's spin never reaches the cache; each component becomes (NextDouble() -
                // 0.5) * 0.005, which lies in [-0.0025, 0.0025), e.g. a draw of 0.9 gives 0.002.
                Spin = new Vector3( ((float)random.NextDouble() - 0.5f) * 0.005f,  ((float)random.NextDouble() - 0.5f) * 0.005f, ((float)random.NextDouble() - 0.5f) * 0.005f);

                float Speed = Reader.ReadSingle();

                map.AddAsteroid(ID, AstroidModelName, Translation, Rotation, Scale, Spin, Speed);
            }
        }

        private void LoadPlanets(BinaryReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                // The planet ID is an Int32 between the string ID and the vectors, matching
                // SavePlanets.
                int PlanetID = Reader.ReadInt32();
                Vector3 Translation = ReadVector3(Reader);
                Vector3 Rotation = ReadVector3(Reader);
                Vector3 Scale = ReadVector3(Reader);
                Vector3 Spin = ReadVector3(Reader);
                Vector3 CloudSpin = ReadVector3(Reader);

                map.AddPlanet(ID, PlanetID, Translation, Rotation, Scale, Spin, CloudSpin);
            }
        }

        private void LoadNebular(BinaryReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                Vector3 Translation = ReadVector3(Reader);
                Vector3 Scale = ReadVector3(Reader);
                
                // Density and particle size are Int32s read before the texture name, the order
                // SaveNebular writes them.
                int Density = Reader.ReadInt32();
                int ParticleSize = Reader.ReadInt32();

                string TextureName = Reader.ReadString();
                float MinDistance = Reader.ReadSingle();

                map.AddNebular(ID, Translation, Scale, Density, ParticleSize, TextureName, MinDistance);
            }
        }

        private Vector3 ReadVector3(BinaryReader Reader)
        {
            // Each component is an 8-byte double cast to float, so a vector takes 24 bytes; values
            // beyond float range become infinity.
            float x = (float)Reader.ReadDouble();
            float y = (float)Reader.ReadDouble();
            float z = (float)Reader.ReadDouble();

            return new Vector3(x, y, z);
        }

        private Quaternion ReadQuaternion(BinaryReader Reader)
        {
            // W comes first on disk, but the Quaternion constructor takes it last, hence the
            // reordering.
            float w = (float)Reader.ReadDouble();
            float x = (float)Reader.ReadDouble();
            float y = (float)Reader.ReadDouble();
            float z = (float)Reader.ReadDouble();

            return new Quaternion(x, y, z, w);
        }
        
    }
}
