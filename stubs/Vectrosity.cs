// Stand-in for Vectrosity's line renderer: a plain holder of the points a line would draw, for the
// host to report.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public List<Vector3> points3;

        public static VectorLine SetLine(Color color, params Vector3[] points) =>
            new VectorLine { points3 = new List<Vector3>(points) };

        public void SetWidth(float width)
        {
        }

        /// <summary>
        /// Renders the points in the plug-in; here they are already held.
        /// </summary>
        public void Draw()
        {
        }

        public static void Destroy(ref VectorLine line) => line = null;
    }
}
