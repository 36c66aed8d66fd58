/*
 * Builds gas-drainage statistics for one drainage-area polygon during construction: seam thickness
 * and density come from the area feature, coal volume from the polygon area, and every drainage
 * record for the area is loaded from SQL Server and summed as gas drained per unit coal mass. The
 * summed content is then turned into a pressure drop through PointGasValueForecast with the
 * supplied average parameters. The constructor catches no exceptions, so a failed query or cast
 * reaches the caller; afterwards the properties are plain get/set fields.
 */
using System;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Data.SqlClient;
using IXVOTEC.TELVOZO.ZipName;
using IXVOTEC.TELVOZO.SystemConfig;

namespace IXVOTEC.TELVOZO.GAPServer
{
    /// <summary>
    /// 抽放区域统计信息类
    /// </summary>
    public class GasPumpStatisticalInfo
    {
        /// <summary>
        /// 抽放区几何体要素
        /// </summary>
        private IFeature m_PumpAreaFeature;
        /// <summary>
        /// 抽放区几何体面
        /// </summary>
        private IPolygon m_pPumpArea;
        /// <summary>
        /// 抽放区名称
        /// </summary>
        private string m_strPumpAreaName;
        /// <summary>
        /// 抽放层1吨煤瓦斯含量
        /// </summary>
        private double m_PumpGasContentIn1TCoal;
        /// <summary>
        /// 抽放层压降瓦斯压力值
        /// </summary>
        private double m_PumpDescendGasP;

