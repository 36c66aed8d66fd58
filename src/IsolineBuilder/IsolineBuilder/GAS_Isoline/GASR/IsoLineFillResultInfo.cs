/*
 * Holds one fill polygon, the geodatabase feature it belongs to, and either an in-range flag or an
 * integer classification. Which of those two is set depends on the constructor used, and the other
 * keeps its default of false or 0. The polygon and feature are stored exactly as passed, with no
 * null checks. After construction, only the classification can be changed, through its setter. The
 * polygon, flag and feature stay read-only.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


using IXVOTEC.TELVOZO.GAPCommon;

namespace IXVOTEC.TELVOZO.GAPServer
{
    #region 等值线填充结果类

    public class IsoLineFillResultInfo
    {
        private IPolygon m_pPolygon = null;
        private IFeature m_pBelongedToGeoCellFeatrue = null;
        private bool m_IsInFillRange = false;
        private int m_nFillClassification = 0;

        /// <summary>
        /// Leaves FillClassification at 0 until its setter assigns a value.
        /// </summary>
        public IsoLineFillResultInfo(IPolygon pFillPolygon, bool IsInFillRange, IFeature pBelongedToGeoCellFeatrue)
        {
            m_pPolygon = pFillPolygon;
            m_IsInFillRange = IsInFillRange;
            m_pBelongedToGeoCellFeatrue = pBelongedToGeoCellFeatrue;
        }

        /// <summary>
        /// Leaves IsInFillRange at false, whatever classification is given.
        /// </summary>
        public IsoLineFillResultInfo(IPolygon pFillPolygon, int nFillClassification, IFeature pBelongedToGeoCellFeatrue)
        {
            m_pPolygon = pFillPolygon;
            m_nFillClassification = nFillClassification;
            m_pBelongedToGeoCellFeatrue = pBelongedToGeoCellFeatrue;
        }

        public IPolygon FillPolygon
        {
            get
            {
                return m_pPolygon;
            }
        }

        public bool IsInFillRange
        {
            get
            {
                return m_IsInFillRange;
            }
        }

        public IFeature BelongedToGeoCellFeatrue
        {
            get
            {
                return m_pBelongedToGeoCellFeatrue;
            }
        }

        public int FillClassification
        {
            get
            {
                return m_nFillClassification;
            }
            set
            {
                m_nFillClassification=value;
            }
        }
    }
    #endregion

}
