// The picture, sampled where the vertex shader put the texture coordinate. All three effects share it.
uniform sampler2D DiffuseTexture;

varying vec2 texCoord;

void main()
{
    gl_FragColor = texture2D(DiffuseTexture, texCoord);
}
