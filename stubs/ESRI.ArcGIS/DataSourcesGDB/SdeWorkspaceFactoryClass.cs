// ArcObjects 替身（stand-in）：SDE 工作空间工厂。连接串即 Npgsql 连接串，工作空间在 PostgreSQL 上。
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class SdeWorkspaceFactoryClass : IWorkspaceFactory2
    {
        /// <summary>返回的对象同时是 IWorkspace、IWorkspaceEdit、IFeatureWorkspace、IRasterWorkspaceEx。</summary>
        public IWorkspace OpenFromString(string connectStr, int hWnd)
        {
            // hWnd is ignored here; ArcObjects uses it as the parent window for connection
            // prompts.
            return new PgWorkspace(connectStr);
        }
    }
}
