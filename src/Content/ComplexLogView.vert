// The log-polar view: w = log(z) / NthRoot with z = position - FocusPoint taken as a complex
// number, ln|z| along x and the angle along y. The angle is measured from straight up and jumps on
// the ray straight below the focus, where Grid.Split cuts the grid.
uniform mat4 World;
uniform mat4 Projection;
uniform vec4 FocusPoint;
uniform int NthRoot;
uniform float YOffset;

attribute vec4 Position;
attribute vec2 TextureCoordinate;

varying vec2 texCoord;

void main()
{
    vec2 z = (Position * World).xy - FocusPoint.xy;
    vec2 w = vec2(log(length(z)), atan(z.x, z.y)) / float(NthRoot);
    w.y += YOffset;
    // Projection[1][1] is 2 / the view's height, so the whole turn of 2 pi spans that height.
    gl_Position = vec4(w / (3.14159265 * Projection[1][1]), 0.0, 1.0) * Projection;
    texCoord = TextureCoordinate;
}
