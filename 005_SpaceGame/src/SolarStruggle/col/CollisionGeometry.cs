/*
 * Defines two collision shapes that share the CollisionGeomerty contract: a circle lying in the XZ
 * plane, and a convex polygon whose 2D x,y coordinates map to world X,Z. CheckCollision dispatches
 * on the other shape's runtime type to the matching SpaceGame.IntersectionHelper test, which fills
 * a penetration vector. ProjectOntoRay gives a shape's extent along a 2D ray as a segment. A
 * polygon checks that it is convex and builds its world points in Finalize. Changing its displaced
 * position or rotation only marks it as not transformed, so TransformGeometry must run before
 * WorldPoints or ProjectOntoRay are current. CollisionInformation bundles a hit's geometry,
 * penetration and other object.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;


namespace SolarStruggle.col
{
    #region collision geometery
    //2d circle
    public class CollisionSphere : CollisionGeomerty
    {
        //note I am using a left-handed co-ordinate system!!
        public Vector3 my_position = Vector3.Zero;
        /// <summary>
        /// Position and Radius expose the base values, while projection uses my_displaced_position.
        /// </summary>
        public float my_radius = 0;
        public Vector3 my_displaced_position = Vector3.Zero; //displaced position

        public CollisionSphere(Vector3 pos, float r){ my_position = pos; my_radius = r; }

        public Vector3 Position { get { return my_position; } }
        public float Radius { get { return my_radius; } }

        #region IUpdatesPosition members...
        /// <summary>
        /// A circle looks the same at any rotation, so rotation always reads 0 and any assigned
        /// value is ignored.
        /// </summary>
        public float DisplacedRotation
        {
            get { return 0.0f; }
            set { }
        }

        public Vector3 DisplacedPosition
        {
            get { return my_displaced_position; }
            set { my_displaced_position = value; }
        }
        #endregion

        #region ICollisionGeometery Members

        /// <summary>
        /// A null other counts as no hit. Shapes other than the two handled here throw
        /// NotImplementedException.
        /// </summary>
        public bool CheckCollision(CollisionGeomerty other, ref Vector3 penetration)
        {
            if (other == null) { return false; }
            if (other is CollisionSphere) { return SpaceGame.IntersectionHelper.TestSphereSphere(this, other as CollisionSphere, ref penetration); }
            else if (other is ConvexPolygon) { return SpaceGame.IntersectionHelper.TestSphereConvexPolygon(this, other as ConvexPolygon, ref penetration); }
            else { throw new NotImplementedException("CollisionSphere only implements collision tests with itself"); }
        }

        public bool CheckCollision(ref LineSegment line)
        {
            return SpaceGame.IntersectionHelper.TestSphereLineSegment(this, ref line);
        }

        /// <summary>
        /// Only X and Z are used. For example, a closest point of (3,0), direction (1,0) and radius
        /// 2 give the segment (1,0) to (5,0); the segment is 2*radius long only when ray_direction
        /// has unit length.
        /// </summary>
        public void ProjectOntoRay(ref Vector2 ray_origin, ref Vector2 ray_direction, out LineSegment2D projected_line)
        {
            Vector2 point;
            Vector2 as_flat_vec = new Vector2(my_displaced_position.X, my_displaced_position.Z);
            SpaceGame.IntersectionHelper.ClosestPointOnRay(ref as_flat_vec, ref ray_origin, ref ray_direction, out point);
            projected_line = new LineSegment2D() { start = point - ray_direction * my_radius, end = point + ray_direction * my_radius };
        }

        #endregion
    }

    //a concex polygon, transforms the points of the polygon and peforms collisions etc...
    public class ConvexPolygon : CollisionGeomerty
    {
        #region variables...
        /// <summary>
        /// Local points start empty and world points start null; Finalize is what builds the world
        /// array.
        /// </summary>
        Vector2[] my_edge_points = new Vector2[0];
        Vector2[] my_world_edge_points = null;
        Vector2 my_local_center = Vector2.Zero;
        Vector2 my_displaced_center = Vector2.Zero;
        float my_rotation = 0;
        bool my_is_transformed = false;
        #endregion

        #region constructor

        /// <summary>
        /// Leaves the polygon empty, with null world points, so LocalPoints must be assigned before
        /// any transform or collision test.
        /// </summary>
        public ConvexPolygon()
        {
        }

        /// <summary>
        /// For each edge running from a (the previous point, wrapping around from the last) to b,
        /// computes the cross product for the other points. Every nonzero result must have the same
        /// sign, while points lying on the edge's line (0) are ignored. For the square
        /// (0,0),(1,0),(1,1),(0,1), the first edge is a = (0,1) to b = (0,0), and C = (1,0) gives
        /// 1, which is left. With no points, the first array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        bool TestConvex()
        {
            Vector2 b, a;
            b = my_edge_points[my_edge_points.Length - 1];
            a = my_edge_points[my_edge_points.Length - 1];
            for (int i = 0; i < my_edge_points.Length; ++i)
            {
                a = b;
                b = my_edge_points[i];
                int i_prev = ((i - 1) % (my_edge_points.Length - 1));
                int sign = 0;
                for (int j = 0; j < my_edge_points.Length; ++j)
                {
                    if (j != i && j != i_prev)
                    {
                        Vector2 C = my_edge_points[j];
                        // isLeft
                        float val = (C.Y - a.Y) * (b.X - a.X) - (C.X - a.X) * (b.Y - a.Y);
                        if (val < 0.0f && sign <= 0) sign = -1; //right
                        else if (val > 0.0f && sign >= 0) sign = 1; //left
                        else if (val != 0.0f)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The array is stored by reference rather than copied. Finalize throws
        /// InvalidOperationException if the points are not convex.
        /// </summary>
        public ConvexPolygon(params Vector2[] points)
        {
            my_edge_points = points;
            Finalize();
        }
        #endregion

        #region accessors

        public Vector2[] WorldPoints { get { return my_world_edge_points; } }
        public Vector2[] LocalPoints { get { return my_edge_points; } set { my_edge_points = value; Finalize(); } }

        #endregion

        //call after you assigned the edge points...
        public void Finalize()
        {
            // The center is the average of the points; for example, (0,0),(2,0),(2,2),(0,2) gives
            // (1,1). The world array is allocated again to match the point count before
            // transforming.
            if (!TestConvex()) { throw new InvalidOperationException("Cannot finalize a concave \"convex polygon\"!"); };
            my_local_center = Vector2.Zero;
            for (int i = 0; i < my_edge_points.Length; ++i)
            {
                my_local_center += my_edge_points[i];
            }
            my_local_center *= (1.0f / my_edge_points.Length);
            my_world_edge_points = new Vector2[my_edge_points.Length];
            TransformGeometry();
        }

        /// <summary>
        /// In XNA's row-vector convention the point is rotated by -my_rotation about Z and then
        /// moved to the displaced center. For example, with rotation pi/2 and center (5,5), the
        /// point (1,0) becomes (0,-1) and then (5,4). The results are written into the existing
        /// world array, so Finalize must have run first.
        /// </summary>
        public void TransformGeometry()
        {
            Vector3 vec = new Vector3(my_displaced_center.X, my_displaced_center.Y, 0);
            Matrix xf, rot, trans;
            Matrix.CreateTranslation(ref vec, out trans);
            Matrix.CreateRotationZ(-my_rotation, out rot);
            Matrix.Multiply(ref rot, ref trans, out xf);
            Vector2.Transform(my_edge_points, ref xf, my_world_edge_points);
            my_is_transformed = true;
        }

        public bool IsTransformed { get { return my_is_transformed; } }

        #region IUpdatesPosition members...
        public float DisplacedRotation
        {
            get { return my_rotation; }
            // The polygon is marked as not transformed only when the value actually changes.
            set { if (my_rotation != value) { my_rotation = value; my_is_transformed = false; } }
        }

        #endregion

        #region XxX CollisionGeometery XxX

        /// <summary>
        /// The helper is called sphere-first, so a hit's penetration is negated to give the
        /// opposite direction for this polygon. A null other matches neither type and falls through
        /// to the throw.
        /// </summary>
        public bool CheckCollision(CollisionGeomerty other, ref Vector3 penetration)
        {
            if (other is CollisionSphere)
            {
                bool hit = SpaceGame.IntersectionHelper.TestSphereConvexPolygon(other as CollisionSphere, this, ref penetration);
                if (hit) { penetration = -penetration; }
                return hit;
            }
            else if (other is ConvexPolygon) { return SpaceGame.IntersectionHelper.TestConvexPolygonConvexPolygon(this, other as ConvexPolygon, ref penetration); }
            throw new NotImplementedException();
        }

        public bool CheckCollision(ref LineSegment line)
        {
            return SpaceGame.IntersectionHelper.TestConvexPolygonLineSegment(this, ref line);
        }

        /// <summary>
        /// Always zero; the polygon's location is available only through DisplacedPosition.
        /// </summary>
        public Vector3 Position
        {
            get { return Vector3.Zero; }
        }

        public Vector3 DisplacedPosition
        {
            get
            {
                return new Vector3(my_displaced_center.X, 0, my_displaced_center.Y);
            }

            // World Y is dropped, and X,Z become the 2D center; the polygon is marked as not
            // transformed only when that center changes.
            set
            {
                Vector2 v = new Vector2(value.X, value.Z);
                if (my_displaced_center != v) { my_displaced_center = v; my_is_transformed = false; }
            }
        }

        /// <summary>
        /// Each world point is projected to a parameter along the ray, and the smallest and largest
        /// become the segment ends. For example, values -1, 2 and 0.5 give a segment from origin -
        /// dir to origin + 2*dir.
        /// </summary>
        public void ProjectOntoRay(ref Vector2 ray_origin, ref Vector2 ray_direction, out LineSegment2D projected_line)
        {
            float min_time = float.MaxValue;
            float max_time = float.MinValue;
            int i;
            float time;
            for (i = 0; i < my_world_edge_points.Length; ++i)
            {
                SpaceGame.IntersectionHelper.ClosestPointAsTimeOnRay(ref my_world_edge_points[i], ref ray_origin, ref ray_direction, out time);
                min_time = (float)Math.Min(min_time, time);
                max_time = (float)Math.Max(max_time, time);
            }

            projected_line = new LineSegment2D();
            projected_line.start = ray_origin + ray_direction * min_time;
            projected_line.end = ray_origin + ray_direction * max_time;
        }
        #endregion
    }
    #endregion

    public struct CollisionInformation
    {
        public CollisionGeomerty Geometry;
        public Vector3 Penetration;
        public SpaceGame.GameObject OtherObject;

        /// <summary>
        /// A default value with null Geometry and OtherObject and zero Penetration.
        /// </summary>
        public static CollisionInformation Empty = new CollisionInformation();
    }
}
