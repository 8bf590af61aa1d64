/*
 * Tags ammunition kinds with an integer type code. Each subclass constructor sets the inherited
 * type field to one of the base constants. Surveillance keeps the default of 0, which equals
 * _Missile.
 */
namespace SpaceGame
{
    public class Ammunition
    {
        public const int _Missile = 0;
        public const int _AP = 1;
        public const int _Mine = 2;

        public int type = 0;

        public Ammunition()
        {
        }
    }

    public class Missile : Ammunition
    {
        public const int _Normal = 0;
        public const int _AEM = 1;

        /// <summary>
        /// Kept apart from type, which every Missile sets to _Missile.
        /// </summary>
        public MissileTypes missiletype;

        public Missile(MissileTypes pMissileType)
        {
            this.type = _Missile;
            missiletype = pMissileType;
        }
    }

    public class Surveillance : Ammunition
    {
        public Surveillance() : base()
        {
        }
    }

    public class AP : Ammunition
    {
        public AP()
        {
            this.type = _AP;
        }
    }

    public class Mine : Ammunition
    {
        public Mine()
        {
            this.type = _Mine;
        }
    }


}
