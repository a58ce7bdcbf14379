// The cut-off fisheye: within Radius of FocusPoint distances from it grow by up to Magnification,
// reaching Radius unchanged at the edge; beyond Radius positions stay as they are.
uniform mat4 World;
uniform mat4 Projection;
uniform vec4 FocusPoint;

attribute vec4 Position;
attribute vec2 TextureCoordinate;

varying vec2 texCoord;

const float Radius = 0.5;
const float Magnification = 4.0;

void main()
{
    vec4 p = Position * World;
    vec2 d = p.xy - FocusPoint.xy;
    float r = length(d) / Radius;
    if (r < 1.0)
    {
        p.xy = FocusPoint.xy + d * Magnification / ((Magnification - 1.0) * r + 1.0);
    }
    gl_Position = p * Projection;
    texCoord = TextureCoordinate;
}
