// The plain view: the grid as it is.
uniform mat4 World;
uniform mat4 Projection;

attribute vec4 Position;
attribute vec2 TextureCoordinate;

varying vec2 texCoord;

void main()
{
    gl_Position = Position * World * Projection;
    texCoord = TextureCoordinate;
}
