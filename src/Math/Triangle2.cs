/*
 * Triangle over three shared Vertex2 objects, with the edge and barycentric helpers the split code
 * uses. Index is the source triangle number, or -1 for triangles built during a split.
 */
using Microsoft.Xna.Framework;

namespace Pelleren.Viewer.Math
{
    public class Triangle2
    {
        public short Index;
        public Vertex2 A, B, C;

        public Triangle2(Vertex2 a, Vertex2 b, Vertex2 c, short index = -1)
        {
            Index = index;
            A = a;
            B = b;
            C = c;
        }

        /// <summary>
        /// The edge order AB, BC, CA gives the slot numbers 0, 1 and 2 used by SplitInfo and the
        /// split cases.
        /// </summary>
        public Edge2[] GetEdges()
        {
            var edges = new Edge2[3];
            edges[0] = new Edge2(A, B);
            edges[1] = new Edge2(B, C);
            edges[2] = new Edge2(C, A);
            return edges;
        }

        public bool ContainsPoint(Vector2 p)
        {
            var bary = ComputeBaryCentric(p);
            // Points on AB or CA count as inside, but the strict sum test leaves out points on BC.
            return bary.X >= 0 && bary.Y >= 0 && ((bary.X + bary.Y) < 1);
        }

        public Vector2 ComputeBaryCentric(Vector2 p)
        {
            //from https://en.wikipedia.org/wiki/Barycentric_coordinate_system
            var v0 = C.Position - A.Position;
            var v1 = B.Position - A.Position;
            var v2 = p - A.Position;
            var d00 = Vector2.Dot(v0, v0);
            var d01 = Vector2.Dot(v0, v1);
            var d02 = Vector2.Dot(v0, v2);
            var d11 = Vector2.Dot(v1, v1);
            var d12 = Vector2.Dot(v1, v2);

            // With A (0,0), B (1,0), C (0,1) and p (0.25, 0.5), this yields (0.5, 0.25), where X
            // weights C and Y weights B.
            var invDenom = 1.0f / (d00 * d11 - d01 * d01);
            var x = (d11 * d02 - d01 * d12) * invDenom;
            var y = (d00 * d12 - d01 * d02) * invDenom;
            return new Vector2(x, y);
        }
    } 
}
