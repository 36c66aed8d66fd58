/*
 * Pairs one traced line with the isoline value it belongs to; RasterIsolineCreator makes one per
 * chained line and files them under that value in its ResultInfo.
 */
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.IsolineBuilder
{
    /// <summary>
    /// 一条等值线结果：等值线值与线几何
    /// </summary>
    public class IsolineResultInfo
    {
        public IsolineResultInfo(double isoValue, IPolyline resultLine)
        {
            IsoValue = isoValue;
            ResultLine = resultLine;
        }

        /// <summary>等值线值</summary>
        public double IsoValue { get; }

        /// <summary>等值线（PolylineClass）</summary>
        public IPolyline ResultLine { get; }
    }
}
