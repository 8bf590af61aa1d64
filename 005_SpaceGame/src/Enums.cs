namespace SpaceGame
{
    // the screen the game shows (globals.GameState, GameLocic.ChangeGameState)
    public enum GameStates
    {
        /// <summary>
        /// _None is 0, so a default GameStates value is _None.
        /// </summary>
        _None,
        _Intro,
        _MainScreen_PC,
        _MissionSelectionScreen,
        _BriefingScreen,
        _ShipYardScreen,
        _SkirmishShipYardScreen,
        _StationScreen,
        _TraderScreen,
        _BattleScreen,
        _inGameMenuScreen,
    }

    // the number of a language ends the names of the speech cues
    public enum Languages
    {
        /// <summary>
        /// The value is appended to cue names, so reordering these members would select other cues.
        /// </summary>
        English,
        German,
    }

    // SpaceShip.ShipTypes maps the ship names of the maps to these
    public enum ShipType
    {
        Drone,
        SmallTransporter,
        BigTransporter,
        Outlaw_BigTransporter,
        MilitaryScout,
        MilitaryInterceptor,
        MilitaryBomber,
        MilitaryBattleship,
        MilitaryDestroyer,
        OutlawScout,
        OutlawInterceptor,
        OutlawBomber,
        ConsortiumScout,
        ConsortiumInterceptor,
        ConsortiumBomber,
        ConsortiumBattleship,
        ConsortiumDestroyer,
        ConsortiumBoss,
        Mine,
        Satellite,
        SkirmishConsortiumBattleship,
        SkirmishConsortiumDestroyer,
        SkirmishMilitaryBattleship,
        SkirmishMilitaryDestroyer,
    }

    // the kinds of weapon as Weapon.type holds them, and the weapons an AI fires (Primary, Secondary or Both)
    public enum WeaponTypes
    {
        /// <summary>
        /// These members reuse Weapon's constants so that Weapon.type casts straight to this enum.
        /// Primary continues the numbering after Torpedo.
        /// </summary>
        _None = Weapon._None,
        Missile_Unguided = Weapon._MissileLauncher,
        Missile_Guided = Weapon._MissileLauncher_guided,
        Torpedo = Weapon._TorpedoLauncher,
        Primary,
        Secondary,
        Both,
    }

    // the missile a ship launches next, in the order the player switches through them
    public enum MissileTypes
    {
        none,
        unguided,
        guided,
        torpedo,
    }

    // what a weapon mount holds, which picks its turret model
    public enum MountType
    {
        None,
        MainWeapon,
        Military_Cannon,
        Military_Turret_Small,
        Military_Turret_Small_Left,
        Military_Turret_Small_Right,
        Military_Turret_Big,
        Outlaw_Cannon,
        Outlaw_Turret,
        Outlaw_Turret_Big,
        Consortium_Cannon,
        Consortium_Turret_Small_Single,
        Consortium_Turret_Small_Dual,
        Consortium_Turret_Big_Single,
        Consortium_Turret_Big_Dual,
    }

    // a map's planet id is the number of its planet
    public enum PLANETS
    {
        /// <summary>
        /// Maps store the number, so inserting or reordering planets would change which planet a
        /// map refers to.
        /// </summary>
        Mercury,
        Venus,
        Earth,
        Earth_Moon,
        Mars,
        Mars_Deimos,
        Mars_Phobos,
        Jupiter,
        Jupiter_Callisto,
        Jupiter_Europa,
        Jupiter_Ganymede,
        Jupiter_Io,
        Saturn,
        Saturn_Rhea,
        Saturn_Tehys,
        Saturn_Hyperion,
        Saturn_Mimas,
        Saturn_Phoebe,
    }

    // the nine render queues of the GameObjectManager, drawn in this order
    public enum RenderPriority
    {
        /// <summary>
        /// The order here is the draw order, so moving a member changes what is drawn over what.
        /// </summary>
        Skybox,
        Planet,
        Asteroid,
        GenericObject,
        PlanetaryRings,
        Nebular,
        Projectile,
        Shockwave,
        LastRenderQueue,
    }

    // ShipScreen's names for GameScreen's states
    public static class GameScreenState
    {
        /// <summary>
        /// These are alias names only; they share their values with GameScreen's constants.
        /// </summary>
        public const int Showing = GameScreen._isShowing, Shown = GameScreen._isRunning, Hiding = GameScreen._isHiding;
    }

    // BattleScreen's name for a mission that is not yet won or lost
    public static class MissionState
    {
        public const globals.MissionState running = globals.MissionState._Unresolved;
    }

    // the values of AIBehaviour.behaviour the scenarios name (setFlee sets 5)
    public enum AIBehaviours
    {
        /// <summary>
        /// Only FLEE is named, and its value must stay equal to the one setFlee sets.
        /// </summary>
        FLEE = 5,
    }

    // the factions of SpaceShip.faction: the player's side is 1, the enemy 2
    public static class Characterizations
    {
        public enum Friendlyness
        {
            /// <summary>
            /// This must stay equal to the enemy's faction number.
            /// </summary>
            Unfriendly = 2,
        }
    }
}