        /// <summary>
        /// 构造方法给属性变量赋值
        /// </summary>
        /// <param name="PumpAreaFeature">抽放区的那个要素</param>
        /// <param name="MineCode">矿井编码</param>
        /// <param name="CoalSeamCode">煤层编码</param>
        /// <param name="pGAPParamAvgValueInfo">平均参数信息</param>
        public GasPumpStatisticalInfo(IFeature PumpAreaFeature, string MineCode, string CoalSeamCode, GAPParamAvgValueInfo pGAPParamAvgValueInfo)
        {
            m_strPumpAreaName = "";
            m_PumpAreaFeature = PumpAreaFeature;
            // The polygon comes from ShapeCopy and goes through GAPCommonUtil.MakePolygonTopoValid
            // before its area is read.
            m_pPumpArea = PumpAreaFeature.ShapeCopy as IPolygon;
            GAPCommonUtil.MakePolygonTopoValid(m_pPumpArea);
            IArea pPumpArea = m_pPumpArea as IArea;

            double sglCoalSeamThick = 0.0F;
            double sglCoalDensity = 0.0F;

            // A null thickness or density leaves 0, which makes the volume or the mass 0 in the
            // rate formula.
            if (!Convert.IsDBNull(PumpAreaFeature.get_Value(PumpAreaFeature.Fields.FindField("CoalSeamThick"))))
            {
                sglCoalSeamThick = Convert.ToDouble(PumpAreaFeature.get_Value(PumpAreaFeature.Fields.FindField("CoalSeamThick")));
            }
            if (!Convert.IsDBNull(PumpAreaFeature.get_Value(PumpAreaFeature.Fields.FindField("CoalDensity"))))
            {
                sglCoalDensity = Convert.ToDouble(PumpAreaFeature.get_Value(PumpAreaFeature.Fields.FindField("CoalDensity")));
            }

            // Volume is planar area in map units squared times thickness, e.g. 2000 at thickness 3
            // gives 6000.
            double sglCoalV = pPumpArea.Area * sglCoalSeamThick;

            //获取访问数据的sql
            #region sql语句的拼接

            string strSql = "Select PumpAreaName,PumpBeginTime,PumpEndTime,Qc,x,T1,T0,P1 From " 
                + ZipClassName.GetLayerFullName(EnumLayerName.GasPumpArea) + " Where MineCode=@MineCode"
                + " And CoalSeamCode=@CoalSeamCode And PumpAreaOID=" + PumpAreaFeature.OID;

            #endregion

            //读取抽放区的抽放记录
            using (SqlConnection sqlConn = new SqlConnection(TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
            {
                sqlConn.Open();
                SqlCommand sqlCmd = new SqlCommand(strSql, sqlConn);
                // Null codes are sent as empty strings.
                sqlCmd.Parameters.AddWithValue("@MineCode", (object)MineCode ?? string.Empty);
                sqlCmd.Parameters.AddWithValue("@CoalSeamCode", (object)CoalSeamCode ?? string.Empty);
                SqlDataReader reader = sqlCmd.ExecuteReader();
                double sumPumpGasContentIn1TCoal = 0.0F;
                while (reader.Read())
                {
                    // Columns are read by position in SELECT order: end time (2) minus begin time
                    // (1) gives the duration, cut to whole minutes.
                    TimeSpan l = reader.GetDateTime(2).Subtract(reader.GetDateTime(1));
                    int PumpMinites = (int)l.TotalMinutes;//抽放继续时间
                    // Each row overwrites the name, so the last record's name is kept; with no
                    // rows it stays empty and the content sum stays 0.
                    this.m_strPumpAreaName = reader.GetString(0);
                    // GetDouble needs float-typed columns; a NULL or another type throws out of
                    // the constructor.
                    double Qc = reader.GetDouble(3);
                    double x = reader.GetDouble(4);
                    double T1 = reader.GetDouble(5);
                    double T0 = reader.GetDouble(6);
                    double P1 = reader.GetDouble(7);
                    sumPumpGasContentIn1TCoal += CalPumpGasContentIn1TCoal(PumpMinites, Qc, x, T1, T0, sglCoalDensity, sglCoalV, P1);
                }
                this.m_PumpGasContentIn1TCoal = sumPumpGasContentIn1TCoal;
                m_PumpDescendGasP = PointGasValueForecast.GetGasPFromCByAdsorbConstant(sumPumpGasContentIn1TCoal, pGAPParamAvgValueInfo);
                
            }
        }

        /// <summary>
        /// 抽放区几何体要素
        /// </summary>
        public IFeature PumpAreaFeature
        {
            set
            {
                m_PumpAreaFeature = value;
            }
            get
            {
                return m_PumpAreaFeature;
            }
        }
        /// <summary>
        /// 抽放区几何体面
        /// </summary>
        public IPolygon PumpArea
        {
            set
            {
                m_pPumpArea = value;
            }
            get
            {
                return m_pPumpArea;
            }
        }

        /// <summary>
        /// 抽放区名称
        /// </summary>
        public string PumpAreaName
        {
            set
            {
                m_strPumpAreaName = value;
            }
            get
            {
                return m_strPumpAreaName;
            }
        }

        /// <summary>
        /// 抽放区单位含量
        /// </summary>
        public double PumpGasContentIn1TCoal
        {
            set
            {
                m_PumpGasContentIn1TCoal = value;
            }
            get
            {
                return m_PumpGasContentIn1TCoal;
            }
        }

        /// <summary>
        /// 抽放区压降压力
        /// </summary>
        public double PumpDescendGasP
        {
            set
            {
                m_PumpDescendGasP = value;
            }
            get
            {
                return m_PumpDescendGasP;
            }
        }

        #region 临时方法
        /// <summary>
        /// 计算抽放期间吨煤抽放的瓦斯量
        /// 1、计算的是开始时间到结束时间的吨煤瓦斯含量
        /// 2、公式的方法是网上给的
        /// </summary>
        /// <param name="PumpMinites">抽放持续时间，单位分钟</param>
        /// <param name="Qc">抽放量</param>
        /// <param name="x">瓦斯浓度</param>
        /// <param name="T1">抽放主管瓦斯混合物抽放气温（℃）</param>
        /// <param name="T0">大气温度</param>
        /// <param name="CoalDensity">煤的密度（容重）</param>
        /// <param name="CoalV">煤的体积</param>
        /// <param name="P1">抽放主管瓦斯压力</param>
        /// <returns></returns>
        private double CalPumpGasContentIn1TCoal(int PumpMinites, double Qc, double x, double T1, double T0,
                                                  double CoalDensity, double CoalV, double P1)
        {
            // Scales the flow by pressure, concentration and the temperature ratio (273 + T0) /
            // (273 + T1), Celsius to kelvin. Example: Qc = 10, P1 = 1, x = 0.5, T0 = T1 = 20 give
            // 5.
            double dblStdPumpRate = (Qc * P1 * x * (273 + T0) / (273 + T1));//标准的抽放量，暂时采用的公式准确，出现在第二参考文献里面。的第15面
            // Rate times minutes, so 60 minutes at 5 gives 300.
            double dblPumpTotal = dblStdPumpRate * PumpMinites;//抽放总量
            double dblCoalMass = CoalV * CoalDensity;//煤的质量
            // Divides by coal mass: volume 1000 at density 1.5 gives 1500 and a result of 0.2,
            // while a zero mass gives Infinity or NaN.
            return dblPumpTotal / dblCoalMass;//返回吨煤抽放瓦斯量
        }

        #endregion 
    }
}
