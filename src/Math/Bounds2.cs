using Microsoft.Xna.Framework;

namespace Pelleren.Viewer.Math
{
    /// <summary>
    /// Axis-aligned box. It starts empty (Min above Max) and grows with every ExtendBy.
    /// </summary>
    public class Bounds2
    {
        public Vector2 Min = new Vector2(float.PositiveInfinity);
        public Vector2 Max = new Vector2(float.NegativeInfinity);

        public void ExtendBy(Vector2 p)
        {
            Min = Vector2.Min(Min, p);
            Max = Vector2.Max(Max, p);
        }
    }
}
