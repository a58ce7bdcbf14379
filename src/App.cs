/*
 * Draws a picture from the Content folder on a grid mesh through one of three compiled effects,
 * and lets the keyboard and mouse change the view. LoadContent loads the texture and effects,
 * builds the grid, and gives all three effects one world matrix, one projection and the same
 * texture. Update turns key presses into the effect choice and the log-view parameters, and turns
 * a left click into a new focus. Whenever the focus moves, Update re-splits the grid with a
 * vertical cut through it. Draw renders the grid's buffers with every pass of the current effect.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pelleren.Viewer
{
	/// <summary>
	/// Shows Content/picture.png on a grid through one of three views. Keys 1, 2 and 3 choose the
	/// plain view, the log-polar view and the fisheye; the left mouse button moves the focus; Up
	/// and Down change NthRoot, Left and Right YOffset; Escape ends the program.
	/// </summary>
	public class App : Game
	{
		private const int MaxNthRoot = 8;
		/// <summary>
		/// With the clamp to [-pi, pi], sixteen presses of Right from zero reach pi.
		/// </summary>
		private const float YOffsetStep = MathHelper.Pi / 16;

		private GraphicsDeviceManager m_graphics;
		private KeyboardState m_lastKeys;

		internal Grid m_grid;
		internal DefaultEffect m_defaultEffect;
		internal ComplexLogView m_logView;
		internal CutOffFisheyeEffect m_fisheye;
		internal Effect m_currentEffect;
		internal Vector2 m_focus;

		public App()
		{
			m_graphics = new GraphicsDeviceManager(this);
			m_graphics.PreferredBackBufferWidth = 640;
			m_graphics.PreferredBackBufferHeight = 640;
			IsMouseVisible = true;
		}

		protected override void LoadContent()
		{
			var picture = Texture2D.FromFile(GraphicsDevice, ContentPath("picture.png"));
			m_defaultEffect = new DefaultEffect(LoadEffect("DefaultEffect"));
			m_logView = new ComplexLogView(LoadEffect("ComplexLogView"));
			m_fisheye = new CutOffFisheyeEffect(LoadEffect("CutOffFisheyeEffect"));

			// 100 × 100 vertices, with none on the centre where the focus starts.
			m_grid = new Grid(2.0f, 100);
			m_grid.Transform = Matrix.Identity;
			var bounds = m_grid.Bounds;
			// The projection maps the grid's bounds onto the whole viewport, so the mesh fills the
			// window; the mouse mapping in Update relies on the same bounds.
			var projection = Matrix.CreateOrthographicOffCenter(bounds.Min.X, bounds.Max.X, bounds.Min.Y, bounds.Max.Y, -1, 1);
			foreach (var effect in new IEffectMatrices[] { m_defaultEffect, m_logView, m_fisheye })
			{
				effect.World = m_grid.Transform;
				effect.Projection = projection;
			}
			m_defaultEffect.Texture = m_logView.Texture = m_fisheye.Texture = picture;
			m_logView.NthRoot = 1;
			m_focus = (bounds.Min + bounds.Max) / 2;
			m_currentEffect = m_defaultEffect;
		}

		private static string ContentPath(string file)
		{
			return Path.Combine(AppContext.BaseDirectory, "Content", file);
		}

		private Effect LoadEffect(string name)
		{
			return new Effect(GraphicsDevice, File.ReadAllBytes(ContentPath(name + ".mgfx")));
		}

		private bool Pressed(KeyboardState keys, Keys key)
		{
			// True only on the frame a key goes down, so holding Up changes NthRoot once rather
			// than every frame.
			return keys.IsKeyDown(key) && m_lastKeys.IsKeyUp(key);
		}

		protected override void Update(GameTime gameTime)
		{
			var keys = Keyboard.GetState();
			if (keys.IsKeyDown(Keys.Escape))
				Exit();
			if (keys.IsKeyDown(Keys.D1))
				m_currentEffect = m_defaultEffect;
			if (keys.IsKeyDown(Keys.D2))
				m_currentEffect = m_logView;
			if (keys.IsKeyDown(Keys.D3))
				m_currentEffect = m_fisheye;
			if (Pressed(keys, Keys.Up))
				m_logView.NthRoot = Utils.Clamp(m_logView.NthRoot + 1, 1, MaxNthRoot);
			if (Pressed(keys, Keys.Down))
				m_logView.NthRoot = Utils.Clamp(m_logView.NthRoot - 1, 1, MaxNthRoot);
			if (Pressed(keys, Keys.Right))
				m_logView.YOffset = Utils.Clamp(m_logView.YOffset + YOffsetStep, -MathHelper.Pi, MathHelper.Pi);
			if (Pressed(keys, Keys.Left))
				m_logView.YOffset = Utils.Clamp(m_logView.YOffset - YOffsetStep, -MathHelper.Pi, MathHelper.Pi);
			// Saved only after every Pressed check, so each check compares with the previous
			// frame.
			m_lastKeys = keys;

			var mouse = Mouse.GetState();
			if (mouse.LeftButton == ButtonState.Pressed)
			{
				// Window pixels to grid coordinates through the bounds that the projection shows, Y up.
				var bounds = m_grid.Bounds;
				var viewport = GraphicsDevice.Viewport;
				// A click at pixel (160, 0) in a 640-wide viewport gives X a quarter of the way
				// from Min.X to Max.X and Y equal to Max.Y, since screen Y grows downward.
				m_focus = new Vector2(
					MathHelper.Lerp(bounds.Min.X, bounds.Max.X, (float)mouse.X / viewport.Width),
					MathHelper.Lerp(bounds.Max.Y, bounds.Min.Y, (float)mouse.Y / viewport.Height));
			}
			// The tolerance keeps a held, unmoving button from re-splitting the grid each frame.
			if (!Utils.ApproxEqual(m_focus, m_grid.LastSplitPlane.FocusPoint, 1e-5))
			{
				m_grid.Split(new Math.SplitPlane2(m_focus, new Vector2(1, 0)));
				m_grid.DisposeBuffers();
				m_logView.FocusPoint = m_fisheye.FocusPoint = new Vector4(m_focus, 0, 0);
			}
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.Black);
			var concrete = m_grid.GetConcreteRenderable(GraphicsDevice);
			if (concrete != null)
			{
				GraphicsDevice.RasterizerState = RasterizerState.CullNone;
				GraphicsDevice.SetVertexBuffer(concrete.VertexBuffer);
				GraphicsDevice.Indices = concrete.IndexBuffer;
				foreach (var pass in m_currentEffect.CurrentTechnique.Passes)
				{
					pass.Apply();
					// There are three indices per triangle, so 600 indices draw 200 triangles.
					GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, concrete.IndexBuffer.IndexCount / 3);
				}
			}
			base.Draw(gameTime);
		}
	}
}
