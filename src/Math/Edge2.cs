/*
 * Pairs two vertices as a directed edge from A to B.
 */
namespace Pelleren.Viewer.Math
{
    public class Edge2
    {
        public Vertex2 A;
        public Vertex2 B;

        public Edge2(Vertex2 a, Vertex2 b)
        {
            A = a;
            B = b;
        }
    }
}
