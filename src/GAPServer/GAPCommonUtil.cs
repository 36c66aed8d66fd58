/*
 * Static helpers for server-side map analysis. They fetch features by object ID or near a point,
 * delete features matching a where clause, and run a save inside an edit session on
 * ServerMapEntity's workspace. They also build straight polylines whose Z values come from a
 * raster surface, and clean up polygons. The Z-line overloads chain three steps:
 * LinkToPointsToPolyline (or a polyline from the two given points), then DensifyPolyline, then
 * SetPolylineZ. The only shared state is the ServerMapEntity singleton, which SaveInEditSession
 * reads.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Analyst3D;
using IXVOTEC.TELVOZO.ServerCommon;
namespace IXVOTEC.TELVOZO.GAPServer
{
    public class GAPCommonUtil
    {
        /// <summary>
        /// 自定义比较double数据的浮点数
        /// </summary>
        public const double BLUR_EQUAL = 0.00001; 
        /// <summary>
        /// 获取图层从featureLayer中按照OID找到的Feature
        /// </summary>
        /// <param name="pFeatureLayer">要素图层</param>
        /// <param name="OID">要素的OBJECTID</param>
        /// <returns>找到的要素，未找到时为null</returns>
        public static IFeature GetFeatureByOID(IFeatureLayer pFeatureLayer,int OID)
        {
            // The field name is fixed as OBJECTID, so OID 42 gives the clause "OBJECTID=42" and
            // the feature class must have a field by that exact name.
            string strWhere = string.Format("{0}={1}", "OBJECTID", OID);//按OID构造过滤条件
            //构造过滤器
            IQueryFilter pQueryFilter = new QueryFilterClass();
            pQueryFilter.WhereClause = strWhere;
            //查询游标
            IFeatureCursor pFeatureCursor = pFeatureLayer.FeatureClass.Search(pQueryFilter, false);
            // Only the first match is read; any further rows the clause matches are ignored.
            IFeature pFeature = pFeatureCursor.NextFeature();
            if (null != pFeature)
            {
                return pFeature;
            }
            else
            {
                return null;
            }

        }
        public static double GetTwoPointDistance(IPoint pPoint1, IPoint pPoint2)
        {
            // Planar distance from X and Y only, so Z is ignored; for example (0,0) and (3,4) give
            // 5.
            return System.Math.Sqrt((pPoint1.X - pPoint2.X) * (pPoint1.X - pPoint2.X) + (pPoint1.Y - pPoint2.Y) * (pPoint1.Y - pPoint2.Y));
        }
        public static IArray UnionTwoArray(IArray arrayA, IArray arrayB)
        {
            // A new array holds every element of arrayA followed by every element of arrayB;
            // duplicates are kept and neither input is changed.
            IArray pArray = new ESRI.ArcGIS.esriSystem.ArrayClass();
            for (int i = 0; i < arrayA.Count; i++)
            {
                pArray.Add(arrayA.get_Element(i));
            }
            for (int i = 0; i < arrayB.Count; i++)
            {
                pArray.Add(arrayB.get_Element(i));
            }
            return pArray;
        }
        public static void DeleteFeatuerFormFeatureClassByFilter(IFeatureLayer pFeatureLayer, string strFilter)
        {
            try
            {
                //要素集合
                IFeatureClass pFeatureClass = pFeatureLayer.FeatureClass;
                //构造过滤器
                IQueryFilter pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = strFilter;
                //查询游标
                IFeatureCursor pFeatureCursor = pFeatureClass.Search(pQueryFilter, false);
                // Each matched feature is deleted on its own through Feature.Delete while the same
                // cursor keeps advancing.
                IFeature pFeature = pFeatureCursor.NextFeature();
                while (null != pFeature)
                {
                    pFeature.Delete();
                    pFeature = pFeatureCursor.NextFeature();
                }
            }
            catch (Exception e)
            {
                // The rethrow keeps the original exception, so failures still reach the caller.
                throw;
            }
        }
        /// <summary>
        /// 在服务端工作空间的编辑会话中执行保存：不在编辑中时开始编辑，保存后结束编辑并发布版本，
        /// 出错时放弃本次编辑；已在编辑中时只执行保存，只结束本方法开始的编辑
        /// </summary>
        /// <param name="pSave">保存操作</param>
        public static void SaveInEditSession(Action pSave)
        {
            // If the workspace does not support IWorkspaceEdit, the cast gives null and the next
            // line throws.
            IWorkspaceEdit pWorkspaceEdit = ServerMapEntity.Instance.CurWorkSpace as IWorkspaceEdit;
            // True only when this call opens the session; when a session is already open, only
            // pSave runs and the caller keeps control of starting, stopping and posting.
            bool IsStartEditing = !pWorkspaceEdit.IsBeingEdited();
            if (IsStartEditing)
            {
                // Editing starts without undo/redo, then one edit operation wraps everything pSave
                // does.
                pWorkspaceEdit.StartEditing(false);
                pWorkspaceEdit.StartEditOperation();
            }
            try
            {
                pSave();
            }
            catch
            {
                // Only a session this method opened is aborted and stopped without saving; an
                // outer session is left for its owner to handle.
                if (IsStartEditing)//出错时放弃本次编辑
                {
                    pWorkspaceEdit.AbortEditOperation();
                    pWorkspaceEdit.StopEditing(false);
                }
                throw;
            }
            if (IsStartEditing)
            {
                // The order matters: the edit operation closes first, the version is posted while
                // editing is still active, and only then does editing stop with the edits saved.
                pWorkspaceEdit.StopEditOperation();
                ServerMapEntity.Instance.PostVersion();
                pWorkspaceEdit.StopEditing(true);
            }
        }
        /// <summary>
        /// 通过两个点生成一条线（直线）
        /// </summary>
        /// <param name="StartX"></param>
        /// <param name="StartY"></param>
        /// <param name="EndX"></param>
        /// <param name="EndY"></param>
        /// <returns></returns>
        public static IPolyline LinkToPointsToPolyline(double StartX, double StartY, double EndX, double EndY)
        {
            // The end point gets its own new PointClass instead of reusing the start point's
            // object, so FromPoint and ToPoint are distinct objects.
            IPoint pStartPoint = new PointClass();
            pStartPoint.X = StartX;
            pStartPoint.Y = StartY;
            IPolyline pPolyLine = new PolylineClass();
            pPolyLine.FromPoint = pStartPoint;

            pStartPoint = new PointClass();
            pStartPoint.X = EndX;
            pStartPoint.Y = EndY;
            pPolyLine.ToPoint = pStartPoint;

            return pPolyLine;
        }
        /// <summary>
        /// 根据指定间距加厚polyline
        /// </summary>
        /// <param name="pPolyline">待加厚的polyline</param>
        /// <param name="Space">间距间距予以polyline的投影坐标系有关</param>
        /// <returns></returns>
        public static IPolyline DensifyPolyline(IPolyline pPolyline, double Space)
        {
            // Densify changes the passed polyline in place, and the returned polyline is the same
            // object as the argument.
            IPolycurve polyCurve = (IPolycurve)pPolyline;
            //第一个参数为加密间隔，第二个参数为最大偏差
            polyCurve.Densify(Space, 200);
            return polyCurve as IPolyline;

        }
        public static IPolyline SetPolylineZ(IPolyline pPolyline,IRasterLayer pRasterLayer)
        {
            IRasterSurface pRasterSurface;
            ISurface pSurface;
            IGeometry pOutGeometry;

            //设置栅格数据
            pRasterSurface = new RasterSurfaceClass();
            // Band index 0 makes the surface read the raster's first band.
            pRasterSurface.PutRaster(pRasterLayer.Raster, 0);
            pSurface = (ISurface)pRasterSurface;
            // The object assigned here is replaced by the out result of InterpolateShapeVertices.
            pOutGeometry = new PolylineClass() as IGeometry;
            // Z is interpolated at each vertex, so densifying first gives one height sample every
            // Space units along the line instead of only at the two ends.
            pSurface.InterpolateShapeVertices(pPolyline, out pOutGeometry);

            return pOutGeometry as IPolyline;

        }
        /// <summary>
        /// 根据点，建立带Z值的polyline
        /// </summary>
        /// <param name="StartX"></param>
        /// <param name="StartY"></param>
        /// <param name="EndX"></param>
        /// <param name="EndY"></param>
        /// <param name="Space"></param>
        /// <param name="pRasterLayer">原始地面高程数据</param>
        /// <returns></returns>
        public static IPolyline LinkToPointsToHasZPolyline(double StartX, double StartY, double EndX, double EndY, double Space,IRasterLayer pRasterLayer)
        {
            // A straight two-point line is densified so the raster can supply heights along it.
            IPolyline pOriginPolyline = LinkToPointsToPolyline(StartX, StartY, EndX, EndY);
            IPolyline pDensifiedPoly = DensifyPolyline(pOriginPolyline, Space);
            return SetPolylineZ(pDensifiedPoly, pRasterLayer);
        }
        /// <summary>
        /// 通过两个点生成一条带Z值的线（直线）
        /// </summary>
        /// <param name="pPointFrom"></param>
        /// <param name="pPointTo"></param>
        /// <param name="Space"></param>
        /// <param name="pRasterLayer"></param>
        /// <returns></returns> 
        public static IPolyline LinkToPointsToHasZPolyline(IPoint pPointFrom, IPoint pPointTo, double Space, IRasterLayer pRasterLayer)
        {
            // Same pipeline as the coordinate overload, but the line is built directly from the
            // two given points.
            IPolyline pOriginPolyline=new PolylineClass();
            pOriginPolyline.FromPoint=pPointFrom;
            pOriginPolyline.ToPoint=pPointTo;
            IPolyline pDensifiedPoly = DensifyPolyline(pOriginPolyline, Space);
            return SetPolylineZ(pDensifiedPoly, pRasterLayer);
        }
        /// <summary>
        /// 获取Z值
        /// </summary>
        /// <param name="pRasterLayer"></param>
        /// <param name="pPoint"></param>
        public static double GetRasterZ(IRasterLayer pRasterLayer, IPoint pPoint)
        {
            // A new raster surface is built on every call, so sampling many points repeats this
            // setup each time.
            IRaster pRaster = pRasterLayer.Raster;
            IRasterSurface pRasterSurface;
            ISurface pSurface;

            //设置栅格数据
            pRasterSurface = new RasterSurfaceClass();
            pRasterSurface.PutRaster(pRaster, 0);
            pSurface = (ISurface)pRasterSurface;

            return pSurface.get_Z(pPoint.X, pPoint.Y);
            

        }
        /// <summary>
        /// 将Polygon设置为拓扑合法的多边形
        /// </summary>
        /// <param name="pPolygon"></param>
        public static void MakePolygonTopoValid(IPolygon pPolygon)
        {
            // Steps run in this order: close the ring, fix its orientation, flatten Z to 0, then
            // simplify.
            if (!pPolygon.IsClosed)
            {
                pPolygon.Close();
            }

            IArea pArea = (IArea)pPolygon;
            // ArcObjects reports a negative area for a ring with counterclockwise orientation;
            // reversing it makes the area positive.
            if (pArea.Area<0)
            {
                pPolygon.ReverseOrientation();
            }

            // The polygon becomes Z-aware and every vertex gets Z 0.
            IZAware pZAware = (IZAware)pPolygon;
            pZAware.ZAware = true;
            IZ pZ = (IZ)pPolygon;
            pZ.SetConstantZ(0);

            ITopologicalOperator2 pTopologicalOperator2 = (ITopologicalOperator2)pPolygon;
            // Clearing IsKnownSimple forces Simplify to run its checks instead of trusting a
            // cached simple flag.
            pTopologicalOperator2.IsKnownSimple = false;
            pTopologicalOperator2.Simplify();
            pPolygon.SimplifyPreserveFromTo();
        }
        /// <summary>
        /// 将封闭的线转换为面
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <returns></returns>
        public static IPolygon ConvertClosedPolylineToPolygon(IPolyline pPolyline)
        {

            try
            {
                // The envelope diagonal must be over 200 map units; for example, a 120 by 160
                // envelope has a diagonal of exactly 200 and returns null, while 150 by 200 gives
                // 250 and goes on.
                if (Math.Sqrt(pPolyline.Envelope.Height * pPolyline.Envelope.Height + pPolyline.Envelope.Width * pPolyline.Envelope.Width) <= 200)
                {
                    return null;
                }
                IPointCollection pSEPoints = (IPointCollection)pPolyline;

                // Only X and Y are copied into new points, so the polygon shares no point objects
                // with the polyline and takes no Z or M from it.
                IPointCollection pPointCol = new PolygonClass();
                for (int i = 0; i < pSEPoints.PointCount; i++)
                {
                    // Passing Missing.Value for the before and after arguments appends each point
                    // at the end of the collection.
                    object misValue = System.Reflection.Missing.Value;
                    IPoint pPoint = pSEPoints.get_Point(i);
                    IPoint pTempPoint = new PointClass();
                    pTempPoint.PutCoords(pPoint.X, pPoint.Y);
                    pPointCol.AddPoint(pTempPoint, ref misValue, ref misValue);
                }
                // The polygon is made valid before Smooth and checked again after it, because
                // smoothing rebuilds the boundary.
                MakePolygonTopoValid(pPointCol as IPolygon);
                IPolygon pPolygon = pPointCol as IPolygon;
                pPolygon.Smooth(50);
                MakePolygonTopoValid(pPolygon);

                return pPolygon;
            }
            catch (Exception e)
            {
                // Any exception also gives null, so callers cannot tell a failure from an envelope
                // that was too small.
                return null;
            }
        }
        /// <summary>
        /// 从FeatureLayer中查找点周围搜索范围内的第一个要素
        /// </summary>
        /// <param name="SearchDist"></param>
        /// <param name="pPoint"></param>
        /// <param name="pFeaturelayer"></param>
        /// <returns></returns>
        public static IFeature FindFeatureFromFeatureLayer(double SearchDist,IPoint pPoint,IFeatureLayer pFeaturelayer)
        {
            try
            {
                // The point's envelope is grown by SearchDist to make a search box around the
                // point.
                IEnvelope pEnvelope = pPoint.Envelope;
                pEnvelope.Expand(SearchDist, SearchDist, false);

                ISpatialFilter pFilter = new SpatialFilterClass();
                pFilter.Geometry = pEnvelope;
                // The match is by intersection with the box, not by true distance, and the first
                // feature the cursor returns is taken, which need not be the nearest.
                pFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

                IFeatureCursor pFeatureCursor = pFeaturelayer.FeatureClass.Search(pFilter, false);
                IFeature searchFeature = pFeatureCursor.NextFeature();
                return searchFeature;

            }
            catch (Exception e)
            {
                // Errors during the search return null, the same result as finding no feature.
                return null;
            }
        }
    }
}
