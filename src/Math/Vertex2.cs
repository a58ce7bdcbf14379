/*
 * Mesh vertex in the plane, holding a texture coordinate and the index it takes in the vertex
 * list. ToRenderable writes Index straight into the index buffer, so Index must equal the vertex's
 * position there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pelleren.Viewer.Math
{
    public class Vertex2
    {
        public short Index;
        public Vector2 Position;
        public Vector2 TexCoord;

        public Vertex2(short index, Vector2 pos, Vector2 coord)
        {
            Index = index;
            Position = pos;
            TexCoord = coord;
        }

        public static Vertex2 Interpolate(Vertex2 a, Vertex2 b, float t, short newIndex = -1)
        {
            // Position and texture coordinate blend linearly: t = 0 gives a, t = 1 gives b, and
            // values outside that range extrapolate.
            var pos = a.Position + t * (b.Position - a.Position);
            var texCoord = a.TexCoord + t * (b.TexCoord - a.TexCoord);
            return new Vertex2(newIndex, pos, texCoord);
        }

        public VertexPositionTexture ToVertexPositionTexture()
        {
            return new VertexPositionTexture()
            {
                Position = new Vector3(Position.X, Position.Y, 0),
                TextureCoordinate = TexCoord
            };
        }
    }
}
