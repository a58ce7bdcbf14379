/*
 * Extension helpers for clamping, for Vector2 views of 3D and 4D vectors, for conversion from
 * vertex arrays to Vertex2 objects, and for building an index list from triangles into a
 * Renderable.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Pelleren.Viewer
{
    public static class Utils
    {
        /// <summary>
        /// Returns min below the range and max above it, so 5.Clamp(0, 3) gives 3.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : System.IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;
            return val;
        }

		public static Math.Vertex2[] ToVertex2Array(this VertexPositionTexture[] self)
		{
			var res = new Math.Vertex2[self.Length];
			for(var i = 0; i < self.Length; ++i)
			{
				var vp = self[i];
				// Each Vertex2 takes its array position as Index, and Z is dropped.
				res[i] = new Math.Vertex2((short)i, vp.Position.XY(), vp.TextureCoordinate);
			}
			return res;
		}

		public static Vector2 XY(this Vector3 self)
		{
			return new Vector2(self.X, self.Y);
		}

		public static Vector2 XY(this Vector4 self)
		{
			return new Vector2(self.X, self.Y);
		}

		public static IRenderable ToRenderable(IEnumerable<Math.Triangle2> triangles, IEnumerable<VertexPositionTexture> vertices)
		{
			var lt = triangles.ToList();
			var triangleCount = lt.Count;
			var indices = new Int16[triangleCount * 3];

			var w = 0;
			for (var i = 0; i < triangleCount; ++i)
			{
				var tri = lt[i];
				// Indices come straight from each vertex's Index in A, B, C order, so the vertices
				// sequence must place every vertex at its Index. The Renderable's Transform is
				// left at its default.
				indices[w++] = tri.A.Index;
				indices[w++] = tri.B.Index;
				indices[w++] = tri.C.Index;
			}

			var r = new Renderable();
			r.VertexData = vertices.ToArray();
			r.Indices = indices;
			return r;
		}

        public static bool ApproxEqual(Vector2 a, Vector2 b, double tolerance)
        {
            return System.Math.Abs(a.X - b.X) <= tolerance && System.Math.Abs(a.Y - b.Y) <= tolerance;
        }
    }
}
