using System;
using Microsoft.Xna.Framework;

namespace SpaceGame
{
    /// <summary>
    /// Separating axis test for convex polygons given in world coordinates.
    /// </summary>
    public static class SAT
    {
        private static Vector2 _res = Vector2.Zero;

        /// <summary>
        /// Returns true when the polygons overlap. penetration is then the shallowest overlap along
        /// an edge normal, pointing from B's centroid toward A's. When false, penetration holds
        /// only what was found before the separating axis.
        /// </summary>
        public static bool PolygonCollision(SolarStruggle.col.ConvexPolygon polygonA,
            SolarStruggle.col.ConvexPolygon polygonB, out Vector2 penetration)
        {
            bool result = true;

            int edgeCountA = polygonA.WorldPoints.Length;
            int edgeCountB = polygonB.WorldPoints.Length;

            // the smallest penetration (shallowest axis)
            float minPenetration = float.PositiveInfinity;
            Vector2 minAxis = new Vector2();

            // loop through both polygon's edges
            for (int edgeIndex = 0; edgeIndex < edgeCountA + edgeCountB; edgeIndex++)
            {
                // retrieve the edges
                Vector2 edge = edgeIndex < edgeCountA ?
                    polygonA.WorldPoints[(edgeIndex + 1) % edgeCountA] - polygonA.WorldPoints[edgeIndex] :
                    polygonB.WorldPoints[(edgeIndex - edgeCountA + 1) % edgeCountB] - polygonB.WorldPoints[edgeIndex - edgeCountA];

                // that will give us a normal
                Vector2 axis = new Vector2(-edge.Y, edge.X);
                // Normalizing keeps projections in world units, so overlaps on different axes can
                // be compared.
                axis.Normalize();

                // project both polygons onto this normal
                float minA, maxA, minB, maxB;
                ProjectPolygon(axis, polygonA.WorldPoints, out minA, out maxA);
                ProjectPolygon(axis, polygonB.WorldPoints, out minB, out maxB);

                // we can now find the overlap (how much does B intrude into A?)
                float curPenetration = IntervalDistance(minA, maxA, minB, maxB);

                // a positive distance means they are separated along this axis
                if (curPenetration > 0)
                {
                    // One separating axis proves there is no collision, so the loop stops there.
                    result = false;
                }
                if (!result) break;

                // if the distance is positive (no overlap), then the polygons are separated along this normal
                // then there is not really a collision: the other case we test for a new minimum penetration...
                curPenetration = Math.Abs(curPenetration);

                // IntervalDistance is negative for overlap. Example: A [0,5] and B [3,8] give 3-5
                // = -2, a depth of 2.
                if (curPenetration < minPenetration)
                {
                    minPenetration = curPenetration;
                    minAxis = axis;

                    // flip normal if necessary to make it point in the right direction
                    Vector2 direction = GetCentroid(polygonA.WorldPoints) - GetCentroid(polygonB.WorldPoints);
                    // Centroids are recomputed for each new minimum. The flip makes the axis point
                    // from B toward A.
                    if (Vector2.Dot(direction, minAxis) < 0)
                    {
                        minAxis = -minAxis;
                    }
                }
            }

            penetration = minAxis * minPenetration;
            return result;
        }

        private static void ProjectPolygon(Vector2 axis, Vector2[] vertices, out float min, out float max)
        {
            // project all polygons vertices along the axis...
            float val = Vector2.Dot(axis, vertices[0]);
            min = val;
            max = val;

            for (int index = 0; index < vertices.Length; index++)
            {
                val = Vector2.Dot(vertices[index], axis);

                // else-if suffices: min and max both start at the first projection, so no value
                // can be both below min and above max.
                if (val < min)
                {
                    min = val;
                }
                else if (val > max)
                {
                    max = val;
                }
            }
        }

        private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            // A negative result is the overlap depth; a positive one is the gap. Each interval
            // must have min no greater than max.
            if (minA < minB)
            {
                return minB - maxA;
            }

            return minA - maxB;
        }

        /// <summary>
        /// Both branches make the sum equal 6·|area|·centroid. Counterclockwise input (positive
        /// signed area) is walked backwards, and the minus sign fixes each term's orientation. A
        /// zero-area polygon divides by zero.
        /// </summary>
        private static Vector2 GetCentroid(float area, Vector2[] vertices)
        {
            // Centroid if a polygon is based on the area.

            int pointCount = vertices.Length;
            float cx = 0, cy = 0;

            // make sure the vertices are defined in a clockwise order
            if (GetSignedArea(vertices) > 0)
            {
                for (int i = pointCount - 1; i >= 0; i--)
                {
                    int next = (i - 1) % pointCount;
                    // C# % keeps the dividend's sign, so -1 % n is -1 and must be wrapped to n-1.
                    if (next < 0) next += pointCount;

                    float temp = -(vertices[i].X * vertices[next].Y - vertices[next].X * vertices[i].Y);
                    cx += (vertices[i].X + vertices[next].X) * temp;
                    cy += (vertices[i].Y + vertices[next].Y) * temp;
                }
            }
            else
            {
                for (int i = 0; i < pointCount; i++)
                {
                    int next = (i + 1) % pointCount;

                    float temp = -(vertices[i].X * vertices[next].Y - vertices[next].X * vertices[i].Y);
                    cx += (vertices[i].X + vertices[next].X) * temp;
                    cy += (vertices[i].Y + vertices[next].Y) * temp;
                }
            }

            area *= 6.0f;
            float factor = 1.0f / area;
            cx *= factor;
            cy *= factor;
            _res.X = cx;
            _res.Y = cy;
            // Vector2 is a struct, so callers get a copy. The static field only holds the last
            // result.
            return _res;
        }

        private static float GetArea(Vector2[] vertices)
        {
            // The area is based on the Shoelace formula. http://en.wikipedia.org/wiki/Shoelace_formula

            int pointCount = vertices.Length;
            float area = 0.0f;

            for (int i = 0; i < pointCount; i++)
            {
                int j = (i + 1) % pointCount;
                area += vertices[i].X * vertices[j].Y;
                area -= vertices[i].Y * vertices[j].X;
            }

            area /= 2.0f;
            // The result is unsigned, so GetCentroid gets a positive divisor whichever way the
            // points wind.
            return (area < 0 ? -area : area);
        }

        private static float GetSignedArea(Vector2[] vertices)
        {
            // The area is based on the Shoelace formula. http://en.wikipedia.org/wiki/Shoelace_formula

            int pointCount = vertices.Length;
            float area = 0.0f;

            for (int i = 0; i < pointCount; i++)
            {
                int j = (i + 1) % pointCount;
                area += vertices[i].X * vertices[j].Y;
                area -= vertices[i].Y * vertices[j].X;
            }

            area /= 2.0f;
            // The value is positive when the points run counterclockwise with y pointing up.
            return area;
        }

        private static Vector2 GetCentroid(Vector2[] vertices)
        {
            float area = GetArea(vertices);
            // Centroid if a polygon is based on the area.

            return GetCentroid(area, vertices);
        }
    }
}
