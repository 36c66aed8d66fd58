/*
 * Pairs a polygon with a pressure value, both fixed at construction and exposed through get-only
 * properties.
 */
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 被保护区及其残余瓦斯压力
    /// </summary>
    public class ProtectedAreaResultInfo
    {
        IPolygon m_pProtectedArea = null;
        double m_GasPressure = 0;

        /// <summary>
        /// The polygon reference is stored as passed, with no copy or null check, so later edits to
        /// that polygon show through ProtectedArea.
        /// </summary>
        public ProtectedAreaResultInfo(IPolygon pProtectedArea, double GasPressure)
        {
            m_pProtectedArea = pProtectedArea;
            m_GasPressure = GasPressure;
        }

        public IPolygon ProtectedArea
        {
            get
            {
                return m_pProtectedArea;
            }
        }

        public double GasPressure
        {
            get
            {
                return m_GasPressure;
            }
        }
    }
}
