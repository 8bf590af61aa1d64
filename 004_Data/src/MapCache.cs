/*
 * In-memory map that the loaders fill and MapSaver writes out: a light angle plus separate lists
 * of markers, ships, asteroids, planets and nebulae. The constructor creates every list, so the
 * getters never return null; they hand out the live lists, so callers see and can change the
 * stored objects. The add methods build each object from raw values and append it, which keeps
 * insertion order, and that is also the order a save writes. No add method checks IDs, so
 * duplicates are allowed and the lookups decide which one wins.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MapSerializing.Data;

namespace MapSerializing
{
    public class MapCache
    {
        /// <summary>
        /// Public as well as wrapped by LightAngle; both reach the same value.
        /// </summary>
        public float mLightAngle;

        List<Marker> mMarkers;
        List<Ship> mShips;
        List<Asteroid> mAsteroids;
        List<Planet> mPlanets;
        List<Nebular> mNebular;

        //Properties
        public float LightAngle
        {
            get { return mLightAngle; }
            set { mLightAngle = value; }
        }

        //Markers
        public List<Marker> Markers
        {
            get { return mMarkers; }
        }

        /// <summary>
        /// Linear scan that returns the first marker whose ID matches with string ==, or null if
        /// none does.
        /// </summary>
        public Marker GetMarkerByID(string ID)
        {
            foreach (Marker m in Markers)
            {
                if (m.objectID == ID)
                    return m;
            }

            return null;
        }

        //Ships
        public List<Ship> Ships
        {
            get { return mShips; }
        }

        /// <summary>
        /// Returns every ship with the given ID, in list order; an empty list, not null, when
        /// nothing matches.
        /// </summary>
        public List<Ship> GetShipsByID(string ID)
        {
            List<Ship> ships = new List<Ship>();
            foreach (Ship s in Ships)
                if (s.objectID == ID)
                    ships.Add(s);
            return ships;
        }

        /// <summary>
        /// Same scan but stops at the first match, so with duplicate IDs it returns the earliest
        /// added ship; null if none matches.
        /// </summary>
        public Ship GetShipByID(string ID)
        {
            foreach (Ship s in Ships)
                if (s.objectID == ID)
                    return s;

            return null;
        }

        //Asteroids
        public List<Asteroid> Asteroids
        {
            get { return mAsteroids; }
        }

        //Planets
        public List<Planet> Planets
        {
            get { return mPlanets; }
        }

        //Nebular
        public List<Nebular> Nebulars
        {
            get { return mNebular; }
        }

        //Constructor
        public MapCache()
        {
            mLightAngle = 0;

            mShips = new List<Ship>();
            mAsteroids = new List<Asteroid>();
            mMarkers = new List<Marker>();
            mPlanets = new List<Planet>();
            mNebular = new List<Nebular>();
        }

        //Add
        public void AddShip(string ID, string ShipName, Vector3 Translation, Vector3 Rotation, Vector3 Scale)
        {
            mShips.Add (new Ship(ID, ShipName, Translation, Rotation, Scale));
        }

        public void AddAsteroid(string ID, string AsteroidModelName, Vector3 Translation, Vector3 Rotation, Vector3 Scale, Vector3 Spin, float Speed)
        {
            mAsteroids.Add(new Asteroid(ID, AsteroidModelName, Translation, Rotation, Scale, Spin, Speed));
        }

        public void AddMarker(string ID, Vector3 Translation, float Radius)
        {
            mMarkers.Add(new Marker(ID, Translation, Radius));
        }

        public void AddPlanet(string ID, int PlanetId, Vector3 Translation, Vector3 Rotation, Vector3 Scale, Vector3 Spin, Vector3 CloudSpin)
        {
            mPlanets.Add(new Planet(ID, PlanetId, Translation , Rotation , Scale, Spin, CloudSpin) );
        }

        public void AddNebular(string ID, Vector3 Translation, Vector3 Scale, int Density, int ParticleSize, string TextureName, float MinDistance)
        {
            mNebular.Add(new Nebular(ID, Translation, Scale, Density, ParticleSize, TextureName, MinDistance));
        }

        
    }
}
