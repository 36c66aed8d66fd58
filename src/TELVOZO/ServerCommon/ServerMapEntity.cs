/*
 * Builds one process-wide in-memory map from the workspace named by the configured connection
 * string. The map has one layer per feature class and per raster dataset, each named after its
 * dataset. The instance is created under a lock on the first access to Instance; if opening the
 * workspace throws, m_Instance stays null and the next access tries again. ReloadSdeMapLayer takes
 * the same lock, so it cannot run during that first construction. It refills the existing map
 * object, so callers holding SdeMap see the new layers without fetching it again.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using IXVOTEC.TELVOZO.SystemConfig;

namespace IXVOTEC.TELVOZO.ServerCommon
{
    /// <summary>
    /// 服务端地图实体：打开空间数据库工作空间，把其中全部数据集装入内存地图
    /// </summary>
    public class ServerMapEntity
    {
        private static ServerMapEntity m_Instance = null;
        private static readonly object m_InstanceLock = new object();

        /// <summary>
        /// 当前工作空间
        /// </summary>
        private IWorkspace m_pCurWorkSpace = null;
        /// <summary>
        /// 内存地图
        /// </summary>
        private IMap m_pSdeMap = null;

        private ServerMapEntity()
        {
            IWorkspaceFactory2 pWorkspaceFactory = new SdeWorkspaceFactoryClass();
            // The second argument is the parent window handle; 0 gives none.
            m_pCurWorkSpace = pWorkspaceFactory.OpenFromString(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString, 0);
            m_pSdeMap = new MapClass();
            m_pSdeMap.Name = "GAPServerMap";
            LoadSdeMapLayer();
        }

        public static ServerMapEntity Instance
        {
            get
            {
                lock (m_InstanceLock)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new ServerMapEntity();
                    }
                    return m_Instance;
                }
            }
        }

        /// <summary>
        /// 当前工作空间（同时是IWorkspaceEdit）
        /// </summary>
        public IWorkspace CurWorkSpace
        {
            get { return m_pCurWorkSpace; }
        }

        /// <summary>
        /// 内存地图：工作空间中每个数据集一个图层，图层名即数据集名
        /// </summary>
        public IMap SdeMap
        {
            get { return m_pSdeMap; }
        }

        /// <summary>
        /// 重新装载内存地图的图层（地图对象不变，持有它的服务对象随之更新）
        /// </summary>
        public bool ReloadSdeMapLayer()
        {
            lock (m_InstanceLock)
            {
                // Both the layers and the graphic elements in the map's view are removed first;
                // without this, every dataset would appear twice after a reload.
                m_pSdeMap.ClearLayers();
                (m_pSdeMap as IActiveView).GraphicsContainer.DeleteAllElements();
                LoadSdeMapLayer();
                return true;
            }
        }

        /// <summary>
        /// 提交编辑版本。PostgreSQL库没有版本，编辑在结束编辑时即已提交
        /// </summary>
        public bool PostVersion()
        {
            return true;
        }

        private void LoadSdeMapLayer()
        {
            // Feature classes are added before rasters, so they take the lower indexes, and a
            // by-name search that returns the first match finds a feature layer before a raster of
            // the same name.
            IEnumDatasetName pEnumDatasetName = m_pCurWorkSpace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
            IDatasetName pDatasetName = pEnumDatasetName.Next();
            while (pDatasetName != null)
            {
                IFeatureLayer pFeatureLayer = new FeatureLayerClass();
                pFeatureLayer.FeatureClass = (m_pCurWorkSpace as IFeatureWorkspace).OpenFeatureClass(pDatasetName.Name);
                pFeatureLayer.Name = pDatasetName.Name;
                m_pSdeMap.AddLayer(pFeatureLayer);
                pDatasetName = pEnumDatasetName.Next();
            }

            pEnumDatasetName = m_pCurWorkSpace.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
            pDatasetName = pEnumDatasetName.Next();
            while (pDatasetName != null)
            {
                IRasterLayer pRasterLayer = new RasterLayerClass();
                pRasterLayer.CreateFromRaster((m_pCurWorkSpace as IRasterWorkspaceEx).OpenRasterDataset(pDatasetName.Name).CreateDefaultRaster());
                pRasterLayer.Name = pDatasetName.Name;
                m_pSdeMap.AddLayer(pRasterLayer);
                pDatasetName = pEnumDatasetName.Next();
            }
        }
    }
}
