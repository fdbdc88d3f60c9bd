using UnityEngine;
using System.Collections.Generic;
using QPath;

namespace game
{
    /// <summary>
    /// A path graph drawn on an object: points in the object's local coordinates, a property
    /// string per point (such as "isLadderUp") and the edges between them.
    /// </summary>
    public class Graf : MonoBehaviour
    {
        public List<Vector3> points = new List<Vector3>();
        public List<string> pointProperties = new List<string>();
        public List<Edge> edges = new List<Edge>();
    }
}
