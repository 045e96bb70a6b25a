// Stands in for Atalasoft's geometry helpers (namespace Atalasoft.Utils.Geometry).
using System.Drawing;

namespace Atalasoft.Utils.Geometry
{
    /// <summary>Four corner points, in the order given.</summary>
    public struct QuadrilateralF
    {
        public QuadrilateralF(PointF p0, PointF p1, PointF p2, PointF p3)
        {
            P0 = p0; P1 = p1; P2 = p2; P3 = p3;
        }

        public PointF P0, P1, P2, P3;
    }
}
