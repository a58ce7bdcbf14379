/*
 * Minimal shader wrapper with only world, projection and diffuse texture parameters, each fetched
 * by name once in the constructor and then read or written through the cached handle. The view
 * matrix is fixed at identity and ignored on write.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Pelleren.Viewer
{
	internal class DefaultEffect : Effect, IEffectMatrices
	{
		private EffectParameter	world;
		private EffectParameter	projection;

		private EffectParameter	texture;

		public DefaultEffect(Effect effect)
			: base(effect)
		{
			world		= base.Parameters["World"];
			projection	= base.Parameters["Projection"];
			texture	= base.Parameters["DiffuseTexture"];
        }

        public Matrix World
		{
			get { return world.GetValueMatrix(); }
			set { world.SetValue(value); }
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
			    return projection.GetValueMatrix();
			}
			set { projection.SetValue(value); }
		}
        
	    public Texture2D Texture
		{
			get {
				return texture.GetValueTexture2D();
			}
			set { texture.SetValue(value); }
		}

	}
}
