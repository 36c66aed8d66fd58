/*
 * Collects the inputs of RasterIsolineCreator. Each public constructor sets one of GridNodes or
 * SrcNodes and leaves the other null; the creator uses GridNodes whenever it is not null and
 * otherwise interpolates SrcNodes. PointLayerSpatialRefrence and SrcNodeSpace are set after
 * construction, before CreateIsoLines runs.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.IsolineBuilder
{
    /// <summary>
    /// 栅格（格网）等值线创建参数：等值线值范围、裁剪多边形、节点范围，
    /// 以及节点格网或离散节点列表（二者其一）
    /// </summary>
    public class RasterIsolineCreateInfo
    {
        /// <param name="IsoValueFrom">起始等值线值</param>
        /// <param name="IsoValueTo">终止等值线值</param>
        /// <param name="IsoValueInterval">等值线间距</param>
        /// <param name="clipPolygon">裁剪多边形</param>
        /// <param name="nodesEnvelope">节点范围</param>
        /// <param name="grid">节点格网 grid[i, j]，i 沿X，j 沿Y</param>
        public RasterIsolineCreateInfo(double IsoValueFrom, double IsoValueTo, double IsoValueInterval,
            IPolygon clipPolygon, IEnvelope nodesEnvelope, GridDataNodeValueInfo[,] grid)
            : this(IsoValueFrom, IsoValueTo, IsoValueInterval, clipPolygon, nodesEnvelope)
        {
            // Passing a null grid leaves both node sources null, and CreateIsoLines then returns
            // an empty list for every value.
            GridNodes = grid;
        }

        /// <param name="nodes">离散节点列表（在 nodesEnvelope 上按 SrcNodeSpace 插值成格网）</param>
        public RasterIsolineCreateInfo(double IsoValueFrom, double IsoValueTo, double IsoValueInterval,
            IPolygon clipPolygon, IEnvelope nodesEnvelope, List<IsoNodeValueBaseInfo> nodes)
            : this(IsoValueFrom, IsoValueTo, IsoValueInterval, clipPolygon, nodesEnvelope)
        {
            SrcNodes = nodes;
        }

        private RasterIsolineCreateInfo(double IsoValueFrom, double IsoValueTo, double IsoValueInterval,
            IPolygon clipPolygon, IEnvelope nodesEnvelope)
        {
            this.IsoValueFrom = IsoValueFrom;
            this.IsoValueTo = IsoValueTo;
            this.IsoValueInterval = IsoValueInterval;
            ClipPolygon = clipPolygon;
            NodesEnvelope = nodesEnvelope;
        }

        /// <summary>
        /// With From 1, To 3 and Interval 0.5 the traced values are 1, 1.5, 2, 2.5 and 3; a From
        /// above To gives no values.
        /// </summary>
        public double IsoValueFrom { get; }

        public double IsoValueTo { get; }

        public double IsoValueInterval { get; }

        /// <summary>
        /// Applied only when CreateIsoLines is asked to clip and the polygon is not empty.
        /// </summary>
        public IPolygon ClipPolygon { get; }

        /// <summary>
        /// Used only for SrcNodes. When it is null or has zero width or height, the creator falls
        /// back to the bounding box of the valid nodes.
        /// </summary>
        public IEnvelope NodesEnvelope { get; }

        public GridDataNodeValueInfo[,] GridNodes { get; }

        public List<IsoNodeValueBaseInfo> SrcNodes { get; }

        /// <summary>结果等值线的空间参考（取自点图层）</summary>
        public ISpatialReference PointLayerSpatialRefrence { get; set; }

        /// <summary>离散节点插值格网的间距（小于等于0时取范围长边的1/50）</summary>
        public double SrcNodeSpace { get; set; }
    }
}
