/*
 * Wraps a shader that takes world and projection matrices, a diffuse texture and a four-component
 * focus point, with no nth-root or y-offset parameters. The constructor fetches each parameter
 * handle by name once, and the properties read and write shader state through those handles. View
 * always reads as identity and writes to it are dropped. Because it implements IEffectMatrices,
 * generic code can set its matrices without any view transform reaching the shader.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Pelleren.Viewer
{
    class CutOffFisheyeEffect : Effect, IEffectMatrices
    {
        private EffectParameter m_world;
        private EffectParameter m_projection;
        private EffectParameter m_texture;
        private EffectParameter m_focusPoint;

        public CutOffFisheyeEffect(Effect effect)
            : base(effect)
        {
            m_world = base.Parameters["World"];
            m_projection = base.Parameters["Projection"];
            m_texture = base.Parameters["DiffuseTexture"];
            m_focusPoint = base.Parameters["FocusPoint"];
        }

        public Matrix World
        {
            get { return m_world.GetValueMatrix(); }
            set { m_world.SetValue(value); }
        }

        public Matrix View
        {
            get
            {
                return Matrix.Identity;
            }
            set
            {
                //NOTE: View has no effect here on purpose!
            }
        }

        public Matrix Projection
        {
            get
            {
                return m_projection.GetValueMatrix();
            }
            set { m_projection.SetValue(value); }
        }

        public Texture2D Texture
        {
            get
            {
                return m_texture.GetValueTexture2D();
            }
            set { m_texture.SetValue(value); }
        }

        public Vector4 FocusPoint
        {
            get
            {
                return m_focusPoint.GetValueVector4();
            }
            set { m_focusPoint.SetValue(value); }
        }
    }
}
