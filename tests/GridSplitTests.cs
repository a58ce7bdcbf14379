using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Pelleren.Viewer.Math;
using Xunit;

namespace Pelleren.Viewer.Tests
{
    public class GridSplitTests
    {
        static readonly SplitPlane2 Plane = new SplitPlane2(Vector2.Zero, new Vector2(1, 0));

        static float Area(Vector2 a, Vector2 b, Vector2 c)
        {
            return System.Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
        }

        // The focus lies in the lower, then in the upper triangle of its cell.
        [Theory]
        [InlineData(0.13f, 0.07f)]
        [InlineData(0.3f, 0.1f)]
        public void SplitCutsTheGridAlongTheRayBelowTheFocus(float x, float y)
        {
            var grid = new Grid(2.0f, 10);
            var focus = new Vector2(x, y);
            grid.Split(new SplitPlane2(focus, new Vector2(1, 0)));

            var split = grid.SplitGrid;
            Assert.All(split.Indices, i => Assert.InRange(i, 0, split.VertexData.Length - 1));
            // Every vertex that the cut adds is used, and each lies where the picture has its
            // texture coordinate.
            Assert.Equal(split.VertexData.Length - grid.VertexData.Length, split.Indices.Where(i => i >= grid.VertexData.Length).Distinct().Count());
            Assert.All(split.VertexData, v => Assert.True(Utils.ApproxEqual(new Vector2(v.Position.X + 1, 1 - v.Position.Y) / 2, v.TextureCoordinate, 1e-4), "texture coordinate at " + v.Position));
            var area = 0f;
            for (var t = 0; t < split.Indices.Length; t += 3)
            {
                var p = split.Indices.Skip(t).Take(3).Select(i => split.VertexData[i].Position.XY()).ToArray();
                area += Area(p[0], p[1], p[2]);
                // The pieces of the triangle that holds the focus reach above it; all others stay
                // on one side of the ray.
                var crossesRay = p.Min(v => v.X) < focus.X && p.Max(v => v.X) > focus.X && p.Max(v => v.Y) < focus.Y;
                Assert.False(crossesRay, "triangle " + t / 3 + " lies on both sides of the ray below the focus");
            }
            Assert.Equal(4f, area, 0.001f);
            // The first cell lies far from the cut and keeps its triangle as it was.
            Assert.Equal(grid.Indices.Take(3), split.Indices.Take(3));
        }

        [Fact]
        public void SplitCutsTheTriangleHoldingTheFocusOnlyBelowIt()
        {
            // In the upper triangle of its cell, so the ray leaves that triangle through the diagonal.
            var focus = new Vector2(0.3f, 0.1f);
            var grid = new Grid(2.0f, 10);
            grid.Split(new SplitPlane2(focus, new Vector2(1, 0)));

            var added = grid.SplitGrid.VertexData.Skip(grid.VertexData.Length).ToList();
            Assert.NotEmpty(added);
            Assert.All(added, v => Assert.True(v.Position.Y < focus.Y, "a vertex at " + v.Position + " lies above the focus"));
        }

        // Which vertex lies alone on its side decides the case: A for XOX, B for XXO, C for OXX.
        [Theory]
        [InlineData(-1, 1, 1, SplitCase.XOX)]
        [InlineData(1, -1, 1, SplitCase.XXO)]
        [InlineData(1, 1, -1, SplitCase.OXX)]
        public void EachSplitCaseGivesThreeTrianglesOnOneSideEach(float ax, float bx, float cx, SplitCase expected)
        {
            var tri = new Triangle2(new Vertex2(0, new Vector2(ax, 0), Vector2.Zero),
                new Vertex2(1, new Vector2(bx, 0.5f), Vector2.Zero), new Vertex2(2, new Vector2(cx, 1), Vector2.Zero));
            short next = 3;
            var info = tri.ComputeSplitInfo(Plane, ref next);

            Assert.Equal(expected, info.GetSplitCase());
            Assert.Equal(7, next);
            var pieces = tri.EmitTriangles(info).ToList();
            Assert.Equal(3, pieces.Count);
            foreach (var piece in pieces)
            {
                var signs = new[] { piece.A, piece.B, piece.C }.Select(v => System.Math.Sign(Plane.Height(v.Position))).Distinct();
                Assert.Single(signs);
            }
        }

        // The ray below the focus leaves the triangle through its lower edge: AB, BC or CA.
        [Theory]
        [InlineData(0, SplitCaseFocus.XOO)]
        [InlineData(1, SplitCaseFocus.OXO)]
        [InlineData(2, SplitCaseFocus.OOX)]
        public void EachFocusSplitCaseCoversTheTriangleWithFivePieces(int lowerEdge, SplitCaseFocus expected)
        {
            var corners = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(0.5f, 1) };
            Vertex2 Corner(short i) => new Vertex2(i, corners[(i - lowerEdge + 3) % 3], Vector2.Zero);
            var tri = new Triangle2(Corner(0), Corner(1), Corner(2));
            short next = 3;
            var info = tri.ComputeFocusSplitInfo(Plane, ref next);

            Assert.Equal(expected, info.StateFocus);
            var pieces = tri.EmitTriangles(info).ToList();
            Assert.Equal(5, pieces.Count);
            Assert.Equal(2f, pieces.Sum(p => Area(p.A.Position, p.B.Position, p.C.Position)), 0.001f);
        }

        [Fact]
        public void IntersectsCountsAVertexOnTheLineAsACrossing()
        {
            Vertex2 At(float x, float y) => new Vertex2(0, new Vector2(x, y), Vector2.Zero);
            var touching = new Triangle2(At(0, 0), At(1, 0), At(1, 1));
            var missed = new Triangle2(At(0.5f, 0), At(1, 0), At(1, 1));
            short next = 0;

            Assert.True(Plane.Intersects(touching));
            Assert.Equal(SplitState.Split, touching.ComputeSplitInfo(Plane, ref next).State);
            Assert.False(Plane.Intersects(missed));
            Assert.False(new SplitPlane2(Vector2.Zero, new Vector2(0, 1)).IsTriangleAbovePlane(touching));
        }
    }
}
