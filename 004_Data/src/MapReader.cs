/*
 * Lets the XNA content pipeline load a MapCache through ContentManager: Read gets a ContentReader
 * positioned at the asset data and walks the same sections as MapOpener, light angle first, then
 * count-prefixed markers, ships, asteroids, planets and nebulae. Vectors come from
 * ContentReader.ReadVector3, which reads three singles, not the three doubles MapOpener reads, so
 * the two formats share the record layout but not the vector width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MapSerializing
{
    public class MapReader : ContentTypeReader<MapCache>
    {
        private MapCache map;

        public MapReader() : base() 
        {
            // Replaced on every Read, so this instance matters only before the first read.
            map = new MapCache();
        }

        /// <summary>
        /// existingInstance is ignored; each call builds a fresh cache into the field and returns
        /// it.
        /// </summary>
        protected override MapCache Read(ContentReader input, MapCache existingInstance)
        {
            map = new MapCache();

            LoadHeader(input);
            LoadMarkers(input);
            LoadShips(input);
            LoadAsteroids(input);
            LoadPlanets(input);
            LoadNebular(input);

            return map;
        }

        private void LoadHeader(ContentReader Reader)
        {
            map.LightAngle = Reader.ReadSingle();
        }

        private void LoadMarkers(ContentReader Reader)
        {
            // A count of zero or less skips the section without reading any records.
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                Vector3 Translation = Reader.ReadVector3();
                float Radius = Reader.ReadSingle();

                map.AddMarker(ID, Translation, Radius);
            }
        }

        private void LoadShips(ContentReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                string ShipName = Reader.ReadString();
                Vector3 Translation = Reader.ReadVector3();
                Vector3 Rotation = Reader.ReadVector3();

                Vector3 Scale = Reader.ReadVector3();

                map.AddShip(ID, ShipName, Translation, Rotation, Scale);
            }
        }

        private void LoadAsteroids(ContentReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                string AsteroidModelName = Reader.ReadString();
                Vector3 Translation = Reader.ReadVector3();
                Vector3 Rotation = Reader.ReadVector3();
                Vector3 Scale = Reader.ReadVector3();
                // Unlike MapOpener, this reader keeps the stored asteroid spin as read.
                Vector3 Spin = Reader.ReadVector3();
                float Speed = Reader.ReadSingle();

                map.AddAsteroid(ID, AsteroidModelName, Translation, Rotation, Scale, Spin, Speed);
            }
        }

        private void LoadPlanets(ContentReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                // The Int32 planet ID sits between the string ID and the vectors.
                int PlanetID = Reader.ReadInt32();
                Vector3 Translation = Reader.ReadVector3();
                Vector3 Rotation = Reader.ReadVector3();
                Vector3 Scale = Reader.ReadVector3();
                Vector3 Spin = Reader.ReadVector3();
                Vector3 CloudSpin = Reader.ReadVector3();

                map.AddPlanet(ID, PlanetID, Translation, Rotation, Scale, Spin, CloudSpin);
            }
        }

        private void LoadNebular(ContentReader Reader)
        {
            for (int i = Reader.ReadInt32(); i > 0; i--)
            {
                string ID = Reader.ReadString();
                Vector3 Translation = Reader.ReadVector3();
                Vector3 Scale = Reader.ReadVector3();
                
                // Two Int32s come before the texture name string; reading them in another order
                // would misread every later field.
                int Density = Reader.ReadInt32();
                int ParticleSize = Reader.ReadInt32();

                string TextureName = Reader.ReadString();
                float MinDistance = Reader.ReadSingle();

                map.AddNebular(ID, Translation, Scale, Density, ParticleSize, TextureName, MinDistance);
            }
        }
    }
}
