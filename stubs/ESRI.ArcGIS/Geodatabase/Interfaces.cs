// ArcObjects 替身（stand-in）：ESRI.ArcGIS.Geodatabase 的接口、枚举与过滤器类，只含代码用到的成员。
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriSpatialRelEnum
    {
        esriSpatialRelIntersects = 1,
        /// <summary>查询几何包含目标（只算内部，边界上的点不算）。</summary>
        esriSpatialRelContains = 8
    }

    public enum esriDatasetType
    {
        esriDTFeatureClass = 5,
        esriDTRasterDataset = 12
    }

    /// <summary>字段集合：FindField 不分大小写，找不到返回 -1。</summary>
    public interface IFields
    {
        int FindField(string Name);
    }

    public interface IObjectClass
    {
        int FindField(string Name);
    }

    /// <summary>
    /// In this stub Search ignores Recycling and a new feature gets its OID only on Store. In
    /// ArcObjects a recycling cursor reuses one feature object for every NextFeature, and
    /// CreateFeature assigns the OID when the feature is created.
    /// </summary>
    public interface IFeatureClass : IObjectClass
    {
        /// <summary>按 OBJECTID 升序；每次 NextFeature 给新对象。</summary>
        IFeatureCursor Search(IQueryFilter filter, bool Recycling);
        int FeatureCount(IQueryFilter QueryFilter);
        /// <summary>所有字段为 DBNull 的新要素；Store 时得到 OID。</summary>
        IFeature CreateFeature();
    }

    public interface IFeature
    {
        IFields Fields { get; }
        /// <summary>按库中类型装箱，NULL 为 DBNull.Value；下标 -1 抛异常。</summary>
        object get_Value(int Index);
        void set_Value(int Index, object Value);
        /// <summary>深拷贝。</summary>
        IGeometry ShapeCopy { get; }
        /// <summary>get 返回活的几何对象。</summary>
        IGeometry Shape { get; set; }
        int OID { get; }
        IObjectClass Class { get; }
        void Store();
        void Delete();
    }

    public interface IFeatureCursor
    {
        /// <summary>到末尾返回 null。</summary>
        IFeature NextFeature();
    }

    public interface IQueryFilter
    {
        /// <summary>SQL 条件，原样交给 PostgreSQL。</summary>
        string WhereClause { get; set; }
    }

    public interface ISpatialFilter : IQueryFilter
    {
        /// <summary>null 表示没有空间约束。</summary>
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public class QueryFilter : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public class QueryFilterClass : QueryFilter
    {
    }

    public class SpatialFilter : ISpatialFilter
    {
        public string WhereClause { get; set; }
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
    }

    public class SpatialFilterClass : SpatialFilter
    {
    }

    public interface IWorkspaceEdit
    {
        bool IsBeingEdited();
        void StartEditing(bool withUndoRedo);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        void StopEditing(bool saveEdits);
    }

    public interface IWorkspaceFactory
    {
    }

    public interface IWorkspaceFactory2 : IWorkspaceFactory
    {
        /// <summary>connectStr 为 Npgsql 连接串。</summary>
        IWorkspace OpenFromString(string connectStr, int hWnd);
    }

    public interface IWorkspace
    {
        IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType);
    }

    public interface IEnumDatasetName
    {
        void Reset();
        /// <summary>到末尾返回 null。</summary>
        IDatasetName Next();
    }

    public interface IDatasetName
    {
        string Name { get; }
    }

    public interface IDataset
    {
        string Name { get; }
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string Name);
    }

    public interface IRasterWorkspaceEx
    {
        IRasterDataset OpenRasterDataset(string Name);
    }

    public interface IRasterDataset
    {
        IRaster CreateDefaultRaster();
    }

    public interface IGeoDataset
    {
    }

    public interface IRaster
    {
    }

    public interface ISurface
    {
        /// <summary>双线性插值；栅格格心范围外或碰到 NODATA 为 NaN。</summary>
        double GetElevation(IPoint point);
        double get_Z(double X, double Y);
        /// <summary>新的带 Z 折线；任一顶点在面外时 outShape 为 null。</summary>
        void InterpolateShapeVertices(IGeometry inShape, out IGeometry outShape);
    }
}
