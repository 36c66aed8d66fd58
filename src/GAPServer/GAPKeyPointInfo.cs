/*
 * Mutable record for one key point of the gas-pressure calculation, pairing its point geometry and
 * calculation depth with the pressure computed for it, a completion flag and the indexes of the
 * grid cells it is linked to. Every property is a plain get/set over its backing field, with no
 * validation or unit conversion.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 关键点信息类
    /// </summary>
    public class GAPKeyPointInfo
    {
        /// <summary>
        /// 关键点序号
        /// </summary>
        private int m_Index = 0;
        /// <summary>
        /// 关键点计算深度
        /// </summary>
        private double m_Depth = 0;
        /// <summary>
        /// 关键点对应的瓦斯压力
        /// </summary>
        private double m_GasP = 0;
        /// <summary>
        /// 关键点对应的几何体
        /// </summary>
        private IPoint m_pPoint = null;
        /// <summary>
        ///  瓦斯压力值是否被完全计算
        /// </summary>
        private bool m_IsCaled = false;
        /// <summary>
        /// 关键点关联的网格
        /// </summary>
        private List<int> m_lstRelateGeoCells = null;

      
        /// <summary>
        /// 构造方法 给属性赋值
        /// </summary>
        /// <param name="indx">关键点序号</param>
        /// <param name="Depth">关键点计算深度</param>
        /// <param name="pPoint">关键点几何体</param>
        public GAPKeyPointInfo(int indx, double Depth,IPoint pPoint)
        {
            m_Depth = Depth;
            m_Index = indx;
            m_pPoint = pPoint;
            // The related-cell list starts empty rather than null, so callers can add cell indexes
            // straight away; the setter can still replace it with any list, including null.
            m_lstRelateGeoCells = new List<int>();
        }
        /// <summary>
        /// 关键点序号
        /// </summary>
        public int Index
        {
            set
            {
                m_Index = value;
            }
            get
            {
                return m_Index;
            }
        }
        /// <summary>
        /// 计算深度
        /// </summary>
        public double Depth
        {
            set
            {
                m_Depth = value;
            }
            get
            {
                return m_Depth;
            }
        }
        /// <summary>
        /// 关键点对应的几何体
        /// </summary>
        public IPoint Point
        {
            set
            {
                m_pPoint = value;
            }
            get
            {
                return m_pPoint;
            }
        }
        /// <summary>
        /// 是否被计算
        /// </summary>
        public bool IsCaled
        {
            set
            {
                // The flag stays false until a caller sets it, and nothing here ties it to GasP,
                // so a GasP of 0 alone does not show whether the pressure was computed.
                m_IsCaled = value;
            }
            get
            {
                return m_IsCaled;
            }
        }
        /// <summary>
        /// 关联网格序号
        /// </summary>
        public List<int> lstRelateGeoCells
        {
            set
            {
                m_lstRelateGeoCells = value;
            }
            get
            {
                return m_lstRelateGeoCells;
            }
        }


        /// <summary>
        /// 关键点对应的瓦斯压力
        /// </summary>
        public double GasP
        {
            set
            {
                // Stored exactly as given; no range check is made, so negative or NaN pressures
                // are kept.
                m_GasP = value;
            }
            get
            {
                return m_GasP;
            }
        }
    }
}
