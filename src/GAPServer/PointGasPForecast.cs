/*
 * Estimates coal-seam gas pressure at a map point from reliable sample points, geological cells,
 * tectonic features and depth rasters for one coal seam. A constructor finds every layer in the
 * map by a name built from the seam code, and all later methods read these cached fields.
 * ExcuteGasPForecast finds the cell under the point and derives burial depth, then GetFPointP
 * picks an estimation path from the relation-table rows linking the cell to tectonic features and
 * from how many samples lie in it or in related cells, falling back to a default gradient formula.
 * Two grid-sampling methods call ExcuteGasPForecast to fit a linear pressure–depth relation for a
 * cell, then either invert it or return its slope and intercept. Each relation lookup opens its
 * own SQL connection from the configured SDE connection string.
 */
using System;
using IXVOTEC.TELVOZO.GAPCommon;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
namespace IXVOTEC.TELVOZO.GAPServer
{
	/// <summary>
	/// PointGasPForecast 的摘要说明。
	/// </summary>
	/// 功能：单点瓦斯压力计算
		/// 算法：根据构造情况的不同，采用不同的计算算法
	public class PointGasPForecast
	{
		#region 类的私有变量
		private IPoint m_pForecastPoint=null;
		/// <summary>
		/// Rule settings supply GasRegolithDepth, GasRegolithPressure and DefaultGrads to every
		/// pressure formula in this class.
		/// </summary>
		private GAPForecastRuleSettingInfo m_pGAPForecastRuleSettingInfo=null;
		/// <summary>
		/// The map is only used through its active view, whose extent sets the hit-test tolerance
		/// for finding a cell.
		/// </summary>
		private IMap m_pMap=null;
		private string m_CoalSeamCode="";
		private IActiveView m_pActiveView=null;
		/// <summary>
		/// Reliable sample points are read from this layer, one spatial search per cell.
		/// </summary>
		private IFeatureLayer m_pForecastParaPointFeatuerLayer=null;
		/// <summary>
		/// Cell polygons are hit-tested by point here, and related cell OIDs from the relation
		/// tables are resolved against this layer.
		/// </summary>
		private IFeatureLayer m_pGeoCellFeatureLayer=null;
		/// <summary>
		/// Tectonic OIDs from the cell–tectonic relation table are resolved to features from this
		/// layer.
		/// </summary>
		private IFeatureLayer m_pTectonicFeatureLayer=null;
		/// <summary>
		/// Ground-surface raster; burial depth is taken as ground elevation minus the coal-seam
		/// raster elevation.
		/// </summary>
		private IRasterLayer m_pGroundRasterLayer=null;
		private IRasterLayer m_pCoalSeamRasterLayer=null;
		#endregion
		/// <summary>
		/// 无规则配置参数的构造函数
		/// </summary>
		/// <param name="pMap">矿井地图图层集合</param>
		/// <param name="CoalSeamCode">煤层代码</param>
		public PointGasPForecast(IMap pMap,string CoalSeamCode)
		{
			try
			{
				// Every layer field is resolved from layers already loaded in pMap, by a full name
				// combined from layer kind, seam code and geometry type. The rule settings are a
				// newly constructed GAPForecastRuleSettingInfo instead of one passed in.
				m_pMap=pMap;
				m_pActiveView=m_pMap as IActiveView;
				m_CoalSeamCode=CoalSeamCode;
				//打开规则参数文件
				m_pGAPForecastRuleSettingInfo=new GAPForecastRuleSettingInfo ();
				//装入数据，避免重复装入，从Map中装入
				m_pGeoCellFeatureLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellPolygonLayer,CoalSeamCode,ZipName.EnumGeometryType.enumPolygon));
				
				m_pForecastParaPointFeatuerLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPForecastSamplePoint,CoalSeamCode,ZipName.EnumGeometryType.enumPoint));
				
				m_pTectonicFeatureLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPTectonicpolylineLayer,CoalSeamCode,ZipName.EnumGeometryType.enumPolyline));
				
				m_pCoalSeamRasterLayer=MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.MAP_LAYER_COALSEAM_TS,CoalSeamCode,ZipName.EnumGeometryType.enumGrid));

				// The ground raster name is built with the seam code here.
				m_pGroundRasterLayer=MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.MAP_LAYER_GROUND_TS,CoalSeamCode,ZipName.EnumGeometryType.enumGrid));
			
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// 带规则配置参数的构造函数
		/// </summary>
		/// <param name="pMap">矿井地图图层集合</param>
		/// <param name="CoalSeamCode">煤层代码</param>
		/// <param name="pGAPForecastRuleSettingInfo">规则配置参数</param>
		public PointGasPForecast(IMap pMap,string CoalSeamCode,GAPForecastRuleSettingInfo pGAPForecastRuleSettingInfo)
		{
			try
			{
				// Same lookups as the other constructor, except that the caller's rule settings
				// object is stored and used by every later calculation.
				m_pMap=pMap;
				m_pActiveView=m_pMap as IActiveView;
				m_CoalSeamCode=CoalSeamCode;
				//规则参数
				m_pGAPForecastRuleSettingInfo=pGAPForecastRuleSettingInfo;
				//装入数据，避免重复装入，从Map中装入
				m_pGeoCellFeatureLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellPolygonLayer,CoalSeamCode,ZipName.EnumGeometryType.enumPolygon));
				
				m_pForecastParaPointFeatuerLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPForecastSamplePoint,CoalSeamCode,ZipName.EnumGeometryType.enumPoint));
				
				m_pTectonicFeatureLayer=MapLayerManagerLib.MapLayerAOUtil.FindFeatureLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPTectonicpolylineLayer,CoalSeamCode,ZipName.EnumGeometryType.enumPolyline));
				
				m_pCoalSeamRasterLayer=MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.MAP_LAYER_COALSEAM_TS,CoalSeamCode,ZipName.EnumGeometryType.enumGrid));

				// Unlike the other constructor, this ground raster name is built without the seam
				// code argument.
				m_pGroundRasterLayer=MapLayerManagerLib.MapLayerAOUtil.FindRasterLayerByNameFromMap(pMap,ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.MAP_LAYER_GROUND_TS,ZipName.EnumGeometryType.enumGrid));
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// 执行瓦斯压力计算
		/// </summary>
		/// <param name="pPoint">预测点</param>
		/// <returns>预测的瓦斯压力值</returns>
		public double ExcuteGasPForecast(IPoint pPoint)
		{
			// The tolerance is 1/200 of the visible extent width, so it follows the current zoom;
			// a view 10000 units wide gives a 50-unit tolerance.
			double dblSearchTolerance = m_pActiveView.Extent.Width / 200;
			IFeature pGeoCellFeature=SpatialOpUtil.FindFeatureFromFeatureLayer(dblSearchTolerance, pPoint, m_pGeoCellFeatureLayer);
			// 0 doubles as the "no cell found" result; the grid-sampling methods below treat a
			// forecast of 0 as unusable.
			if(pGeoCellFeature==null)
			{
				return 0;
			}
			// Depth comes from the two rasters at the point's XY, not from any Z the point
			// carries.
			double dblPointDepth = SpatialOpUtil.GetPointDepth(pPoint,m_pGroundRasterLayer,m_pCoalSeamRasterLayer);//埋藏深度
			return GetFPointP(pGeoCellFeature,dblPointDepth);
		}
        /// <summary>
        /// 执行瓦斯压力计算
        /// </summary>
        /// <param name="pPoint">预测点</param>
        /// <param name="PointHasZ">预测点的Z值是否为埋藏深度</param>
        /// <returns>预测的瓦斯压力值</returns>
        public double ExcuteGasPForecast(IPoint pPoint,bool PointHasZ)
        {
            // Same cell lookup as the other overload; only the source of depth differs.
            double dblSearchTolerance = m_pActiveView.Extent.Width / 200;

            IFeature pGeoCellFeature = SpatialOpUtil.FindFeatureFromFeatureLayer(dblSearchTolerance,pPoint, m_pGeoCellFeatureLayer);
            if (pGeoCellFeature == null)
            {
                return 0;
            }
            double dblPointDepth = 0;
            // With PointHasZ set, Z is taken as burial depth as it stands and the rasters are not
            // read; the grid-sampling methods write a computed depth into Z and then call this
            // overload.
            if (PointHasZ)
            {
                dblPointDepth = pPoint.Z;
            }
            else
            {
                dblPointDepth = SpatialOpUtil.GetPointDepth(pPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);//埋藏深度
            }
            return GetFPointP(pGeoCellFeature, dblPointDepth);
        }
		/// <summary>
		/// Inverts a cell's linear pressure–depth relation: the relation is fitted from two
		/// forecasts at sample points inside the cell, then the depth at which it reaches GasP is
		/// returned, or 0 when no usable pair is found.
		/// </summary>
		public double GetPointDepthFromPointGasP(double GasP,IFeature pGeoCellFeature)
		{
			IEnvelope pEnvelop=pGeoCellFeature.ShapeCopy.Envelope;
			// iSplit doubles every failed round (1, 2, 4, 8, 16); reaching 32 stops the search, so
			// at most five rounds run, with 3, 5, 9, 17 and 33 vertical lines.
			int iSplit=1;
			bool IsUsed=false;

            double FirstDepth = 0;
            double SecondDepth = 0;
            double FirstP = 0;
            double SecondP = 0;

            do
			{
				// For an envelope 1000 wide and iSplit 2, SplitWidth is 250 and lines are cast at
				// XMin plus 0, 250, 500, 750 and 1000, both envelope edges included; SplitHeight
				// is the point spacing along each line.
				double SplitWidth=pEnvelop.Width/(2*iSplit);
				double SplitHeight=pEnvelop.Height/(2*iSplit);
				
				//垂直于X轴切割
				for(int i=0;i<=2*iSplit;i++)
				{
					double mX=pEnvelop.XMin+SplitWidth*i;
					// The ground and coal-seam collections are read with the same index j, so they
					// must hold matching point sequences along the same line; depth is ground Z
					// minus seam Z.
					IPointCollection pPointsDepth=GAPCommonUtil.LinkToPointsToHasZPolyline(mX,pEnvelop.YMin,mX,pEnvelop.YMax,SplitHeight,m_pGroundRasterLayer) as IPointCollection;
					IPointCollection pPointsCoalSeamDepth=GAPCommonUtil.LinkToPointsToHasZPolyline(mX,pEnvelop.YMin,mX,pEnvelop.YMax,SplitHeight,m_pCoalSeamRasterLayer) as IPointCollection;
					if(pPointsDepth!=null)
					{
						for(int j=0;j<pPointsDepth.PointCount;j++)
						{
							IPoint pPoint=pPointsDepth.get_Point(j);
							IRelationalOperator pRelOper=pPoint as IRelationalOperator;//当前点是否在当前地质单元内部
							// Only points falling inside the cell polygon are used as samples,
							// even though the lines cover its whole bounding rectangle.
							if(pRelOper.Within(pGeoCellFeature.ShapeCopy))
							{
								// FirstP near zero means no first sample has been taken yet, so a
								// sample whose forecast is 0 leaves the slot open and the next
								// inside point is tried as the first one.
								if(Math.Abs(FirstP)<=0.00001)
								{
									//保存第一个深度值
                                    FirstDepth=pPointsDepth.get_Point(j).Z-pPointsCoalSeamDepth.get_Point(j).Z;
                                    pPoint.Z=FirstDepth;
									// The depth is written into the Z of the point taken from the
									// collection, and the forecast is then run with PointHasZ set
									// so that depth is used.
									FirstP=ExcuteGasPForecast(pPoint,true);
								}
								else
								{
                                    SecondDepth= pPointsDepth.get_Point(j).Z - pPointsCoalSeamDepth.get_Point(j).Z;
                                    pPoint.Z=SecondDepth;
									// A pair is accepted only when the second forecast is nonzero
									// and the two depths differ by more than 1e-5, which keeps the
									// slope's denominator away from zero; otherwise the next point
									// replaces the second sample.
									SecondP=ExcuteGasPForecast(pPoint,true);
									//如果瓦斯为0，或在煤层下
									if(Math.Abs(SecondP)>0.00001 && (Math.Abs(FirstDepth-SecondDepth)>0.00001))
									{
										IsUsed=true;
										break;
									}
								}
							}
						}
					}
					// Leaves the line loop as soon as a usable pair exists, so later lines of this
					// round are not sampled.
					if(IsUsed)
					{
						break;
					}
				}
				if(IsUsed)
				{
					//当前计算有效,退出分隔，不再分割
					break;
				}
				else//分隔有效，不能计算出埋深和瓦斯压力的关系系数，增大分割块数
				{
					//参数初始化
					SecondP=0;
					// A failed round discards both samples, so the finer grid starts its search
					// from scratch.
					FirstP=0;
					FirstDepth=0;
					SecondDepth=0;
					iSplit=iSplit*2;
					//如果一个方向上超过20块，则退出
					if(iSplit>20)
					{
						IsUsed=false;
						break;
					}
				}
			}while(!IsUsed);


			// Slope k and intercept P0 come from the two samples, P0 being the mean of both
			// intercepts. Example: depths 400 and 600 with pressures 1.0 and 2.0 give k = 0.005
			// and P0 = (3 − 1000 × 0.005) / 2 = −1, so GasP 1.5 returns (1.5 + 1) / 0.005 = 500.
			if(IsUsed)
			{
				//计算斜率，将2元一次方程转化为1元一次方程。
				double k=(SecondP-FirstP)/(SecondDepth-FirstDepth);
				//计算出基础瓦斯压力
				double P0=(FirstP+SecondP-(FirstDepth+SecondDepth)*k)/2;
				return (GasP-P0)/k;
			}
			else
			{
				// 0 is returned when no grid up to 16 splits produced a usable pair.
				return 0;
			}
		}
		/// <summary>
		/// 获取当前地质单元中M和基础瓦斯压力
		/// </summary>
		/// <param name="pGeoCellFeature">地质单元对象</param>
		/// <param name="dblGasM">M值</param>
		/// <param name="dblBaseP">基础瓦斯压力值</param>
		/// <returns>True是获取地质单元M和基础瓦斯压力成功</returns>
		public bool GetMAndBaseGasPOfCurrentGeoCell(IFeature pGeoCellFeature,out double dblGasM,out double dblBaseP)
		{
			// Uses the same grid sampling and pair acceptance as GetPointDepthFromPointGasP, but
			// returns the fitted relation instead of inverting it.
			IEnvelope pEnvelop=pGeoCellFeature.ShapeCopy.Envelope;
			int iSplit=1;
			bool IsUsed=false;

			double FirstDepth=0;
			double SecondDepth=0;
			double FirstP=0;
			double SecondP=0;
			do
			{
				double SplitWidth=pEnvelop.Width/(2*iSplit);
				double SplitHeight=pEnvelop.Height/(2*iSplit);
				
				//垂直于X轴切割
				for(int i=0;i<=2*iSplit;i++)
				{
					double mX=pEnvelop.XMin+SplitWidth*i;
					IPointCollection pPointsDepth=GAPCommonUtil.LinkToPointsToHasZPolyline(mX,pEnvelop.YMin,mX,pEnvelop.YMax,SplitHeight,m_pGroundRasterLayer) as IPointCollection;
					IPointCollection pPointsCoalSeamDepth=GAPCommonUtil.LinkToPointsToHasZPolyline(mX,pEnvelop.YMin,mX,pEnvelop.YMax,SplitHeight,m_pCoalSeamRasterLayer) as IPointCollection;
					if(pPointsDepth!=null)
					{
						for(int j=0;j<pPointsDepth.PointCount;j++)
						{
							IPoint pPoint=pPointsDepth.get_Point(j);
							IRelationalOperator pRelOper=pPoint as IRelationalOperator;//当前点是否在当前地质单元内部
							if(pRelOper.Within(pGeoCellFeature.ShapeCopy))
							{
								if(Math.Abs(FirstP)<=0.00001)
								{
									//保存第一个深度值
                                    FirstDepth = pPointsDepth.get_Point(j).Z - pPointsCoalSeamDepth.get_Point(j).Z;
                                    pPoint.Z = FirstDepth;
									FirstP=ExcuteGasPForecast(pPoint,true);
								}
								else
								{
                                    SecondDepth = pPointsDepth.get_Point(j).Z - pPointsCoalSeamDepth.get_Point(j).Z;
                                    pPoint.Z = SecondDepth;
                                    SecondP = ExcuteGasPForecast(pPoint, true);
									//如果瓦斯为0，或在煤层下
									if(Math.Abs(SecondP)>0.00001 && (Math.Abs(FirstDepth-SecondDepth)>0.00001))
									{
										IsUsed=true;
										break;
									}
								}
							}
						}
					}
					if(IsUsed)
					{
						break;
					}
				}
				if(IsUsed)
				{
					//当前计算有效,退出分隔，不再分割
					break;
				}
				else//分隔有效，不能计算出埋深和瓦斯压力的关系系数，增大分割块数
				{
					//参数初始化
					SecondP=0;
					FirstP=0;
					FirstDepth=0;
					SecondDepth=0;
					iSplit=iSplit*2;
					//如果一个方向上超过20块，则退出
					if(iSplit>20)
					{
						IsUsed=false;
						break;
					}
				}
			}while(!IsUsed);


			// dblGasM is the slope per unit depth and dblBaseP the averaged intercept; samples
			// (400, 1.0) and (600, 2.0) give M = 0.005 and base pressure −1.
			if(IsUsed)
			{
				//计算斜率，将2元一次方程转化为1元一次方程。
				dblGasM=(SecondP-FirstP)/(SecondDepth-FirstDepth);
				dblBaseP=(FirstP+SecondP-(FirstDepth+SecondDepth)*dblGasM)/2;
				return true;
			}
			else
			{
				// Both out values are zeroed on failure, so callers must check the return value
				// rather than the outputs.
				dblGasM=0;
				dblBaseP=0;
				return false;
			}
		}
		#region 地质单元中煤与瓦斯突出预测

		//地质单元/单点煤与瓦斯突出预测
		/// <summary>
		/// 计算当前地质单元中预测点的瓦斯压力
		/// </summary>
		/// <param name="pGeoCellFeature">地质单元对象</param>
		/// <param name="dblPointDepth">单元P值埋藏深度</param>
		/// <returns>预测的瓦斯压力p值</returns>
		private double GetFPointP(IFeature pGeoCellFeature,double dblPointDepth)
		{
			//获取当前地质单元中的煤与瓦斯突出预测样本点集
			IArray pSampleFPoints=GetFParaPointsInCurentGeoCell(pGeoCellFeature);
			//判断当前地质单元是否与构造相交
			if(!IsTectonicDisappearInCurentGeocell(pGeoCellFeature))
			{
				//地质单元内没有尖灭
				if(pSampleFPoints.Count>0)
				{
					// Cell with no touch or contain tectonic rows and with reliable samples of its
					// own: the usual sample-based formula is used on those samples.
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pSampleFPoints,
						dblPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}
				else
				{
					//地质单元内没有预测样本
					return GetTectonicNoDisappearNoFParaPointGeoCellP(pGeoCellFeature,dblPointDepth);
				}
			}
			else
			{
				//地质单元内有构造尖灭点
				//判断当前地质单元中构造尖灭与地质单元位置
				if(GetTectonicDisappearGeoCellLocation(pGeoCellFeature)==enumGAPTectonicToGeoCellRelation.enumContain)
				{
					// When the relation is contain, a single own sample is enough for the usual
					// formula; with none, the special tectonic handling looks at related cells.
					if(pSampleFPoints.Count>0)
					{
						return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pSampleFPoints,
							dblPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
					}
					else
					{
						return GetTectonicDisappearNoFParaPointGeoCellP(pGeoCellFeature,pSampleFPoints,dblPointDepth,enumGAPTectonicToGeoCellRelation.enumContain);
					}

				}
				else if(GetTectonicDisappearGeoCellLocation(pGeoCellFeature)==enumGAPTectonicToGeoCellRelation.enumTouch)
				{
					// When the relation is touch, at least two own samples are needed for the
					// usual formula; with one or none, the special handling also draws on related
					// cells.
					if(pSampleFPoints.Count>1)
					{
						return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pSampleFPoints,
							dblPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
					}
					else
					{
						return GetTectonicDisappearNoFParaPointGeoCellP(pGeoCellFeature,pSampleFPoints,dblPointDepth,enumGAPTectonicToGeoCellRelation.enumTouch);
					}
				}
				else
				{
					// Reached when the first row found holds neither touch nor contain, and then 0
					// is returned.
					return 0;
				}
			}

		}
		/// <summary>
		/// 判断当前地质单元是否与构造相交
		/// </summary>
		/// <param name="pGeoCellFeature">当前预测地质单位</param>
		/// <returns>True是相交，否则不相交</returns>
		private bool IsTectonicDisappearInCurentGeocell(IFeature pGeoCellFeature)
		{
			// The cell's OBJECTID is cast to int and concatenated into the SQL text, while the
			// seam code is bound as a parameter.
			int iGeoCellOID=(int)pGeoCellFeature.get_Value(pGeoCellFeature.Fields.FindField("OBJECTID"));
			string sql="Select TectonicOID From "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellTectonicRelationTable)+" Where GeoCellOID="
				+iGeoCellOID+" And CoalSeamCode=@CoalSeamCode"
				+" AND (Relation="+Convert.ToInt32(enumGAPTectonicToGeoCellRelation.enumTouch)+" OR Relation="
				+Convert.ToInt32(enumGAPTectonicToGeoCellRelation.enumContain)+")";
			using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
			{
				conn.Open();
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
				cmd.Parameters.AddWithValue("@CoalSeamCode",m_CoalSeamCode??"");
				System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
				// Any matching row counts, so a single touch or contain row is enough to return
				// true.
				if (dr.Read()==true) 
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// 获取当前地质单元中煤与瓦斯预测点样本集
		/// </summary>
		/// <param name="pGeoCellFeature">预测单元</param>
		/// <returns>煤与瓦斯预测点样本集</returns>
		private IArray GetFParaPointsInCurentGeoCell(IFeature pGeoCellFeature)
		{
			try
			{
				IArray pArray=new ArrayClass();
				// With the cell geometry as query shape and the Contains relation, the search
				// returns sample points lying inside the cell.
				ISpatialFilter pSpatialFilter=new SpatialFilterClass();
				pSpatialFilter.Geometry=pGeoCellFeature.ShapeCopy;
				pSpatialFilter.SpatialRel=esriSpatialRelEnum.esriSpatialRelContains;//仅包含当前地质单元即可
				IFeatureCursor pFeatureCursor=m_pForecastParaPointFeatuerLayer.FeatureClass.Search(pSpatialFilter,false);
				IFeature pFParaPoint=pFeatureCursor.NextFeature();
				// Only samples whose CH4PRESSURE is not null and whose RELIABILITY equals 1 are
				// kept; other rows are skipped without error.
				while(pFParaPoint!=null)
				{
					if(!Convert.IsDBNull(pFParaPoint.get_Value(pFParaPoint.Fields.FindField("CH4PRESSURE"))) 
						&&!Convert.IsDBNull(pFParaPoint.get_Value(pFParaPoint.Fields.FindField("RELIABILITY")))
						&&Convert.ToInt32(pFParaPoint.get_Value(pFParaPoint.Fields.FindField("RELIABILITY")))==1)
					{
						pArray.Add(pFParaPoint);
					}
					pFParaPoint=pFeatureCursor.NextFeature();
				}
				return pArray;
			}
			catch(Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// 计算无构造尖灭且无预测样本点的地质单元的瓦斯压力
		/// </summary>
		/// <param name="pGeoCellFeature">当前地质单元对象</param>
		/// <param name="FPointDepth">当前预测点点深度值</param>
		/// <returns>瓦斯压力预测的值</returns>
		private double GetTectonicNoDisappearNoFParaPointGeoCellP(IFeature pGeoCellFeature,double FPointDepth)
		{
			//计算方法：
				//1.依据地质单元图层的数据
				//2.依据煤层瓦斯预测点数据图层与地质单元关系表的数据，求得
				//3.依据地质单元与地质单元关系表中的数据，求得
				//预测结果：依据欲测地质单元相关的，没有构造尖灭的地质单元中的预测样本点计算欲测地质单
					//元的预测结果。

			ArrayClass pFirstTouchUsedGeoCells=new ArrayClass();//本次查询的地质单元
			// Searches outward from the cell, round by round, for related cells that hold reliable
			// samples. In each round, touch neighbours are tried before contain neighbours, and
			// the first non-empty sample set decides the result.
			pFirstTouchUsedGeoCells.Add(pGeoCellFeature);
			ArrayClass pSecondTouchUsedGeoCells=new ArrayClass();//本次查询的地质单元
			pSecondTouchUsedGeoCells.Add(pGeoCellFeature);
			ArrayClass pFirstContainUsedGeoCells=new ArrayClass();//包含访问过的地质单元
			// Shared visited list: every relation query in this search adds each cell it returns,
			// so a cell is returned at most once and the expansion ends once no unvisited related
			// cells remain.
			pFirstContainUsedGeoCells.Add(pGeoCellFeature);
			ArrayClass pSecondConaintUsedGeoCells=new ArrayClass();//相关地质单元中的预测样本点

			//1.首先进行直接存在关系的地质单元的瓦斯预测点查询
			IArray pFirstTouchUnionGeoCellArray=pFirstTouchUsedGeoCells;
			IArray pSecondTouchUnionGeoCellArray=pSecondTouchUsedGeoCells;
			// Accumulator for samples gathered from touch-related cells; it is the same array
			// object created just above.
			IArray pFirstContainUnionGeoCelArray=pSecondConaintUsedGeoCells;

			// The loop continues while either frontier still holds cells; the first frontier grows
			// through touch relations and the second through contain relations.
			while(pFirstTouchUnionGeoCellArray.Count>0 ||pSecondTouchUnionGeoCellArray.Count>0)
			{
				IArray pTempFirstTouchGeoCells=new ArrayClass();
				IArray pTempSecondTouchGeoCells=new ArrayClass();
				//第一次邻接的地质单元关系
				#region 第一次邻接的地质单元关系
				for(int i=0;i<pFirstTouchUnionGeoCellArray.Count;i++)
				{
					// Only touch neighbours not yet visited come back, and they are marked visited
					// as they are returned.
					IArray pOtherFirstTouchGeoCellArray=GetRelationGeoCellsOfCurentGeoCell(pFirstTouchUnionGeoCellArray.get_Element(i) as IFeature,enumGAPGeoCellToGeoCellRelation.enumTouch,pFirstContainUsedGeoCells);
					//保存当前几何体对象集合
					pTempFirstTouchGeoCells=GAPCommonUtil.UnionTwoArray(pOtherFirstTouchGeoCellArray,pTempFirstTouchGeoCells);
					//查询当前地质单元的预测样本点
					for(int j=0;j<pOtherFirstTouchGeoCellArray.Count;j++)
					{
						IArray pParaPoints=GetFParaPointsInCurentGeoCell(pOtherFirstTouchGeoCellArray.get_Element(j) as IFeature);
						// The array returned by UnionTwoArray is not assigned here, so the
						// accumulator changes only through what that call does to its second
						// argument.
						GAPCommonUtil.UnionTwoArray(pParaPoints,pFirstContainUnionGeoCelArray);
					}
				}
				#endregion

				// Pressure is computed from all samples pooled from the touch neighbours found so
				// far.
				if(pFirstContainUnionGeoCelArray.Count>0)
				{
					//计算瓦斯压力并返回结果
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pFirstContainUnionGeoCelArray,
						FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}
				//第二次关系的地质单元关系
				#region 第二次关系的地质单元关系
				IArray pSecondContainUnionGeoCelArray=new ArrayClass();
				for(int i=0;i<pFirstTouchUnionGeoCellArray.Count;i++)
				{
					// Contain relations of the same frontier cells are tried only after the touch
					// neighbours gave no samples.
					IArray pOtherSecondTouchGeoCellArray=GetRelationGeoCellsOfCurentGeoCell(pFirstTouchUnionGeoCellArray.get_Element(i) as IFeature,enumGAPGeoCellToGeoCellRelation.enumContain,pFirstContainUsedGeoCells);
					//保存当前几何体对象集合
					pTempSecondTouchGeoCells=GAPCommonUtil.UnionTwoArray(pOtherSecondTouchGeoCellArray,pTempSecondTouchGeoCells);
					//取预测样本点最多的地质单元
					for(int j=0;j<pOtherSecondTouchGeoCellArray.Count;j++)
					{
						IArray pParaPoints=GetFParaPointsInCurentGeoCell(pOtherSecondTouchGeoCellArray.get_Element(j) as IFeature);
						// Instead of pooling, only the largest single cell's sample set is kept;
						// on ties the earlier cell wins.
						if(pSecondContainUnionGeoCelArray.Count<pParaPoints.Count)
						{
							pSecondContainUnionGeoCelArray=pParaPoints;
						}
					}
				}
				#endregion
				if(pSecondContainUnionGeoCelArray.Count>0)
				{
					//计算瓦斯压力并返回结果
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pSecondContainUnionGeoCelArray,
						FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}

				#region 2.直接关系的地质单元没有瓦斯预测点的处理
				// In the first round this frontier holds just the start cell, whose touch
				// neighbours are already visited, so nothing new is returned; later rounds hold
				// the cells reached through contain relations.
				for(int i=0;i<pSecondTouchUnionGeoCellArray.Count;i++)
				{
					IArray pOtherFirstTouchGeoCellArray=GetRelationGeoCellsOfCurentGeoCell(pSecondTouchUnionGeoCellArray.get_Element(i) as IFeature,enumGAPGeoCellToGeoCellRelation.enumTouch,pFirstContainUsedGeoCells);
					//保存当前几何体对象集合
					pTempFirstTouchGeoCells=GAPCommonUtil.UnionTwoArray(pOtherFirstTouchGeoCellArray,pTempFirstTouchGeoCells);
					//查询当前地质单元的预测样本点
					for(int j=0;j<pOtherFirstTouchGeoCellArray.Count;j++)
					{
						IArray pParaPoints=GetFParaPointsInCurentGeoCell(pOtherFirstTouchGeoCellArray.get_Element(j) as IFeature);
						GAPCommonUtil.UnionTwoArray(pParaPoints,pFirstContainUnionGeoCelArray);
					}
				}

				if(pFirstContainUnionGeoCelArray.Count>0)
				{
					//计算瓦斯压力并返回结果
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pFirstContainUnionGeoCelArray,
						FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}

				// The best set from the earlier contain search is still held, so a cell found here
				// must have strictly more samples to replace it.
				for(int i=0;i<pSecondTouchUnionGeoCellArray.Count;i++)
				{
					IArray pOtherSecondTouchGeoCellArray=GetRelationGeoCellsOfCurentGeoCell(pSecondTouchUnionGeoCellArray.get_Element(i) as IFeature,enumGAPGeoCellToGeoCellRelation.enumContain,pFirstContainUsedGeoCells);
					//保存当前几何体对象集合
					pTempSecondTouchGeoCells=GAPCommonUtil.UnionTwoArray(pOtherSecondTouchGeoCellArray,pTempSecondTouchGeoCells);
					//取预测样本点最多的地质单元
					for(int j=0;j<pOtherSecondTouchGeoCellArray.Count;j++)
					{
						IArray pParaPoints=GetFParaPointsInCurentGeoCell(pOtherSecondTouchGeoCellArray.get_Element(j) as IFeature);
						if(pSecondContainUnionGeoCelArray.Count<pParaPoints.Count)
						{
							pSecondContainUnionGeoCelArray=pParaPoints;
						}
					}
				}
				if(pSecondContainUnionGeoCelArray.Count>0)
				{
					//计算瓦斯压力并返回结果
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pSecondContainUnionGeoCelArray,
						FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}
				#endregion

				// When no search in the round found samples, the newly found cells become the next
				// frontiers. Once both are empty the default formula applies, e.g. depth 500,
				// regolith depth 200, gradient 0.01 and regolith pressure 0.2 give 300 × 0.01 +
				// 0.2 = 3.2.
				pFirstTouchUnionGeoCellArray=pTempFirstTouchGeoCells;
				pSecondTouchUnionGeoCellArray=pTempSecondTouchGeoCells;
			}
			
			//找不到预测样本点
			//缺省瓦斯
			return (FPointDepth-m_pGAPForecastRuleSettingInfo.GasRegolithDepth)*m_pGAPForecastRuleSettingInfo.DefaultGrads+m_pGAPForecastRuleSettingInfo.GasRegolithPressure;
			
		}
		/// <summary>
		/// 获取与地质单元有直接关系的地质单元集合
		/// </summary>
		/// <param name="pGeoCell">当前地质单元</param>
		/// <param name="enumGtoGRelation">地质单元之间的关系</param>
		/// <param name="pArrayUsedGeoCells">已经使用的地质单元集合</param>
		/// <returns>相关地质单元集合</returns>
		private IArray GetRelationGeoCellsOfCurentGeoCell(IFeature pGeoCell,enumGAPGeoCellToGeoCellRelation enumGtoGRelation,IArray pArrayUsedGeoCells)
		{
			try
			{
				// Returns the cells related to pGeoCell by the given relation for this seam,
				// leaving out OIDs already in pArrayUsedGeoCells and appending each returned
				// feature to that list, so the caller's array is changed.
				int iGeoCellOID=(int)pGeoCell.get_Value(pGeoCell.Fields.FindField("OBJECTID"));

				// The OID and relation code are concatenated into the SQL text; only the seam code
				// is a bound parameter.
				string sql="Select OtherGeoCellOID from "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellRelationTable)+" Where GeoCellOID="+
					iGeoCellOID+" And Relation="+Convert.ToInt32(enumGtoGRelation)+" And CoalSeamCode=@CoalSeamCode";

				IArray pArray=new ArrayClass();
				using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
				{
					conn.Open();
					System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
					cmd.Parameters.AddWithValue("@CoalSeamCode",m_CoalSeamCode??"");
					System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
					while(dr.Read())
					{
						// An OID listed twice in the result rows is returned once, because the
						// first occurrence is added to the used list before the second is read.
						int iOID=dr.GetInt32(0);
						//判断当前地质单元是否已经被查询过
						if(!IsGeoCellUsed(iOID,pArrayUsedGeoCells))
						{
							IFeature pFeature=GAPCommonUtil.GetFeatureByOID(m_pGeoCellFeatureLayer,iOID);
							pArray.Add(pFeature);
							//将当前的地质单元存到已使用的队列中
							pArrayUsedGeoCells.Add(pFeature);
						}
					}
					return pArray;
				}
			}
			catch(System.Exception)
			{
				// Any failure, including a connection error, is turned into null rather than an
				// empty array.
				return null;
			}
		}
		
		/// <summary>
		/// 获取与当前地质单元有指定关系的地质单元
		/// </summary>
		/// <param name="pGeoCell">当前地质单元</param>
		/// <param name="enumGtoGRelation">地质单元之间的关系</param>
		/// <returns>相关地质单元集合</returns>
		private IArray GetRelationGeoCellsOfCurentGeoCell(IFeature pGeoCell,enumGAPGeoCellToGeoCellRelation enumGtoGRelation)
		{
			try
			{
				int iGeoCellOID=(int)pGeoCell.get_Value(pGeoCell.Fields.FindField("OBJECTID"));

				// Unlike the overload above, there is no seam-code filter and no visited check, so
				// every matching row is resolved and returned.
				string sql="Select OtherGeoCellOID from "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellRelationTable)+" Where GeoCellOID="+
					iGeoCellOID+" And Relation="+Convert.ToInt32(enumGtoGRelation);

				IArray pArray=new ArrayClass();
				using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
				{
					conn.Open();
					System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
					System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
					while(dr.Read())
					{
						int iOID=dr.GetInt32(0);
						IFeature pFeature=GAPCommonUtil.GetFeatureByOID(m_pGeoCellFeatureLayer,iOID);
						pArray.Add(pFeature);
					}
					return pArray;
				}
			}
			catch(System.Exception)
			{
				// null on any failure, as in the other overload.
				return null;
			}
		}
		/// <summary>
		/// 判断地质单元是否已经被使用过
		/// </summary>
		/// <param name="pGeoCellFeatureOID">地质单元OID</param>
		/// <param name="pArrayUsedGeoCells">已经使用的地质单元集合</param>
		/// <returns>True时已经使用过,否则未使用</returns>
		private bool IsGeoCellUsed(int pGeoCellFeatureOID,IArray pArrayUsedGeoCells)
		{
			// Linear scan comparing OIDs, so each lookup costs time in proportion to the number of
			// cells already visited.
			for(int i=0;i<pArrayUsedGeoCells.Count;i++)
			{
				
				IFeature pFeature=pArrayUsedGeoCells.get_Element(i) as IFeature;
				if(pFeature.OID==pGeoCellFeatureOID)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 获取构造尖灭与当前选中地质单元的空间位置关系中包含优先级高
		/// </summary>
		/// <param name="pFeature">预测地质单元</param>
		/// <returns>空间位置关系</returns>
		private enumGAPTectonicToGeoCellRelation GetTectonicDisappearGeoCellLocation(IFeature pFeature)
		{
			// A cell can have both touch and contain rows; the query has no ORDER BY, so the
			// relation of whichever row the database returns first is used.
			string sql="Select Relation From "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellTectonicRelationTable)+" Where GeoCellOID="
				+pFeature.OID+" And CoalSeamCode=@CoalSeamCode And (Relation="+Convert.ToInt32(enumGAPTectonicToGeoCellRelation.enumTouch)+" Or Relation ="
				+Convert.ToInt32(enumGAPTectonicToGeoCellRelation.enumContain)+")";
			using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
			{
				conn.Open();
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
				cmd.Parameters.AddWithValue("@CoalSeamCode",m_CoalSeamCode??"");
				System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
				if (dr.Read()==true) 
				{
					// The stored integer is cast straight to the enum, so relation codes in the
					// table must match the enum values.
					enumGAPTectonicToGeoCellRelation enumTtoG=(enumGAPTectonicToGeoCellRelation)dr.GetInt32(0);
					return enumTtoG;
				}
				// enumNone is returned when the cell has no touch or contain rows for this seam.
				return enumGAPTectonicToGeoCellRelation.enumNone;
			}
		}
		/// <summary>
		/// 获取与构造尖灭点相关的地质单元
		/// </summary>
		/// <param name="pGeoCellFeature">当前预测地质单元</param>
		/// <param name="enumTtoG">构造尖灭与地质单元几何关系</param>
		/// <returns>构造尖灭与地质单元相关的地质单元集合</returns>
		private IArray GetTectonicDisappearGeoCellTouchGeoCells(IFeature pGeoCellFeature,enumGAPTectonicToGeoCellRelation enumTtoG)
		{
			//获得当前地质单元包含和相交的构造尖灭
			IArray pArrayTectonicFeatures=GetTectonicsDisappearInCurrentGeoCell(pGeoCellFeature,enumTtoG);
			//pArrayTectonicFeatures只有一个元素
			IFeature pTecFeature=pArrayTectonicFeatures.get_Element(0) as IFeature;
			//获取与尖灭点相交和构建尖灭相交的地质单元
			IArray pTecTouchGeoCells=GetTectonicTouchGeoCells(pTecFeature);
			//获取与当前地质单元相关的地质单元
			IArray pCurrentGeoCellTouchGeoCells=GetRelationGeoCellsOfCurentGeoCell(pGeoCellFeature,enumGAPGeoCellToGeoCellRelation.enumContain);
			//创建结果数组
			IArray pArrayFinalGeoCells=new ArrayClass();
			//来取两个数组的交集=构造尖灭相关地质单元与当前地质单元相关地质单元的一部分
			for(int i=0;i<pTecTouchGeoCells.Count;i++)
			{
				// Only the first tectonic feature of the given relation in the cell is used. The
				// result is the OID intersection of cells linked to that feature with relation
				// enumNone and cells contain-related to the current cell, found by a nested scan;
				// a cell listed twice in the second list is added twice.
				IFeature pTecTouchGeoCell=pTecTouchGeoCells.get_Element(i) as IFeature;
				for(int j=0;j<pCurrentGeoCellTouchGeoCells.Count;j++)
				{
					IFeature pCurTouchGeoCell=pCurrentGeoCellTouchGeoCells.get_Element(j) as IFeature;
					if(pTecTouchGeoCell.OID==pCurTouchGeoCell.OID)
					{
						pArrayFinalGeoCells.Add(pTecTouchGeoCell);
					}
				}
			}
			return pArrayFinalGeoCells;
			
		}
		/// <summary>
		/// 获取一个构造尖灭点相关的地质单元
		/// </summary>
		/// <param name="pTectonicFeature">构造尖灭</param>
		/// <returns>相关地质单元集合</returns>
		private IArray GetTectonicTouchGeoCells(IFeature pTectonicFeature)
		{
			// Finds cells recorded against the tectonic feature with relation enumNone for this
			// seam.
			string sql=" Select GeoCellOID from "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellTectonicRelationTable)+" Where TectonicOID="
				+pTectonicFeature.OID+" And Relation="+Convert.ToInt32(enumGAPTectonicToGeoCellRelation.enumNone)+" And CoalSeamCode=@CoalSeamCode";
			IArray pArray=new ArrayClass();
			using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
			{
				conn.Open();
				System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
				cmd.Parameters.AddWithValue("@CoalSeamCode",m_CoalSeamCode??"");
				System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
				while (dr.Read()) 
				{
					int iOID=dr.GetInt32(0);
					IFeature pFeature=GAPCommonUtil.GetFeatureByOID(m_pGeoCellFeatureLayer,iOID);
					// OIDs that don't resolve to a cell feature are skipped.
					if(pFeature!=null)
					{
						pArray.Add(pFeature);
					}
				}	
			}
			return pArray;
		}

		/// <summary>
		/// 获取在当前地质单元内指定空间关系的构造尖灭
		/// </summary>
		/// <param name="pGeoCellFeature">地质单元对象</param>
		/// <param name="enumTtoGRelation">构造尖灭和地质单元的空间关系</param>
		/// <returns>构造尖灭数组</returns>
		private IArray GetTectonicsDisappearInCurrentGeoCell(IFeature pGeoCellFeature,enumGAPTectonicToGeoCellRelation enumTtoGRelation)
		{
			// The tectonic OIDs come from the same cell–tectonic relation table, filtered by cell,
			// seam and the given relation, and are resolved against the tectonic layer.
			string sql=" Select TectonicOID From "+ZipName.ZipClassName.GetLayerFullName(ZipName.EnumLayerName.enumGAPGeoCellTectonicRelationTable)+" Where GeoCellOID="
				+pGeoCellFeature.OID+" And CoalSeamCode=@CoalSeamCode And Relation="+Convert.ToInt32(enumTtoGRelation);
			IArray pArray=new ArrayClass();
				using(System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SystemConfig.TELVOZOBaseConfig.Instance.TELVOZOSdeDBConnString))
				{
					conn.Open();
					System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql,conn);
					cmd.Parameters.AddWithValue("@CoalSeamCode",m_CoalSeamCode??"");
					System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
					while(dr.Read())
					{
						int iOID=dr.GetInt32(0);
						IFeature pFeature=GAPCommonUtil.GetFeatureByOID(m_pTectonicFeatureLayer,iOID);
						pArray.Add(pFeature);
					}
				}
			return pArray;
		}
		/// <summary>
		/// 用于处理预测地质单元内存在构造尖灭，且预测点不足的问题
		/// </summary>
		/// <param name="pGeoCellFeature">预测单元</param>
		/// <param name="pArrayFParaPointsGeoCell">预测单元内的预测点</param>
		/// <param name="FPointDepth">预测点深度</param>
		/// <param name="enumTtoG">构造尖灭的空间位置情况</param>
		/// <returns>预测的瓦斯值</returns>
		private double GetTectonicDisappearNoFParaPointGeoCellP(IFeature pGeoCellFeature,IArray pArrayFParaPointsGeoCell,
			double FPointDepth,enumGAPTectonicToGeoCellRelation enumTtoG)
		{
			//获取与构造尖灭相关的地质单元
			IArray pTecTouchGeoCells=GetTectonicDisappearGeoCellTouchGeoCells(pGeoCellFeature,enumTtoG);
			//相关地质单元的预测点集
			IArray pPerTouchList=new ArrayClass();
			// All reliable samples of the tectonic-related cells are pooled into one list.
			for(int i=0;i<pTecTouchGeoCells.Count;i++)
			{
				IArray pParaPoints=GetFParaPointsInCurentGeoCell(pTecTouchGeoCells.get_Element(i) as IFeature);
				pPerTouchList=GAPCommonUtil.UnionTwoArray(pPerTouchList,pParaPoints);
			}

			//判断构造尖灭的空间位置属性
			if(enumTtoG==enumGAPTectonicToGeoCellRelation.enumContain)
			{
				// Contain case: one pooled sample uses the usual formula, several use a
				// least-squares fit of pressure against raster-derived depth, and none restart
				// GetFPointP on the first related cell.
				if(pPerTouchList.Count==1)
				{
					//计算瓦斯压力并返回结果
					return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,
						pPerTouchList,FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
				}
				else if (pPerTouchList.Count>1)
				{
					//由预测点集，计算瓦斯压力
					double[] dblDepth=new double[pPerTouchList.Count];
					double[] dblpressure=new double[pPerTouchList.Count];
					for(int i=0;i<pPerTouchList.Count;i++)
					{
						IFeature pFeature=pPerTouchList.get_Element(i) as IFeature;
                        dblDepth[i] = SpatialOpUtil.GetPointDepth(pFeature.ShapeCopy as IPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
						// Pressure is read from the ch4Pressure field and unboxed as double, with
						// the depth taken from the rasters at the sample's location.
						dblpressure[i]=(double)pFeature.get_Value(pFeature.Fields.FindField("ch4Pressure"));

					}
					return GasPCalculateUtil.LeastSquaresP(dblpressure,dblDepth,FPointDepth,pPerTouchList.Count);
				}
				else
				{
					//按照普通计算公式进行
					return GetFPointP(pTecTouchGeoCells.get_Element(0) as IFeature,FPointDepth);
				}
			}
			else if(enumTtoG==enumGAPTectonicToGeoCellRelation.enumTouch)
			{
				// Touch case, split by the cell's own sample count; GetFPointP only takes this
				// path when the cell holds at most one sample.
				if(pArrayFParaPointsGeoCell.Count==0)
				{
					if(pPerTouchList.Count==1)
					{
						//计算瓦斯压力并返回结果
						return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pPerTouchList,FPointDepth,
							m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
					}
					else if(pPerTouchList.Count>1)
					{
						// With no own sample and several pooled ones, pressures and raster depths
						// go to the deep-pressure routine for tectonic cells.
						double[] dblDepth=new double[pPerTouchList.Count];
						double[] dblpressure=new double[pPerTouchList.Count];
						for(int i=0;i<pPerTouchList.Count;i++)
						{
							IFeature pFeature=pPerTouchList.get_Element(i) as IFeature;
                            dblDepth[i] = SpatialOpUtil.GetPointDepth(pFeature.ShapeCopy as IPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
							dblpressure[i]=(double)pFeature.get_Value(pFeature.Fields.FindField("ch4Pressure"));
						}
						return GasPCalculateUtil.GetTectonicDisappearGeoCellDeepP(dblpressure,dblDepth,FPointDepth,pPerTouchList.Count);
					}
					else
					{
						//按照普通计算公式进行
						return GetFPointP(pTecTouchGeoCells.get_Element(0) as IFeature,FPointDepth);
					}
				}
				else if(pArrayFParaPointsGeoCell.Count==1)
				{
					// One own sample and no pooled samples: the usual formula is used on the
					// cell's own sample alone.
					if(pPerTouchList.Count==0)
					{
						//计算瓦斯压力并返回结果
						return GasPCalculateUtil.GetTectonicNoDisappearGeoCellP(m_pCoalSeamRasterLayer,m_pGroundRasterLayer,pArrayFParaPointsGeoCell,
							FPointDepth,m_pGAPForecastRuleSettingInfo.GasRegolithDepth);
					}
					else if(pPerTouchList.Count>0)
					{
						// The arrays have one extra slot that this loop leaves at 0; the count
						// passed is pPerTouchList.Count, and the cell's own sample goes in as
						// separate pressure and depth arguments.
						double[] dblDepth=new double[pPerTouchList.Count+1];
						double[] dblpressure=new double[pPerTouchList.Count+1];
						for(int i=0;i<pPerTouchList.Count;i++)
						{
							IFeature pFeature=pPerTouchList.get_Element(i) as IFeature;
                            dblDepth[i] = SpatialOpUtil.GetPointDepth(pFeature.ShapeCopy as IPoint, m_pGroundRasterLayer, m_pCoalSeamRasterLayer);
							dblpressure[i]=(double)pFeature.get_Value(pFeature.Fields.FindField("ch4Pressure"));
						}
						// The cell's single own sample supplies the extra pressure from
						// ch4Pressure and a depth taken from the rasters at its location.
						IFeature pFeature2=pArrayFParaPointsGeoCell.get_Element(0) as IFeature;
						double pointdepth=SpatialOpUtil.GetPointDepth(pFeature2.ShapeCopy as IPoint,m_pGroundRasterLayer,m_pCoalSeamRasterLayer);
						return GasPCalculateUtil.GetTectonicDisappearGeoCellDeepP(dblpressure,dblDepth,FPointDepth,
							pPerTouchList.Count,(double)pFeature2.get_Value(pFeature2.Fields.FindField("ch4Pressure")),pointdepth);
					}
					else
					{
						//不可能出现这种情况
						return 0;
					}
				}
				else
				{
					//不可能出现这种情况
					return 0;
				}
			}
			else
			{
				// 0 for any relation other than contain or touch.
				return 0;
			}
		}
		#endregion
	}
}
