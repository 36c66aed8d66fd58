// ArcObjects 替身（stand-in）：点、包络矩形、多点、环、几何包。
// 几何类不重写 Equals/GetHashCode：代码拿它们作字典键，靠引用相等。
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public class PointClass : IPoint, IRelationalOperator, IZAware, IClone
    {
        double x = double.NaN, y = double.NaN, z = double.NaN;

        internal CoordinateZ Coordinate
        {
            get { return new CoordinateZ(x, y, z); }
            set { x = value.X; y = value.Y; z = value.Z; }
        }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }

        public void PutCoords(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public bool ZAware { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        /// <summary>
        /// This body is empty, so coordinates are never snapped, whereas in ArcObjects this call
        /// snaps them to the spatial reference's resolution. EnvelopeClass and GeometryBag below do
        /// the same.
        /// </summary>
        public void SnapToSpatialReference() { }

        public bool IsEmpty
        {
            get { return double.IsNaN(x) || double.IsNaN(y); }
        }

        public IEnvelope Envelope
        {
            get
            {
                var envelope = new EnvelopeClass { SpatialReference = SpatialReference };
                if (!IsEmpty)
                {
                    envelope.XMin = envelope.XMax = x;
                    envelope.YMin = envelope.YMax = y;
                }
                return envelope;
            }
        }

        public bool Within(IGeometry other) { return Topology.Within(this, other); }
        public bool Disjoint(IGeometry other) { return Topology.Disjoint(this, other); }

        public IClone Clone()
        {
            return new PointClass { Coordinate = Coordinate, ZAware = ZAware, SpatialReference = SpatialReference };
        }
    }

    /// <summary>新建时为空（坐标 NaN）。</summary>
    public class EnvelopeClass : IEnvelope, IClone
    {
        public double XMin { get; set; } = double.NaN;
        public double YMin { get; set; } = double.NaN;
        public double XMax { get; set; } = double.NaN;
        public double YMax { get; set; } = double.NaN;
        public double Width { get { return XMax - XMin; } }
        public double Height { get { return YMax - YMin; } }

        /// <summary>asRatio=false 时各边向外加 dx/dy；true 时宽高按比例缩放。</summary>
        public void Expand(double dx, double dy, bool asRatio)
        {
            if (asRatio)
            {
                dx = Width * (dx - 1) / 2;
                dy = Height * (dy - 1) / 2;
            }
            XMin -= dx;
            XMax += dx;
            YMin -= dy;
            YMax += dy;
        }

        public ISpatialReference SpatialReference { get; set; }
        public void SnapToSpatialReference() { }

        public bool IsEmpty
        {
            get { return double.IsNaN(XMin) || double.IsNaN(YMin) || double.IsNaN(XMax) || double.IsNaN(YMax); }
        }

        public IEnvelope Envelope
        {
            get { return (IEnvelope)Clone(); }
        }

        public IClone Clone()
        {
            return new EnvelopeClass { XMin = XMin, YMin = YMin, XMax = XMax, YMax = YMax, SpatialReference = SpatialReference };
        }
    }

    /// <summary>0 维求交的结果。</summary>
    public class Multipoint : VertexGeometry
    {
        public override IClone Clone()
        {
            var copy = new Multipoint { ZAware = ZAware, SpatialReference = SpatialReference };
            copy.Vertices.ReplaceWith(Vertices);
            return copy;
        }
    }

    /// <summary>多边形的一个环（IGeometryCollection.get_Geometry 给出的部分），可交给 PolygonClass.AddGeometry。</summary>
    public class Ring : VertexGeometry
    {
        public override IClone Clone()
        {
            var copy = new Ring { ZAware = ZAware, SpatialReference = SpatialReference };
            copy.Vertices.ReplaceWith(Vertices);
            return copy;
        }
    }

    /// <summary>几何包：按引用存放加入的几何。</summary>
    public class GeometryBag : IGeometryCollection, IEnumGeometry, IGeometry
    {
        internal readonly List<IGeometry> Items = new List<IGeometry>();
        int next;

        public int GeometryCount { get { return Items.Count; } }
        public IGeometry get_Geometry(int index) { return Items[index]; }

        public void AddGeometry(IGeometry inGeometry, ref object before, ref object after)
        {
            Items.Insert(before is int ? (int)before : after is int ? (int)after + 1 : Items.Count, inGeometry);
        }

        public void Reset() { next = 0; }
        public IGeometry Next() { return next < Items.Count ? Items[next++] : null; }

        public ISpatialReference SpatialReference { get; set; }
        public void SnapToSpatialReference() { }
        public bool IsEmpty { get { return Items.Count == 0; } }

        public IEnvelope Envelope
        {
            get
            {
                var result = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var e in Items.Select(g => g.Envelope).Where(e => !e.IsEmpty))
                {
                    bool first = result.IsEmpty;
                    result.XMin = first ? e.XMin : System.Math.Min(result.XMin, e.XMin);
                    result.YMin = first ? e.YMin : System.Math.Min(result.YMin, e.YMin);
                    result.XMax = first ? e.XMax : System.Math.Max(result.XMax, e.XMax);
                    result.YMax = first ? e.YMax : System.Math.Max(result.YMax, e.YMax);
                }
                return result;
            }
        }
    }
}
