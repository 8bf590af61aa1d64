/*
 * Collision tests for spheres, convex polygons and line segments, mostly in the XZ ground plane.
 * 3D positions are flattened to (X, Z) as a Vector2, and penetration vectors are lifted back with
 * Y set to 0. Each test returns whether the shapes touch. A ref penetration argument is written
 * only on a hit, so callers must check the result first. The polygon tests transform world points
 * on demand and build on shared helpers: a ray-versus-circle segment test, an edge-side
 * point-in-polygon test, closest-point projection and signed triangle areas.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using SolarStruggle.col;

namespace SpaceGame
{
    static class IntersectionHelper
    {
        /// <summary>
        /// Penetration points from b's centre toward a's, with length equal to the overlap.
        /// Example: radii 2 and 3, centres 4 apart: 16 &lt; 25 so they hit, and the overlap is 5 -
        /// 4 = 1. Spheres that exactly touch, at a distance equal to the radius sum, are not a hit.
        /// </summary>
        public static bool TestSphereSphere(CollisionSphere a, CollisionSphere b, ref Vector3 penetration)
        {
            // A sum of the two radii, but squared. (ONLY SQUARE ONCE)
            float sum_of_radii_squared = a.my_radius + b.my_radius;
            sum_of_radii_squared *= sum_of_radii_squared;

            Vector3 direction;
            Vector3.Subtract(ref a.my_displaced_position, ref b.my_displaced_position, out direction);

            float dist_2 = direction.LengthSquared();

            

            if (dist_2 < sum_of_radii_squared)
            {
                // save us a sqrt, this check didn't require a sqrt before
                if (dist_2 == 0)
                {
                    // Coincident centres give no direction, so the push is along +X by the full
                    // radius sum.
                    penetration = Vector3.UnitX * (a.my_radius + b.my_radius);
                    return true;
                }

                float dist = (float)Math.Sqrt(dist_2);

               Vector3.Divide(ref direction, dist, out direction);

               float overlap = a.my_radius + b.my_radius - dist;

               Vector3.Multiply(ref direction, overlap, out penetration);

                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool TestSphereLineSegment(CollisionSphere a, ref LineSegment line)
        {
            return (RawSphereLineSegmentTest(ref a.my_displaced_position, a.my_radius, ref line.start, ref line.end));

        }

        /// <summary>
        /// Treats the segment as a ray from segment_begin and finds where it first enters the
        /// sphere. b is the projection of (begin - centre) on the unit direction, and c is that
        /// offset's squared length minus r². Example: centre at the origin, r 1, segment (-3,0,0)
        /// to (3,0,0): b = -3, c = 8, discriminant 1, t = 3 - 1 = 2, which is within the length 6,
        /// so it hits.
        /// </summary>
        public static bool RawSphereLineSegmentTest(
            ref Vector3 sphere_center,
            float sphere_radius,
            ref Vector3 segment_begin,
            ref Vector3 segment_end)
        {
            Vector3 ray_dir;
            Vector3 diff;
            float ray_length = (segment_end - segment_begin).Length();
            
            Vector3.Subtract(ref segment_end, ref segment_begin, out ray_dir);
            Vector3.Normalize(ref ray_dir, out ray_dir);

            Vector3.Subtract(ref segment_begin, ref sphere_center, out diff);
            float b;

            Vector3.Dot(ref diff, ref ray_dir, out b);
            float c;
            Vector3.Dot(ref diff, ref diff, out c);
            c -= sphere_radius * sphere_radius;
            // A start outside the sphere with the ray pointing away from it cannot hit.
            if (c > 0 && b > 0)
                return false;
            float discriminant = b * b - c;
            if (discriminant < 0)
                return false;
            float t = -b - (float)Math.Sqrt(discriminant);
            // A negative t means the start is already inside the sphere, which counts as a hit at
            // distance 0.
            if (t < 0)
                t = 0;
            if (t > ray_length)
                return false;

            return true;
            
        }

        /// <summary>
        /// Same ray test in 2D, used for circles flattened into the XZ plane.
        /// </summary>
        public static bool RawSphereLineSegmentTest(
            ref Vector2 sphere_center,
            float sphere_radius,
            ref Vector2 segment_begin,
            ref Vector2 segment_end)
        {
            Vector2 ray_dir;
            Vector2 diff;
            float ray_length = (segment_end - segment_begin).Length();

            Vector2.Subtract(ref segment_end, ref segment_begin, out ray_dir);
            Vector2.Normalize(ref ray_dir, out ray_dir);

            Vector2.Subtract(ref segment_begin, ref sphere_center, out diff);
            float b;

            Vector2.Dot(ref diff, ref ray_dir, out b);
            float c;
            Vector2.Dot(ref diff, ref diff, out c);
            c -= sphere_radius * sphere_radius;
            if (c > 0 && b > 0)
                return false;
            float discriminant = b * b - c;
            if (discriminant < 0)
                return false;
            float t = -b - (float)Math.Sqrt(discriminant);
            if (t < 0)
                t = 0;
            if (t > ray_length)
                return false;

            return true;
            
        }

        /// <summary>
        /// Counts a hit when the circle crosses any edge or its centre lies inside the polygon. The
        /// push then follows the normal of the edge nearest the centre.
        /// </summary>
        public static bool TestSphereConvexPolygon(CollisionSphere a, ConvexPolygon b, ref Vector3 penetration)
        {
            if (!b.IsTransformed)
            {
                b.TransformGeometry();
            }

            Vector2[] vertices = b.WorldPoints;

            bool test_hit = false;

            Vector2 p = new Vector2(a.my_displaced_position.X, a.my_displaced_position.Z);

            int num_points = vertices.Length;
            // j trails i, so the first pass tests the closing edge from the last vertex to the
            // first.
            for (int i = 0, j = num_points - 1; i < num_points; j = i++)
            {
                if (RawSphereLineSegmentTest(ref p, a.my_radius, ref vertices[j], ref vertices[i]))
                {
                    test_hit = true;
                    break;
                }
            }

            bool test_inside = PointInPolygon(ref p, b);
            test_hit = test_hit ? true : test_inside;
            if (test_hit)
            {
                Vector2 closest = Vector2.Zero;
                float closest_dist = float.MaxValue;
                int closest_index = 0;
                int closest_other_index = 1;
                int index;
                int other_index;

                num_points = vertices.Length;
                // Finds the edge whose closest point is nearest the centre; squared distances are
                // enough for the comparison.
                for (index = 0, other_index = num_points - 1;
                    index < num_points;
                    other_index = index++)
                {
                    Vector2 computed;
                    ClosestPointOnLineSegment(ref p, ref vertices[other_index], ref vertices[index], out computed);
                    float test_distance = (p - computed).LengthSquared();
                    if (test_distance < closest_dist)
                    {
                        closest_dist = test_distance;
                        closest = computed;
                        closest_index = index;
                        closest_other_index = other_index;
                    }
                }

                Vector2 edge = vertices[closest_other_index] - vertices[closest_index];
                
                // tangent
                float temp = edge.Y;
                // Rotating (x, y) to (-y, x) gives the edge's perpendicular. Which side it faces
                // depends on the vertex winding.
                edge.Y = edge.X;
                edge.X = -temp;

                edge.Normalize();

                float actual_distance = (float)Math.Sqrt(closest_dist);
                // Depth is how far the circle must move to clear that edge: radius plus distance
                // when the centre is inside, radius minus distance when outside. Example: radius 1
                // and a centre 0.4 outside gives 0.6; 0.4 inside gives 1.4.
                float penetration_depth = test_inside ? actual_distance : -actual_distance;

                penetration_depth += a.my_radius;

                edge *= penetration_depth;
                penetration = new Vector3(edge.X, 0, edge.Y);
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// Both polygons are brought to world space before the SAT call, and its 2D result is
        /// mapped onto X and Z.
        /// </summary>
        public static bool TestConvexPolygonConvexPolygon(ConvexPolygon a, ConvexPolygon b, ref Vector3 penetration)
        {
            if (!a.IsTransformed)
                a.TransformGeometry();
            if (!b.IsTransformed)
                b.TransformGeometry();

            Vector2 outPen;
            bool result = SAT.PolygonCollision(a, b, out outPen);
            if (result)
                penetration = new Vector3(outPen.X, 0, outPen.Y);
            return result;
        }

        public static bool TestConvexPolygonLineSegment(ConvexPolygon a, ref LineSegment segment)
        {
            bool point_a_in = PointInPolygon(ref segment.start, a);
            bool point_b_in = PointInPolygon(ref segment.end, a);

            // This reduces to at least one endpoint being inside. A segment with both ends outside
            // can still pass through, so the else branch tests every edge for a crossing.
            if ((point_a_in && point_b_in != false) || (point_a_in ^ point_b_in))
            {
                return true;
            }
            else
            {
                Vector2[] vertices = a.WorldPoints;
                int num_points = vertices.Length;
                int index;
                int other_index;

                for (index = 0, other_index = num_points - 1;
                    index < num_points;
                    other_index = index++)
                {
                    if (LineSegmentIntersectsLineSegment(ref segment, ref vertices[other_index], ref vertices[index]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool PointInPolygon(ref Vector3 p, ConvexPolygon ngon)
        {
            Vector2 v2 = new Vector2(p.X, p.Z);
            return PointInPolygon(ref v2, ngon);
        }

        /// <summary>
        /// For each edge A to B, k is the cross product of AB with AP. Any k below -0.0001 puts the
        /// point outside, so points on an edge or just past it count as inside. The test relies on
        /// a convex polygon with consistent winding.
        /// </summary>
        public static bool PointInPolygon(ref Vector2 p, ConvexPolygon ngon)
        {
            Vector2[] vertices = ngon.WorldPoints;
            // Both start at the last vertex, so the first iteration checks the closing edge from
            // the last vertex to the first.
            Vector2 a = vertices[vertices.Length - 1];
            Vector2 b = vertices[vertices.Length - 1];

            for (int i = 0; i < vertices.Length; ++i)
            {
                a = b;
                b = vertices[i];

                float k =
                    ((p.Y - a.Y) * (b.X - a.X) - (p.X - a.X) * (b.Y - a.Y)) /* k > 0 if B is counterclockwise from AP */;

                if (k + 0.0001f < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Projects p onto the segment direction and clamps the distance to [0, length]. Example:
        /// segment (0,0,0) to (4,0,0) and p (5,2,0): the projection 5 clamps to 4, giving (4,0,0).
        /// </summary>
        public static void ClosestPointOnLineSegment(
            ref Vector3 p, ref Vector3 segment_start, ref Vector3 segment_end,
            out Vector3 closest_point)
        {

            // A zero-length segment has no direction to normalize, so its start is the answer.
            if (segment_start == segment_end)
            {
                closest_point = segment_start;
                return;
            }

            Vector3 dir, diff;
            Vector3.Subtract(ref segment_end, ref segment_start, out dir);

            float seg_length = (segment_end - segment_start).Length();
            Vector3.Normalize(ref dir, out dir);
            Vector3.Subtract(ref p, ref segment_start, out diff);

            float dist_metric;
            Vector3.Dot(ref diff, ref dir, out dist_metric);

            Vector3.Multiply(ref dir, (float)Math.Min(Math.Max(dist_metric, 0.0f), seg_length), out closest_point);
            Vector3.Add(ref segment_start, ref closest_point, out closest_point);
        }

        public static void ClosestPointOnLineSegment(
            ref Vector2 p, ref Vector2 segment_start, ref Vector2 segment_end,
            out Vector2 closest_point)
        {

            if (segment_start == segment_end)
            {
                closest_point = segment_start;
                return;
            }


            Vector2 dir, diff;
            Vector2.Subtract(ref segment_end, ref segment_start, out dir);

            float seg_length = (segment_end - segment_start).Length();
            Vector2.Normalize(ref dir, out dir);
            Vector2.Subtract(ref p, ref segment_start, out diff);

            float dist_metric;
            Vector2.Dot(ref diff, ref dir, out dist_metric);

            Vector2.Multiply(ref dir, (float)Math.Min(Math.Max(dist_metric, 0.0f), seg_length), out closest_point);
            Vector2.Add(ref segment_start, ref closest_point, out closest_point);
        }


        /// <summary>
        /// Unlike the segment version, the projection is not clamped, so the result can fall behind
        /// segment_start on the infinite line.
        /// </summary>
        public static void ClosestPointOnRay(
            ref Vector2 p,
            ref Vector2 segment_start, ref Vector2 direction,
            out Vector2 closest_point)
        {
            float rdir_length = direction.Length();
            Vector2 dir;
            Vector2.Normalize(ref direction, out dir);

            Vector2 diff;
            Vector2.Subtract(ref p, ref segment_start, out diff);

            float dist_metric;
            Vector2.Dot(ref diff, ref dir, out dist_metric);

            Vector2.Multiply(ref dir, dist_metric, out closest_point);
            Vector2.Add(ref segment_start, ref closest_point, out closest_point);
        }

        /// <summary>
        /// Gives the projection in multiples of direction's length. Example: start (0,0), direction
        /// (2,0), p (3,1): projection 3, time 1.5.
        /// </summary>
        public static void ClosestPointAsTimeOnRay(
            ref Vector2 p,
            ref Vector2 segment_start, ref Vector2 direction,
            out float time)
        {
            Vector2 dir, diff;
            float rdir_length = direction.Length();
            Vector2.Normalize(ref direction, out dir);

            Vector2.Subtract(ref p, ref segment_start, out diff);

            float dist_metric;
            Vector2.Dot(ref diff, ref dir, out dist_metric);

            time = dist_metric / rdir_length;


        }
        
        /// <summary>
        /// Twice the signed area of triangle abc, positive when a, b, c run counterclockwise with Y
        /// up. Example: (0,0), (1,0), (0,1) gives 1.
        /// </summary>
        public static float SignedTriArea(ref Vector2 a, ref Vector2 b, ref Vector2 c)
        {
            return (a.X - c.X) * (b.Y - c.Y) - (a.Y - c.Y) * (b.X - c.X);
        }

        /// <summary>
        /// Tests the XZ projection of ls against a 2D segment. The strict sign checks mean touching
        /// or collinear segments report no intersection.
        /// </summary>
        public static bool LineSegmentIntersectsLineSegment(ref LineSegment ls, ref Vector2 segment_2_start, ref Vector2 segment_2_end)
        {
            Vector2 one_begin = new Vector2(ls.start.X, ls.start.Z);
            Vector2 one_end = new Vector2(ls.end.X, ls.end.Z);

            float area_1 = SignedTriArea(ref one_begin, ref one_end, ref segment_2_end);
            float area_2 = SignedTriArea(ref one_begin, ref one_end, ref segment_2_start);
            if (/* One point is on one side of the other segment */ area_1 * area_2 < 0)
            {
                float area_3 = SignedTriArea(ref segment_2_start, ref segment_2_end, ref one_begin);
                // Since the areas are linear, area_3 + area_2 - area_1 equals
                // SignedTriArea(segment_2_start, segment_2_end, one_end). A negative product then
                // means the first segment's endpoints lie on opposite sides of the second segment.
                float area_4 = area_3 + area_2 - area_1;
                if (area_3 * area_4 < 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
