/*
 * Holds one result of a static danger-area query: the area polygon together with its danger grade
 * and a coal grade.
 */
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 静态预测危险F区查询结果
    /// </summary>
    public class StaticAreaDangerFResultInfo
    {
        private IPolygon m_pAreaPolygon = null;
        private int m_intAreaDangerGrade = 0;
        private int m_intCoalDangerGrade = 0;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pAreaPolygon">危险F区区域</param>
        /// <param name="intAreaDangerGrade">危险F区等级</param>
        public StaticAreaDangerFResultInfo(IPolygon pAreaPolygon, int intAreaDangerGrade)
        {
            // Only the polygon and the area grade come from the constructor; AreaPolygon can be
            // replaced later, while both grades have getters only.
            m_intAreaDangerGrade = intAreaDangerGrade;
            m_pAreaPolygon = pAreaPolygon;
        }
        /// <summary>
        /// 危险F区面
        /// </summary>
        public IPolygon AreaPolygon
        {
            get
            {
                return m_pAreaPolygon;
            }
            set
            {
                m_pAreaPolygon = value;
            }
        }
        /// <summary>
        /// 危险F区等级
        /// </summary>
        public int AreaDangerGrade
        {
            get
            {
                return m_intAreaDangerGrade;
            }
        }
        /// <summary>
        /// 煤体等级
        /// </summary>
        public int CoalDangerGrade
        {
            get
            {
                return m_intCoalDangerGrade;
            }
        }
    }
}
