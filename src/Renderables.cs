/*
 * Holds mesh data in CPU arrays and turns it into GPU vertex and index buffers. Renderable and
 * Grid hand out ConcreteRenderable objects built by ToConcreteRenderable, which copies the arrays
 * into write-only buffers with 16-bit indices and carries the transform along. Each holder caches
 * the result.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pelleren.Viewer
{
	/// <summary>
	/// Vertex and index data that can be turned into GPU buffers.
	/// </summary>
	public interface IRenderable
	{
		VertexPositionTexture[] VertexData { get; }
		Int16[] Indices { get; }
		Matrix Transform { get; }
		ConcreteRenderable GetConcreteRenderable(GraphicsDevice device);
	}

	public class Renderable : IRenderable
	{
		public VertexPositionTexture[] VertexData { get; set; }
		public Int16[] Indices { get; set; }
	    public Matrix Transform { get; set; }

		ConcreteRenderable m_cachedConcreteRenderable;
		public ConcreteRenderable GetConcreteRenderable(GraphicsDevice device)
		{
			// The result is built once and never rebuilt, so later changes to VertexData or
			// Indices are not uploaded. A null result from empty data is retried on the next call.
			if (m_cachedConcreteRenderable == null)
			{
				m_cachedConcreteRenderable = this.ToConcreteRenderable(device);
			}
			return m_cachedConcreteRenderable;
		}
	}

	public class ConcreteRenderable
	{
		public VertexBuffer VertexBuffer { get; set; }
		public IndexBuffer IndexBuffer { get; set; }
	    public Matrix Transform { get; set; }

	    public void Dispose()
		{
			VertexBuffer.Dispose();
			IndexBuffer.Dispose();
		}
	}

	public static class RenderableExtensions
	{
		public static ConcreteRenderable ToConcreteRenderable(this IRenderable renderable, GraphicsDevice graphicsDevice)
		{
			// Empty vertex or index data yields null instead of buffers.
			if (renderable.VertexData.Length == 0 || renderable.Indices.Length == 0)
				return null;

			// Buffer sizes equal the array lengths, and index elements are 16 bits to match the
			// Int16 indices.
			VertexBuffer vertBuffer = new VertexBuffer(graphicsDevice, VertexPositionTexture.VertexDeclaration, renderable.VertexData.Length, BufferUsage.WriteOnly);
			IndexBuffer indBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, renderable.Indices.Length, BufferUsage.WriteOnly);
			vertBuffer.SetData(renderable.VertexData);
			indBuffer.SetData(renderable.Indices);
			ConcreteRenderable res = new ConcreteRenderable();
			res.VertexBuffer = vertBuffer;
			res.IndexBuffer = indBuffer;
		    res.Transform = renderable.Transform;
			return res;
		}
	}
}
