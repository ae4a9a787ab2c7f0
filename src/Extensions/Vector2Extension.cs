/*
 * Intersects the two line segments a1–a2 and b1–b2 and returns the crossing point, or null when
 * they are parallel or do not overlap.
 */
using UnityEngine;

namespace LostInBardo.Extensions
{
    public static class Vector2Extension
    {
        public static Vector2? IntersectsLine(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            var aa = a2 - a1;
            var bb = b2 - b1;
            // Cross product of the directions; exactly zero means parallel, collinear or
            // zero-length segments, which are all rejected.
            var f = aa.x * bb.y - aa.y * bb.x;

            if (f == 0)
            {
                return null;
            }

            var fromAToB = b1 - a1;

            // pos1 and pos2 are the fractions along segments a and b; both must lie in [0,1].
            // Example: a (0,0)–(2,0), b (1,-1)–(1,1): f=4, pos1=0.5, pos2=0.5, result (1,0).
            var pos1 = (fromAToB.x * bb.y - fromAToB.y * bb.x) / f;

            if (pos1 < 0 || pos1 > 1)
            {
                return null;
            }

            var pos2 = (fromAToB.x * aa.y - fromAToB.y * aa.x) / f;

            if (pos2 < 0 || pos2 > 1)
            {
                return null;
            }

            return a1 + pos1 * aa;
        }
    }
}
