using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pelleren.Viewer.Math
{
    /// <summary>
    /// Result of testing one triangle against a plane. NewPoints has one slot per edge in GetEdges
    /// order, and null means that edge was not crossed.
    /// </summary>
    public class SplitInfo
    {
        public SplitState State;
        public Tuple<Vertex2, Vertex2>[] NewPoints;
        public Tuple<Vertex2, Vertex2> NewPointsFocus;
        /// <summary>
        /// Stays Invalid unless a focus split set it.
        /// </summary>
        public SplitCaseFocus StateFocus = SplitCaseFocus.Invalid;

        public SplitInfo()
        {
            State = SplitState.NoSplit;
            NewPoints = new Tuple<Vertex2, Vertex2>[3];
        }

        /// <summary>
        /// X means crossed and O means not, in edge order AB, BC, CA. Only exactly two crossed
        /// edges give a valid case.
        /// </summary>
        public SplitCase GetSplitCase()
        {
            var res = SplitCase.Invalid;
            if (NewPoints[0] == null && NewPoints[1] != null && NewPoints[2] != null)
            {
                res = SplitCase.OXX;
            }
            else if (NewPoints[0] != null && NewPoints[1] != null && NewPoints[2] == null)
            {
                res = SplitCase.XXO;
            }
            else if (NewPoints[0] != null && NewPoints[1] == null && NewPoints[2] != null)
            {
                res = SplitCase.XOX;
            }

            return res;
        }

        /// <summary>
        /// Vertices come out in slot order, Item1 before Item2, then the focus pair. This matches the
        /// order indices were assigned, so each vertex lands at its Index.
        /// </summary>
        public IEnumerable<VertexPositionTexture> GetNewPoints()
        {
            var res = new List<VertexPositionTexture>();
            for (var i = 0; i < NewPoints.Length; i++)
            {
                var pair = NewPoints[i];
                if (pair != null)
                {
                    res.Add(pair.Item1.ToVertexPositionTexture());
                    res.Add(pair.Item2.ToVertexPositionTexture());
                }
            }
            if (NewPointsFocus != null)
            {
                res.Add(NewPointsFocus.Item1.ToVertexPositionTexture());
                res.Add(NewPointsFocus.Item2.ToVertexPositionTexture());
            }
            return res;
        }
    }

    public enum SplitState
    {
        NoSplit,
        Split,
        FocusSplit
    }

    /// <summary>
    /// X means crossed and O means not, in edge order AB, BC, CA.
    /// </summary>
    public enum SplitCase
    {
        Invalid,
        OXX,
        XXO,
        XOX
    }

    /// <summary>
    /// The crossed edge of a focus split. The values are the edge indices AB = 0, BC = 1, CA = 2.
    /// </summary>
    public enum SplitCaseFocus
    {
        XOO = 0,
        OXO = 1,
        OOX = 2,
        Invalid
    }
}
