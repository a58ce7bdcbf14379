using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Pelleren.Viewer.Tests
{
    /// <summary>
    /// The real App under Xvfb, with a picture of the tests' own, on a thread of its own. Mesa's
    /// GLX crashes when a second window is made in one process, so all view tests share this one.
    /// </summary>
    public sealed class Viewer : IDisposable
    {
        public const int Size = 640;

        readonly BlockingCollection<(Action<App> View, TaskCompletionSource<Color[]> Frame)> m_requests = new();
        readonly Thread m_thread;

        /// <summary>
        /// Red within 0.2 of the centre, lime within 0.5, then blue, white, yellow and magenta from
        /// the top left quadrant clockwise. Grid coordinates run from -1 to 1, Y up.
        /// </summary>
        public static Color Picture(Vector2 p)
        {
            if (p.Length() < 0.2f)
                return Color.Red;
            if (p.Length() < 0.5f)
                return Color.Lime;
            return p.Y > 0 ? (p.X < 0 ? Color.Blue : Color.White) : (p.X < 0 ? Color.Magenta : Color.Yellow);
        }

        class TestApp : App
        {
            readonly Viewer m_viewer;
            TaskCompletionSource<Color[]> m_frame;
            int m_frames;

            public TestApp(Viewer viewer)
            {
                m_viewer = viewer;
            }

            protected override void LoadContent()
            {
                var pixels = new Color[256 * 256];
                for (var i = 0; i < pixels.Length; i++)
                    pixels[i] = Picture(new Vector2(i % 256 + 0.5f, i / 256 + 0.5f) / 128 * new Vector2(1, -1) + new Vector2(-1, 1));
                using (var texture = new Texture2D(GraphicsDevice, 256, 256))
                using (var file = File.Create(Path.Combine(AppContext.BaseDirectory, "Content", "picture.png")))
                {
                    texture.SetData(pixels);
                    texture.SaveAsPng(file, 256, 256);
                }
                base.LoadContent();
            }

            protected override void Update(GameTime gameTime)
            {
                if (m_frame == null && m_viewer.m_requests.TryTake(out var request))
                {
                    request.View(this);
                    m_frame = request.Frame;
                    m_frames = 0;
                }
                else if (m_frame == null && m_viewer.m_requests.IsCompleted)
                {
                    Exit();
                }
                base.Update(gameTime);
            }

            protected override void Draw(GameTime gameTime)
            {
                base.Draw(gameTime);
                // Each view is shown for ten frames, so that the window has its full size when read.
                if (m_frame == null || ++m_frames < 10)
                    return;
                var frame = new Color[Size * Size];
                GraphicsDevice.GetBackBufferData(frame);
                m_frame.SetResult(frame);
                m_frame = null;
            }
        }

        public Viewer()
        {
            m_thread = new Thread(() =>
            {
                using (var app = new TestApp(this))
                    app.Run();
            });
            m_thread.Start();
        }

        /// <summary>
        /// Sets the App up as view says, in its Update, and returns what the window then shows.
        /// </summary>
        public Color[] Show(Action<App> view)
        {
            var frame = new TaskCompletionSource<Color[]>();
            m_requests.Add((view, frame));
            return frame.Task.Wait(TimeSpan.FromSeconds(60)) ? frame.Task.Result : throw new TimeoutException("no frame");
        }

        /// <summary>
        /// The colour that the window shows at grid point (x, y), where the plain view puts it.
        /// </summary>
        public static Color At(Color[] frame, float x, float y)
        {
            return frame[(int)((1 - y) / 2 * Size) * Size + (int)((x + 1) / 2 * Size)];
        }

        public void Dispose()
        {
            m_requests.CompleteAdding();
            m_thread.Join();
        }
    }

    public class ViewTests : IClassFixture<Viewer>
    {
        readonly Viewer m_viewer;

        public ViewTests(Viewer viewer)
        {
            m_viewer = viewer;
        }

        [Fact]
        public void PlainViewShowsThePictureUpright()
        {
            var frame = m_viewer.Show(app => app.m_currentEffect = app.m_defaultEffect);

            Assert.Equal(Color.Red, Viewer.At(frame, 0.05f, 0.05f));
            Assert.Equal(Color.Lime, Viewer.At(frame, 0.3f, 0));
            Assert.Equal(Color.Blue, Viewer.At(frame, -0.75f, 0.75f));
            Assert.Equal(Color.White, Viewer.At(frame, 0.75f, 0.75f));
            Assert.Equal(Color.Yellow, Viewer.At(frame, 0.75f, -0.75f));
            Assert.Equal(Color.Magenta, Viewer.At(frame, -0.75f, -0.75f));
        }

        [Fact]
        public void LogViewPutsRingsAtTheirLogAndNthRootHalvesTheAngle()
        {
            var first = m_viewer.Show(app =>
            {
                app.m_currentEffect = app.m_logView;
                app.m_logView.NthRoot = 1;
                app.m_focus = Vector2.Zero;
            });
            var second = m_viewer.Show(app => app.m_logView.NthRoot = 2);

            // NthRoot 1: ln|z| / pi along x, the angle from straight up / pi along y. At 0.75 pi the
            // ray points to the lower right.
            Assert.Equal(Color.Red, Viewer.At(first, MathF.Log(0.1f) / MathF.PI, 0.75f));
            Assert.Equal(Color.Lime, Viewer.At(first, MathF.Log(0.35f) / MathF.PI, 0.75f));
            Assert.Equal(Color.Yellow, Viewer.At(first, MathF.Log(0.7f) / MathF.PI, 0.75f));
            // NthRoot 2: both halved, so nothing is drawn above half the height.
            Assert.Equal(Color.Black, Viewer.At(second, MathF.Log(0.35f) / MathF.PI, 0.75f));
            Assert.Equal(Color.Lime, Viewer.At(second, MathF.Log(0.35f) / (2 * MathF.PI), 0.25f));
        }

        [Fact]
        public void FisheyeEnlargesNearTheFocusAndLeavesTheRestInPlace()
        {
            var focus = new Vector2(0.1f, 0.1f);
            var frame = m_viewer.Show(app =>
            {
                app.m_currentEffect = app.m_fisheye;
                app.m_focus = focus;
            });

            // Within the radius of 0.5, distances d from the focus show what lies d / (4 - 6d) from
            // it: red 0.12 to the right and lime at (0.4, 0.4), where the plain view shows lime and
            // white. Beyond the radius nothing moves.
            Assert.Equal(Color.Red, Viewer.At(frame, focus.X + 0.12f, focus.Y));
            Assert.Equal(Color.Lime, Viewer.At(frame, 0.4f, 0.4f));
            Assert.Equal(Color.Blue, Viewer.At(frame, -0.6f, 0.6f));
        }
    }
}
