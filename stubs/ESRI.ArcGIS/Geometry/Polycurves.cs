// ArcObjects 替身（stand-in）：折线与多边形。顶点自己保存（可变），拓扑运算交给 NetTopologySuite。
// 几何类不重写 Equals/GetHashCode：代码拿它们作字典键，靠引用相等。
using System;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// 顶点自存的几何（多点、折线、多边形）的共同部分：顶点、Z、空间参考、外包、点集合
    /// </summary>
    public abstract class VertexGeometry : IGeometry, IPointCollection, IZAware, IClone
    {
        internal readonly Vertices Vertices = new Vertices();

        public bool ZAware { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        /// <summary>
        /// The body is empty in this stub, so coordinates stay unchanged, whereas ArcObjects snaps
        /// each coordinate to the spatial reference's resolution grid.
        /// </summary>
        public void SnapToSpatialReference() { }
        public bool IsEmpty { get { return Vertices.IsEmpty; } }

        public IEnvelope Envelope
        {
            get
            {
                var envelope = Vertices.Envelope();
                envelope.SpatialReference = SpatialReference;
                return envelope;
            }
        }

        public int PointCount { get { return Vertices.PointCount; } }
        public IPoint get_Point(int index) { return Vertices.PointOf(Vertices.At(index), ZAware); }
        public void AddPoint(IPoint inPoint, ref object before, ref object after) { Vertices.AddPoint(inPoint, before, after); }
        public void InsertPoints(int index, int count, ref IPoint newPoints) { Vertices.InsertPoints(index, count, newPoints); }

        public abstract IClone Clone();
    }

    /// <summary>
    /// 折线与多边形的共同部分：ICurve / IPolycurve 与拓扑、关系运算
    /// </summary>
    public abstract class Polycurve : VertexGeometry, IRelationalOperator
    {
        public IPoint FromPoint
        {
            get { return Vertices.GetFromPoint(ZAware); }
            set { Vertices.SetFromPoint(value); }
        }

        public IPoint ToPoint
        {
            get { return Vertices.GetToPoint(ZAware); }
            set { Vertices.SetToPoint(value); }
        }

        public bool IsClosed { get { return Vertices.IsClosed; } }
        public void ReverseOrientation() { Vertices.Reverse(); }

        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            // The extension argument is never passed on, so the curve is never extended past its
            // ends to find the nearest point, whereas ArcObjects honours the requested segment
            // extension.
            Vertices.QueryPointAndDistance(inPoint, asRatio, outPoint, ref distanceAlongCurve, ref distanceFromCurve, ref bRightSide);
        }

        /// <summary>
        /// maxDeviation is ignored and only maxSegmentLength is used, whereas ArcObjects also uses
        /// the deviation limit when densifying curved segments.
        /// </summary>
        public void Densify(double maxSegmentLength, double maxDeviation) { Vertices.Densify(maxSegmentLength); }

        /// <summary>ArcObjects 会变成贝塞尔曲线；这里保留原顶点（即经过全部顶点的折线近似）。</summary>
        public void Smooth(double maxAllowableOffset) { }

        public IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) { return Topology.Intersect(this, other, resultDimension); }
        public IGeometry Difference(IGeometry other) { return Topology.Difference(this, other); }
        public IGeometry Buffer(double distance) { return Topology.Buffer(this, distance); }

        public bool Within(IGeometry other) { return Topology.Within(this, other); }
        public bool Disjoint(IGeometry other) { return Topology.Disjoint(this, other); }
    }

    public class PolylineClass : Polycurve, IPolyline, ITopologicalOperator
    {
        public double Length { get { return Vertices.Length(false); } }

        // ITopologicalOperator
        /// <summary>折线的 Simplify：去掉重复点和退化的部分，不改走向、不打断。</summary>
        public void Simplify() { Vertices.RemoveRepeatedPoints(); }

        /// <summary>端点（Multipoint）。</summary>
        public IGeometry Boundary
        {
            get { return Topology.OfDimension(Topology.Nts(this).Boundary, 0, SpatialReference); }
        }

        public void ConstructUnion(IEnumGeometry geometries)
        {
            var union = (PolylineClass)Topology.Union(this, geometries);
            Vertices.ReplaceWith(union.Vertices);
        }

        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom)
        {
            // This stub always throws for polylines, whereas ArcObjects can also cut a polyline
            // into left and right parts.
            throw new NotSupportedException("Cut is only provided for polygons");
        }

        public override IClone Clone()
        {
            var copy = new PolylineClass { ZAware = ZAware, SpatialReference = SpatialReference };
            copy.Vertices.ReplaceWith(Vertices);
            return copy;
        }
    }

    /// <summary>coclass 名：new Polygon() 与 new PolygonClass() 得到同一种对象。部分是环（Ring）。</summary>
    public class Polygon : Polycurve, IPolygon, IGeometryCollection, ITopologicalOperator2, IArea, IZ
    {
        /// <summary>周长（未闭合的环计入闭合边）。</summary>
        public double Length { get { return Vertices.Length(true); } }
        public void Close() { Vertices.Close(); }

        /// <summary>有符号面积：顺时针外环为正，逆时针的洞为负。</summary>
        public double Area { get { return Vertices.SignedArea(); } }

        public void SetConstantZ(double zLevel) { Vertices.SetConstantZ(zLevel); }

        // IGeometryCollection：部分是环
        public int GeometryCount { get { return Vertices.Parts.Count; } }

        /// <summary>第 index 个环的副本。</summary>
        public IGeometry get_Geometry(int index)
        {
            // The ring gets its own copied coordinates, so editing it leaves this polygon
            // unchanged, unlike ArcObjects, where the returned part refers to the polygon's own
            // ring.
            var ring = new Ring { ZAware = ZAware, SpatialReference = SpatialReference };
            ring.Vertices.Parts.Add(GeometryConvert.Copy(Vertices.Parts[index]));
            return ring;
        }

        /// <summary>复制环的坐标作为新的一部分；只接受 Ring。</summary>
        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            var ring = inGeometry as Ring;
            if (ring == null) throw new ArgumentException("a polygon's parts must be rings", "inGeometry");
            int index = before is int ? (int)before : after is int ? (int)after + 1 : Vertices.Parts.Count;
            Vertices.Parts.InsertRange(index, ring.Vertices.Copy().Parts);
        }

        // ITopologicalOperator / ITopologicalOperator2
        public bool IsKnownSimple { get; set; }

        /// <summary>修复自相交与重叠，环定向为外环顺时针、洞逆时针；空多边形保持为空。</summary>
        public void Simplify()
        {
            var rings = GeometryConvert.RingsFromNts(Topology.Nts(this));
            Vertices.Parts.Clear();
            Vertices.Parts.AddRange(rings);
            IsKnownSimple = true;
        }

        public void SimplifyPreserveFromTo() { Simplify(); }

        /// <summary>各环（闭合）组成的折线。</summary>
        public IGeometry Boundary
        {
            get
            {
                var line = new PolylineClass { ZAware = ZAware, SpatialReference = SpatialReference };
                line.Vertices.ReplaceWith(Vertices);
                line.Vertices.Close();
                return line;
            }
        }

        /// <summary>本多边形变为枚举中全部几何的并（枚举为空时变为空多边形）。</summary>
        public void ConstructUnion(IEnumGeometry geometries)
        {
            var union = (Polygon)Topology.Union(this, geometries);
            Vertices.ReplaceWith(union.Vertices);
        }

        /// <summary>切不开时两边都是空多边形。</summary>
        public void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom)
        {
            Topology.Cut(this, cutter, out leftGeom, out rightGeom);
        }

        public override IClone Clone()
        {
            var copy = new PolygonClass { ZAware = ZAware, SpatialReference = SpatialReference, IsKnownSimple = IsKnownSimple };
            copy.Vertices.ReplaceWith(Vertices);
            return copy;
        }
    }

    public class PolygonClass : Polygon
    {
    }
}
