/*
 * Splits one triangle against a split plane and rebuilds it as smaller triangles. ComputeSplitInfo
 * and ComputeFocusSplitInfo walk the edges AB, BC and CA, record the vertices they create in a
 * SplitInfo, and advance the shared vertex counter passed by reference. EmitTriangles then reads
 * that SplitInfo to produce the replacement triangles. Each crossing makes two vertices just
 * either side of the crossing point, so the pieces on the two sides never share an edge and a thin
 * slit opens along the plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pelleren.Viewer;
using Microsoft.Xna.Framework.Graphics;

namespace Pelleren.Viewer.Math
{
    public static class IntersectionUtils
    {
        public static SplitInfo ComputeFocusSplitInfo(this Triangle2 self, SplitPlane2 plane, ref short currentVertexIndex)
        {
            var info = new SplitInfo();
            var edges = self.GetEdges();
            var j = 0;
            foreach (var edge in edges)
            {
                var p1 = edge.A.Position;
                var p2 = edge.B.Position;
                var dist1 = plane.Height(p1);
                var dist2 = plane.Height(p2);
                // Math.Sign gives -1, 0 or 1, so a vertex lying exactly on the plane counts as a
                // crossing with a neighbour on either side.
                var crossesPlane = System.Math.Sign(dist1) != System.Math.Sign(dist2);
                if (crossesPlane)
                {
                    // This is the fraction of the way from A to B where the height reaches zero.
                    // Heights 2 and -6 give 2 / 8 = 0.25.
                    var p = dist1 / (dist1 - dist2);
                    var crossing = Vertex2.Interpolate(edge.A, edge.B, p);
                    // Only a crossing at or below the focus point's Y is cut, and the first such
                    // edge in AB, BC, CA order wins. If no edge qualifies, the state stays NoSplit
                    // and Split keeps the triangle whole.
                    if (crossing.Position.Y <= plane.FocusPoint.Y)
                    {
                        var eps = 1e-5f;
                        var up = p - eps;
                        var dwn = p + eps;

                        var newVert = Vertex2.Interpolate(edge.A, edge.B, up, currentVertexIndex++);
                        var newVert2 = Vertex2.Interpolate(edge.A, edge.B, dwn, currentVertexIndex++);
                        info.NewPoints[j] = new Tuple<Vertex2, Vertex2>(newVert, newVert2);
                        // The edge index is cast directly to the case. EmitTriangles reads
                        // NewPoints[0] for XOO, NewPoints[1] for OXO and NewPoints[2] for OOX, so
                        // the enum order must follow edge order.
                        info.StateFocus = (SplitCaseFocus)j;
                        info.State = SplitState.FocusSplit;

                        // Each side vertex is shifted by its plane height in X and by eps in Y.
                        // Both are then lifted to the larger Y, so the two focus vertices share
                        // one row.
                        var np1 = newVert.Position + new Vector2(plane.Height(newVert.Position), eps);
                        var np2 = newVert2.Position + new Vector2(plane.Height(newVert2.Position), eps);
                        var max = System.Math.Max(np1.Y, np2.Y);
                        np1.Y = max;
                        np2.Y = max;

                        // Texture coordinates for the moved points come from their barycentric
                        // position in the original triangle, not from the edge interpolation.
                        var tcNp1 = ComputeTexCoords(self, np1);
                        var tcNp2 = ComputeTexCoords(self, np2);

                        // Indices are taken in the order newVert, newVert2, vin1, vin2, which is
                        // the same order GetNewPoints returns them.
                        Vertex2 vin1 = new Vertex2(currentVertexIndex++, np1, tcNp1);
                        Vertex2 vin2 = new Vertex2(currentVertexIndex++, np2, tcNp2);

                        info.NewPointsFocus = new Tuple<Vertex2, Vertex2>(vin1, vin2);
                        return info;
                    }
                }
                j++;
            }

            return info;
        }

        public static SplitInfo ComputeSplitInfo(this Triangle2 self, SplitPlane2 plane, ref short currentVertexIndex)
        {
            var info = new SplitInfo();

            var edges = self.GetEdges();
            var j = 0;
            foreach (var edge in edges)
            {
                var p1 = edge.A.Position;
                var p2 = edge.B.Position;
                var dist1 = plane.Height(p1);
                var dist2 = plane.Height(p2);
                var crossesPlane = System.Math.Sign(dist1) != System.Math.Sign(dist2);
                if (crossesPlane)
                {
                    // Every crossed edge fills its own slot in NewPoints, so a triangle crossed on
                    // two edges gives one of the three SplitCase patterns.
                    info.State = SplitState.Split;

                    var p = dist1 / (dist1 - dist2);

                    //expand the edge by a slight offset to support T-junctions
                    var eps = 1e-5f;
                    var up = p - eps;
                    var dwn = p + eps;

                    var newVert = Vertex2.Interpolate(edge.A, edge.B, up, currentVertexIndex++);
                    var newVert2 = Vertex2.Interpolate(edge.A, edge.B, dwn, currentVertexIndex++);

                    info.NewPoints[j] = new Tuple<Vertex2, Vertex2>(newVert, newVert2);
                }
                j++;
            }
            return info;
        }

        private static Vector2 ComputeTexCoords(Triangle2 tri, Vector2 p)
        {
            // ComputeBaryCentric returns the weight of C in X and of B in Y, which is why C pairs
            // with X here. At weights (0.5, 0.25), the result is A's coordinate plus half of C − A
            // and a quarter of B − A.
            var baryCentric = tri.ComputeBaryCentric(p);
            Vector2 texCoord = new Vector2();
            texCoord.X = tri.A.TexCoord.X + (tri.C.TexCoord.X - tri.A.TexCoord.X) * baryCentric.X + (tri.B.TexCoord.X - tri.A.TexCoord.X) * baryCentric.Y;
            texCoord.Y = tri.A.TexCoord.Y + (tri.C.TexCoord.Y - tri.A.TexCoord.Y) * baryCentric.X + (tri.B.TexCoord.Y - tri.A.TexCoord.Y) * baryCentric.Y;
            return texCoord;
        }

        public static IEnumerable<Triangle2> EmitTriangles(this Triangle2 self, SplitInfo info)
        {
            if (info.State == SplitState.FocusSplit)
            {
                switch(info.StateFocus)
                {
                    case SplitCaseFocus.XOO:
                    {
                        // The crossed edge is AB. Triangles a and e fill the corners between the
                        // slit and A or B, b and d fan towards C, and c spans the two focus
                        // vertices. The quad between the two edge vertices and the two focus
                        // vertices stays uncovered, so the slit ends there.
                        var a = new Triangle2(self.A, info.NewPoints[0].Item1, info.NewPointsFocus.Item1);
                        var b = new Triangle2(self.A, info.NewPointsFocus.Item1, self.C);
                        var c = new Triangle2(info.NewPointsFocus.Item1, info.NewPointsFocus.Item2, self.C);
                        var d = new Triangle2(info.NewPointsFocus.Item2, self.B, self.C);
                        var e = new Triangle2(info.NewPoints[0].Item2, self.B, info.NewPointsFocus.Item2);

                        return new List<Triangle2>{a,b,c,d,e};
                    }

                    case SplitCaseFocus.OOX:
                    {
                        // Crossing on edge CA, with the same layout as XOO but C, A and B in the
                        // places of A, B and C.
                        var a = new Triangle2(self.C, info.NewPoints[2].Item1, info.NewPointsFocus.Item1);
                        var b = new Triangle2(self.C, info.NewPointsFocus.Item1, self.B);
                        var c = new Triangle2(info.NewPointsFocus.Item1, info.NewPointsFocus.Item2, self.B);
                        var d = new Triangle2(info.NewPointsFocus.Item2, self.A, self.B);
                        var e = new Triangle2(info.NewPoints[2].Item2, self.A, info.NewPointsFocus.Item2);

                        return new List<Triangle2>{a,b,c,d,e};
                    }

                    // Crossing on edge BC. The layout matches XOO, with B and C taking the places
                    // of A and B.
                    case SplitCaseFocus.OXO:
                    {
                        var a = new Triangle2(self.B, info.NewPoints[1].Item1, info.NewPointsFocus.Item1);
                        var b = new Triangle2(self.B, info.NewPointsFocus.Item1, self.A);
                        var c = new Triangle2(info.NewPointsFocus.Item1, info.NewPointsFocus.Item2, self.A);
                        var d = new Triangle2(info.NewPointsFocus.Item2, self.C, self.A);
                        var e = new Triangle2(info.NewPoints[1].Item2, self.C, info.NewPointsFocus.Item2);

                        return new List<Triangle2>{a,b,c,d,e};
                    }

                    default:
                        return new List<Triangle2>();
                }
            }

            var splitCase = info.GetSplitCase();
            switch (splitCase)
            {
                case SplitCase.XOX:
                    {
                        // Vertex A is alone on its side, so tri0 joins A to the near-A vertex on
                        // each crossed edge. Triangles tri1 and tri2 split the quad containing B
                        // and C. The two vertices on each edge stay 2 eps apart, which leaves the
                        // slit uncovered.
                        var tri0 = new Triangle2(self.A, info.NewPoints[0].Item1, info.NewPoints[2].Item2);
                        var tri1 = new Triangle2(info.NewPoints[0].Item2, self.C, info.NewPoints[2].Item1);
                        var tri2 = new Triangle2(info.NewPoints[0].Item2, self.B, self.C);

                        return new List<Triangle2>() {tri0, tri1, tri2};
                    }
                case SplitCase.XXO:
                    {
                        // Vertex B is alone on its side, so tri0 is the corner at B, and tri1 and
                        // tri2 cover the quad containing A and C.
                        var tri0 = new Triangle2(info.NewPoints[0].Item2, self.B, info.NewPoints[1].Item1);
                        var tri1 = new Triangle2(info.NewPoints[1].Item2, self.A, info.NewPoints[0].Item1);
                        var tri2 = new Triangle2(info.NewPoints[1].Item2, self.C, self.A);

                        return new List<Triangle2>() {tri0, tri1, tri2};
                    }
                case SplitCase.OXX:
                    {
                        // Vertex C is alone on its side, so tri0 is the corner at C, and tri1 and
                        // tri2 cover the quad containing A and B.
                        var tri0 = new Triangle2(info.NewPoints[1].Item2, self.C, info.NewPoints[2].Item1);
                        var tri1 = new Triangle2(info.NewPoints[2].Item2, self.B, info.NewPoints[1].Item1);
                        var tri2 = new Triangle2(info.NewPoints[2].Item2, self.A, self.B);

                        return new List<Triangle2>() {tri0, tri1, tri2};
                    }
                // One crossed edge or three gives Invalid, and such a triangle is replaced by no
                // triangles.
                default:
                    return new List<Triangle2>();
            }
        }
    }
}
