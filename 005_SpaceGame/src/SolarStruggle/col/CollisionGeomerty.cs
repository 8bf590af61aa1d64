using Microsoft.Xna.Framework;
using SpaceGame;

namespace SolarStruggle.col
{
    // a collision shape of a game object, tested on the flat X/Z play field at its displaced (world) position
    public interface CollisionGeomerty
    {
        Vector3 Position { get; }
        Vector3 DisplacedPosition { get; set; }
        float DisplacedRotation { get; set; }
        /// <summary>
        /// On a hit, the separation vector comes back through penetration.
        /// </summary>
        bool CheckCollision(CollisionGeomerty other, ref Vector3 penetration);
        bool CheckCollision(ref LineSegment line);
        void ProjectOntoRay(ref Vector2 ray_origin, ref Vector2 ray_direction, out LineSegment2D projected_line);
    }

    // what the CollisionManager registers, sorts into its grid and tests in pairs
    public interface ICollidable
    {
        GameObject GameObject { get; }
        Vector3 Position { get; }
        eCollisionCategory CollisionCategory { get; set; }
        // the categories this one collides with; a pair is tested when each collides with the other's category
        eCollisionCategory CollidesCategory { get; set; }
        void PrepareCollisionObjects();
        bool CheckCollision(ICollidable other, ref CollisionInformation obj1_col, ref CollisionInformation obj2_col);
        bool CheckCollision(ref LineSegment line);
        void DumpStateToTrace();
    }

    /// <summary>
    /// Categories combine bitwise. All is ~0 with every bit set, so it overlaps any category. None
    /// overlaps nothing, so CollisionManager's grid test never pairs a None object.
    /// </summary>
    [System.Flags]
    public enum eCollisionCategory
    {
        None = 0,
        Cat1 = 1, // asteroids
        Cat2 = 2, // projectiles
        All = ~0
    }

    public struct LineSegment
    {
        public Vector3 start;
        public Vector3 end;
    }

    public struct LineSegment2D
    {
        public Vector2 start;
        public Vector2 end;
    }
}
