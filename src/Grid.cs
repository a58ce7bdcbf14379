/*
 * Builds a flat square mesh of tesselation by tesselation vertices around an offset, then cuts it
 * along a split plane into a second mesh that the renderer uploads. The constructor fills
 * VertexData, Indices and their Vertex2 copy in Vertices. Split rebuilds the original triangles
 * into a new triangle and vertex list and stores it in SplitGrid. GetConcreteRenderable uploads
 * SplitGrid and caches the buffers, so Split must run first, and a later split is uploaded only
 * after DisposeBuffers marks the cache invalid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pelleren.Viewer;


namespace Pelleren.Viewer
{
	public class Grid : IRenderable
	{
		public Math.Vertex2[] Vertices { get; private set; }
		public Math.Triangle2[] Triangles { get; private set; }

		public Math.SplitPlane2 LastSplitPlane { get; private set; }

		private static Vector2 topLeft = new Vector2(0.0f, 0.0f);
		private static Vector2 topCenter = new Vector2(0.5f, 0.0f);
		private static Vector2 topRight = new Vector2(1.0f, 0.0f);

		private static Vector2 bottomLeft = new Vector2(0.0f, 1.0f);
		private static Vector2 bottomRight = new Vector2(1.0f, 1.0f);

		// ###################################################################################
		// ###################################################################################

		public Grid(float size, short tesselation)
			: this(size, tesselation, new Vector2(0, 0))
		{
		}

		public Grid(float size, short tesselation, Vector2 offset)
		{
			if (tesselation <= 1)
			{
				Console.WriteLine("tesselation requires to be higher than 1");
			}
            
			// The focus point and normal stay NaN until Split stores a real plane.
			LastSplitPlane = new Math.SplitPlane2(new Vector2(float.NaN, float.NaN), new Vector2(float.NaN, float.NaN));

			var halfSize = size/2.0f;
			// These are the spacing between neighbouring vertices and between texture coordinates.
			// With size 2 and tesselation 3, subdiv is 1 and texDiv is 0.5, which puts rows and
			// columns at -1, 0 and 1 around the offset.
			var subdiv = size/(tesselation - 1);
			var texDiv = 1.0f/(tesselation - 1);

			var vertOffset = new Vector3(offset, 0.0f);
			var vertData = new VertexPositionTexture[tesselation*tesselation];
			var start = new Vector3(-halfSize, -halfSize, 0.0f) + vertOffset;
			Bounds = new Math.Bounds2();

			// build the vertex buffer
			for (int j = 0; j < tesselation; j++)
			{
				var vStep = j*subdiv;
				for (int i = 0; i < tesselation; i++)
				{
					var uStep = i*subdiv;
					var p = start + new Vector3(uStep, vStep, 0);
					Bounds.ExtendBy(p.XY());
					// U runs from 0 to 1 along i, while V runs from 1 down to 0 along j, so the
					// first row gets V = 1.
					var t = new Vector2(Grid.topLeft.X + texDiv*i, Grid.bottomRight.X - texDiv*j);
					// Vertices are stored row by row, so vertex (i, j) sits at j*tesselation + i,
					// and the index loop below depends on that layout.
					var k = j*tesselation + i;
					vertData[k] = new VertexPositionTexture(p, t);
				}
			}


			//setup the index buffer
			var triangleCount = (tesselation - 1)*(tesselation - 1)*2;
			var indexData = new short[triangleCount*3];

			var w = 0;
			for (short j = 0; j < tesselation - 1; j++)
			{
				for (short i = 0; i < tesselation - 1; i++)
				{
					// Each cell yields two triangles. For tesselation 3, the first cell gives 0,
					// 3, 1 and 1, 3, 4, for 8 triangles and 24 indices in all.
					indexData[w + 0] = (short) (j*tesselation + i); // upper-left
					indexData[w + 1] = (short) ((j + 1)*tesselation + i); // lower-left
					indexData[w + 2] = (short) (j*tesselation + i + 1); // upper-right

					indexData[w + 3] = (short) (j*tesselation + i + 1); // upper-right
					indexData[w + 4] = (short) ((j + 1)*tesselation + i); // lower-left
					indexData[w + 5] = (short) ((j + 1)*tesselation + i + 1); // lower-right

					w += 6;
				}
			}

			Indices = indexData;
			VertexData = vertData;
			// Each Vertex2.Index equals its array position, and the triangles built by Split
			// depend on that.
			Vertices = VertexData.ToVertex2Array();
		}

		public VertexPositionTexture[] VertexData { get; set; }
		public short[] Indices { get; set; }
	    public IRenderable SplitGrid { get; set; }
	    public Math.Bounds2 Bounds { get; private set; }
	    public Matrix Transform { get; set; }

	    // ###################################################################################
		// ###################################################################################
		public void Split(Math.SplitPlane2 plane)
		{
			LastSplitPlane = plane;
			// This second plane has the normal rotated a quarter turn around the same focus point.
			// Triangles above it are left unsplit unless they hold the focus point.
			var flippedPlane = new Math.SplitPlane2(plane.FocusPoint, new Vector2(-plane.Normal.Y, plane.Normal.X));
			// Triangles are built once from the original grid, so every Split starts from the
			// unsplit mesh and not from the previous result.
			if (Triangles == null)
			{
				Triangles = GetTriangles(Vertices, Indices);
			}

			var newVertices = new List<VertexPositionTexture>(VertexData);

			var newTriangles = new List<Math.Triangle2>();
            // New vertices get indices that continue after the original ones. GetNewPoints emits
            // them in the order those indices were assigned, so each lands at its own index in
            // newVertices.
            var startIndex = (short)VertexData.Length;
			foreach (var tri in Triangles)
			{
				var info = new Math.SplitInfo();
				info.State = Math.SplitState.NoSplit;
				if (plane.Intersects(tri))
				{
					var holdsFocus = tri.ContainsPoint(plane.FocusPoint);
					if (!flippedPlane.IsTriangleAbovePlane(tri) && !holdsFocus)
					{
						info = Math.IntersectionUtils.ComputeSplitInfo(tri, plane, ref startIndex);
                        newVertices.AddRange(info.GetNewPoints());
					}
					if (holdsFocus)
					{
						info = Math.IntersectionUtils.ComputeFocusSplitInfo(tri, plane, ref startIndex);
                        newVertices.AddRange(info.GetNewPoints());
					}
				}
				if (info.State != Math.SplitState.NoSplit)
				{
					newTriangles.AddRange(Math.IntersectionUtils.EmitTriangles(tri, info));
				}
				else
				{
					// add the triangle as is
					newTriangles.Add(tri);
				}
			}

			SplitGrid = Utils.ToRenderable(newTriangles, newVertices);
		}
        
		private static Math.Triangle2[] GetTriangles(Math.Vertex2[] vertices, short[] indices)
		{
			var res = new Math.Triangle2[indices.Length/3];
			var index = 0;
			for (var i = 0; i < res.Length; i++)
			{
				var a = vertices[indices[index]];
				var b = vertices[indices[index + 1]];
				var c = vertices[indices[index + 2]];
				res[i] = new Math.Triangle2(a, b, c, (short) (i));
				index += 3;
			}
			return res;
		}
        
		private ConcreteRenderable m_cachedConcrete;
		private bool m_cacheInvalid;
		public void DisposeBuffers()
		{
			if (m_cachedConcrete != null)
			{
				m_cachedConcrete.Dispose();
				m_cacheInvalid = true;
			}

		}
		public ConcreteRenderable GetConcreteRenderable(GraphicsDevice device)
		{

			// When SplitGrid has no vertices or indices, ToConcreteRenderable returns null, so the
			// cache stays empty and the upload is retried on each call.
			if (m_cachedConcrete == null || m_cacheInvalid)
			{
				m_cachedConcrete = SplitGrid.ToConcreteRenderable(device);
				m_cacheInvalid = false;
			}
			return m_cachedConcrete;
		}

	}
}
