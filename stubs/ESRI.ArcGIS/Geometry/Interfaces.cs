// ArcObjects 替身（stand-in）：ESRI.ArcGIS.Geometry 的接口与枚举，只含代码用到的成员。
namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryDimension
    {
        esriGeometry0Dimension = 1,
        esriGeometry1Dimension = 2,
        esriGeometry2Dimension = 4
    }

    public enum esriSegmentExtension
    {
        esriNoExtension = 0
    }

    /// <summary>不透明：只随几何传递。</summary>
    public interface ISpatialReference
    {
    }

    public interface IGeometry
    {
        /// <summary>每次返回新的副本。</summary>
        IEnvelope Envelope { get; }
        ISpatialReference SpatialReference { get; set; }
        void SnapToSpatialReference();
        bool IsEmpty { get; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        void PutCoords(double x, double y);
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; }
        double Height { get; }
        void Expand(double dx, double dy, bool asRatio);
    }

    public interface ICurve : IGeometry
    {
        /// <summary>get 返回副本。</summary>
        IPoint FromPoint { get; set; }
        /// <summary>get 返回副本。</summary>
        IPoint ToPoint { get; set; }
        double Length { get; }
        bool IsClosed { get; }
        void ReverseOrientation();
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
    }

    public interface IPolycurve : ICurve
    {
        void Densify(double maxSegmentLength, double maxDeviation);
        void Smooth(double maxAllowableOffset);
    }

    public interface IPolyline : IPolycurve
    {
    }

    public interface IPolygon : IPolycurve
    {
        void Close();
        void SimplifyPreserveFromTo();
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        /// <summary>返回副本。</summary>
        IPoint get_Point(int index);
        /// <summary>复制坐标加入。</summary>
        void AddPoint(IPoint inPoint, ref object before, ref object after);
        /// <summary>复制坐标插入（代码只以 count=1 调用）。</summary>
        void InsertPoints(int index, int count, ref IPoint newPoints);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        void AddGeometry(IGeometry inGeometry, ref object before, ref object after);
    }

    public interface IEnumGeometry
    {
        void Reset();
        /// <summary>到末尾返回 null。</summary>
        IGeometry Next();
    }

    public interface ITopologicalOperator
    {
        void Simplify();
        IGeometry Boundary { get; }
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry Difference(IGeometry other);
        IGeometry Buffer(double distance);
        void ConstructUnion(IEnumGeometry geometries);
        void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom);
    }

    public interface ITopologicalOperator2 : ITopologicalOperator
    {
        /// <summary>代码把它设为 false；此替身总是真的去简化。</summary>
        bool IsKnownSimple { get; set; }
    }

    public interface IRelationalOperator
    {
        bool Within(IGeometry other);
        bool Disjoint(IGeometry other);
    }

    public interface IArea
    {
        /// <summary>有符号：顺时针外环为正（Esri 约定）。</summary>
        double Area { get; }
    }

    public interface IZAware
    {
        bool ZAware { get; set; }
    }

    public interface IZ
    {
        void SetConstantZ(double zLevel);
    }
}
