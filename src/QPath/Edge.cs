using System;

namespace QPath
{
    /// <summary>
    /// A two-way link between two points of a Graf, by their indices in Graf.points.
    /// </summary>
    [Serializable]
    public struct Edge
    {
        public int start;
        public int end;
    }
}
