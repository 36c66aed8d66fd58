/*
 * Carries grid and scattered node data for isoline building. The base class holds coordinates, a
 * value and its validity, and the grid subclass adds depth, an in-area flag, grid indices and a
 * cell polygon with an integer level. The shorter constructors chain into the full one and derive
 * the flags from the value, so a node built from a value alone is valid only when that value is
 * finite.
 */
using System;
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.IsolineBuilder
{
    /// <summary>
    /// 等值线节点值基类：节点坐标、节点值及其有效性
    /// </summary>
    public class IsoNodeValueBaseInfo
    {
        /// <summary>
        /// X and Y are fixed once set, while Value and IsValid stay writable, so a caller can
        /// change or exclude a node after it is built.
        /// </summary>
        public IsoNodeValueBaseInfo(double x, double y, double value, bool isValid)
        {
            X = x;
            Y = y;
            Value = value;
            IsValid = isValid;
        }

        /// <summary>节点X坐标</summary>
        public double X { get; }

        /// <summary>节点Y坐标</summary>
        public double Y { get; }

        /// <summary>节点值（瓦斯压力、含量等）</summary>
        public double Value { get; set; }

        /// <summary>节点值是否有效（参与等值线追踪）</summary>
        public bool IsValid { get; set; }
    }

    /// <summary>
    /// 格网数据节点：节点值之外带有埋深、是否位于有效区域（自然块）内、格网下标，
    /// 以及危险性预测用的格元多边形与等级
    /// </summary>
    public class GridDataNodeValueInfo : IsoNodeValueBaseInfo
    {
        /// <param name="depthZ">埋深</param>
        /// <param name="IsWithinValidArea">是否位于有效区域（自然块）内</param>
        /// <param name="IsValid">节点值是否有效</param>
        public GridDataNodeValueInfo(double x, double y, double value, double depthZ, bool IsWithinValidArea, bool IsValid)
            : base(x, y, value, IsValid)
        {
            // Example through the three-argument constructor: value NaN makes IsValid and
            // IsWithinValidArea both false and leaves Depth as NaN, while value 3.5 makes both
            // true.
            Depth = depthZ;
            this.IsWithinValidArea = IsWithinValidArea;
        }

        /// <summary>
        /// 无埋深的节点（埋深为 NaN），有效即视为位于有效区域内
        /// </summary>
        public GridDataNodeValueInfo(double x, double y, double value, bool IsValid)
            : this(x, y, value, double.NaN, IsValid, IsValid)
        {
        }

        /// <summary>
        /// 值为数值时有效且位于有效区域内
        /// </summary>
        public GridDataNodeValueInfo(double x, double y, double value)
            : this(x, y, value, !double.IsNaN(value) && !double.IsInfinity(value))
        {
        }

        /// <summary>是否位于有效区域（自然块）内</summary>
        public bool IsWithinValidArea { get; }

        /// <summary>埋深</summary>
        public double Depth { get; }

        /// <summary>节点的点几何（每次取得新的 PointClass，调用方可随意修改）</summary>
        public IPoint esriPoint
        {
            get
            {
                // A new point is built on each read, so changing the returned point does not move
                // the node.
                IPoint pPoint = new PointClass();
                pPoint.PutCoords(X, Y);
                return pPoint;
            }
        }

        /// <summary>格网第一维下标（沿X），由调用方设置</summary>
        public int D1 { get; set; }

        /// <summary>格网第二维下标（沿Y），由调用方设置</summary>
        public int D2 { get; set; }

        /// <summary>以本节点为左下角的格元多边形</summary>
        public IPolygon esriPolygon { get; set; }

        /// <summary>整型值（危险等级），-1 表示未定</summary>
        public int intValue { get; set; } = -1;
    }

    /// <summary>
    /// 格网等值线创建信息（保留类型）
    /// </summary>
    public class GridIsolineCreateInfo
    {
    }
}
