/*
 * Wraps a compiled shader effect and exposes its parameters as typed properties, so drawing code
 * can set the world and projection matrices, the diffuse texture, and the focus point, nth-root
 * and y-offset values before a draw. Each shader parameter is looked up by name once in the
 * constructor, and every property then reads or writes through that kept handle. The view matrix
 * is fixed at identity, so only world and projection reach the shader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pelleren.Viewer
{
	public class ComplexLogView : Effect, IEffectMatrices
	{
		private EffectParameter m_world;
		private EffectParameter m_projection;

		private EffectParameter m_texture;
		private EffectParameter m_focusPoint;
		private EffectParameter m_nthRoot;
		private EffectParameter m_yOffset;

		public ComplexLogView(Effect effect)
			: base(effect)
		{
			// These names must match the shader's parameter names exactly, since each handle is
			// fetched only here and reused by every property.
			m_world	= base.Parameters["World"];
			m_projection	= base.Parameters["Projection"];
			m_texture	= base.Parameters["DiffuseTexture"];
			m_focusPoint = base.Parameters["FocusPoint"];
			m_nthRoot = base.Parameters["NthRoot"];
		    m_yOffset = base.Parameters["YOffset"];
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
			get {
			    return m_projection.GetValueMatrix();
			}
			set { m_projection.SetValue(value); }
		}

		public Texture2D Texture
		{
			get {
				return m_texture.GetValueTexture2D();
			}
			set { m_texture.SetValue(value); }
		}

		public Vector4 FocusPoint
		{
			get {
				return m_focusPoint.GetValueVector4();
			}
			set { m_focusPoint.SetValue(value); }
		}

		public int NthRoot
		{
			get
			{
				return m_nthRoot.GetValueInt32();
			}
			set
			{
				m_nthRoot.SetValue(value);
			}
		}
	    

        public float YOffset
        {
            get
            {
                return m_yOffset.GetValueSingle();
            }
            set
            {
                m_yOffset.SetValue(value);
            }
        }
	}
}
