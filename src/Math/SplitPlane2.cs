using Microsoft.Xna.Framework;

namespace Pelleren.Viewer.Math
{
    /// <summary>
    /// The line through FocusPoint that is perpendicular to Normal. Heights are positive on the
    /// side Normal points to.
    /// </summary>
    public class SplitPlane2
    {
        public Vector2 FocusPoint { get; private set; }
        public Vector2 Normal { get; private set; }

        public SplitPlane2(Vector2 focusPoint, Vector2 normal)
        {
            FocusPoint = focusPoint;
            Normal = normal;
        }

        public float Height(Vector2 p)
        {
            return Vector2.Dot(p - FocusPoint, Normal);
        }

        /// <summary>
        /// True unless all three heights have one sign. A height of zero has a sign of its own, as
        /// in IntersectionUtils.ComputeSplitInfo.
        /// </summary>
        public bool Intersects(Triangle2 tri)
        {
            var sign = System.Math.Sign(Height(tri.A.Position));
            return System.Math.Sign(Height(tri.B.Position)) != sign || System.Math.Sign(Height(tri.C.Position)) != sign;
        }

        public bool IsTriangleAbovePlane(Triangle2 tri)
        {
            return Height(tri.A.Position) > 0 && Height(tri.B.Position) > 0 && Height(tri.C.Position) > 0;
        }
    }
}
