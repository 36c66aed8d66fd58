/*
 * Turns node values into isolines. CreateIsoLines builds the list of isoline values, then fills
 * the working grid either from a given node grid (LoadGrid) or by inverse-distance interpolation
 * of scattered nodes (InterpolateGrid). For each value, TraceIsoValue cuts cells into segments,
 * chains them through shared edge numbers and converts the chains to points, which become
 * polylines that may then be clipped. The grid fields written by AllocGrid are read by
 * TraceIsoValue, EdgeID and EdgePoint, so a grid must be loaded before tracing, and every
 * CreateIsoLines call replaces both the grid and ResultInfo.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace IXVOTEC.TELVOZO.IsolineBuilder
{
    /// <summary>
    /// 格网等值线生成器：在节点格网（或由离散节点反距离加权插值得到的格网）上
    /// 用 marching squares 追踪每个等值线值的等值线
    /// </summary>
    public class RasterIsolineCreator
    {
        private const int IdwNearCount = 12;           //反距离加权取最近的节点数（同 ArcGIS IDW 的缺省）

        private RasterIsolineCreateInfo m_pCreateInfo = null;
        //宿主只作保留：不回调其 DrawPoint/DrawText（会在服务端地图中堆积图形），也无需 CalcNodeValue
        private ICreateIsolineHost m_pHost = null;
        /// <summary>
        /// Replaced by a new list on every CreateIsoLines call, so a reference taken earlier keeps
        /// the previous results.
        /// </summary>
        private SortedList<double, List<IsolineResultInfo>> m_ResultInfo = new SortedList<double, List<IsolineResultInfo>>();

        //当前追踪的格网：[i, j]，i 沿X，j 沿Y
        private int m_nX, m_nY;
        private double[,] m_X, m_Y, m_V;
        private bool[,] m_Valid;

        public RasterIsolineCreator(RasterIsolineCreateInfo pCreateInfo, ICreateIsolineHost pHost)
        {
            m_pCreateInfo = pCreateInfo;
            m_pHost = pHost;
        }

        /// <summary>
        /// 生成结果：每个等值线值一个键（没有等值线时列表为空）
        /// </summary>
        public SortedList<double, List<IsolineResultInfo>> ResultInfo
        {
            get { return m_ResultInfo; }
        }

        /// <summary>
        /// 生成等值线
        /// </summary>
        /// <param name="info">创建参数（为 null 时用构造时的参数）</param>
        /// <param name="IsNeedClip">是否用裁剪多边形裁剪等值线</param>
        /// <returns>已执行时为 true</returns>
        public bool CreateIsoLines(RasterIsolineCreateInfo info, bool IsNeedClip)
        {
            if (info == null) info = m_pCreateInfo;
            if (info == null) return false;
            // The chosen parameters are kept, so a later call with null repeats this run.
            m_pCreateInfo = info;

            m_ResultInfo = new SortedList<double, List<IsolineResultInfo>>();
            List<double> lstIsoValues = GetIsoValues(info.IsoValueFrom, info.IsoValueTo, info.IsoValueInterval);
            foreach (double dIsoValue in lstIsoValues)
            {
                // Keys are added before tracing so that values with no line still appear with an
                // empty list; the guard stops SortedList.Add from throwing when two computed
                // values coincide.
                if (!m_ResultInfo.ContainsKey(dIsoValue)) m_ResultInfo.Add(dIsoValue, new List<IsolineResultInfo>());
            }

            bool bHasGrid = info.GridNodes != null ? LoadGrid(info.GridNodes) : InterpolateGrid(info);
            // A missing grid, or one with fewer than two nodes along either axis, still counts as
            // executed.
            if (!bHasGrid) return true;//无可追踪的数据，各值的列表为空

            IPolygon pClipPolygon = (IsNeedClip && info.ClipPolygon != null && !info.ClipPolygon.IsEmpty) ? info.ClipPolygon : null;
            foreach (double dIsoValue in m_ResultInfo.Keys)
            {
                List<IsolineResultInfo> lstResult = m_ResultInfo[dIsoValue];
                foreach (List<double[]> lstPoints in TraceIsoValue(dIsoValue))
                {
                    IPolyline pLine = CreatePolyline(lstPoints, info.PointLayerSpatialRefrence);
                    if (pClipPolygon != null)
                    {
                        // Intersecting in one dimension keeps only the parts of the line inside
                        // the polygon, which may be several pieces in one polyline or nothing at
                        // all.
                        pLine = (pLine as ITopologicalOperator).Intersect(pClipPolygon, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
                        if (pLine == null || pLine.IsEmpty) continue;
                        pLine.SpatialReference = info.PointLayerSpatialRefrence;
                    }
                    lstResult.Add(new IsolineResultInfo(dIsoValue, pLine));
                }
            }
            return true;
        }

        /// <summary>
        /// 等值线值：From + k*Interval（k=0,1,...）直至 To；间距不大于0时只取 From 与 To
        /// </summary>
        private static List<double> GetIsoValues(double dFrom, double dTo, double dInterval)
        {
            List<double> lstValues = new List<double>();
            if (double.IsNaN(dFrom) || double.IsNaN(dTo)) return lstValues;
            // The negated test also catches a NaN interval; for example, From 2, To 5, Interval 0
            // gives 2 and 5.
            if (!(dInterval > 0) || double.IsInfinity(dInterval))
            {
                lstValues.Add(dFrom);
                if (dTo != dFrom) lstValues.Add(dTo);
                return lstValues;
            }
            // The tolerance absorbs accumulated rounding. With From 0, To 0.3 and Interval 0.1, k
            // = 3 gives 0.30000000000000004, which is within 1e-7 of To and is stored as 0.3
            // itself.
            double dTolerance = dInterval * 1e-6;
            for (int k = 0; ; k++)
            {
                double dValue = dFrom + k * dInterval;
                if (dValue > dTo + dTolerance) break;
                if (Math.Abs(dValue - dTo) <= dTolerance) dValue = dTo;//末值取 To 本身，便于按键取用
                lstValues.Add(dValue);
            }
            return lstValues;
        }

        /// <summary>
        /// 取节点格网：非空、有效且值为数值的节点参与追踪，坐标取各节点自身坐标
        /// </summary>
        private bool LoadGrid(GridDataNodeValueInfo[,] pGrid)
        {
            AllocGrid(pGrid.GetLength(0), pGrid.GetLength(1));
            for (int i = 0; i < m_nX; i++)
            {
                for (int j = 0; j < m_nY; j++)
                {
                    GridDataNodeValueInfo pNode = pGrid[i, j];
                    // A null entry keeps zero coordinates and the false validity flag from
                    // AllocGrid, so no cell touching it is traced.
                    if (pNode == null) continue;
                    // Each node keeps its own coordinates, so the grid need not be regular;
                    // crossings are interpolated between the actual node positions.
                    m_X[i, j] = pNode.X;
                    m_Y[i, j] = pNode.Y;
                    m_V[i, j] = pNode.Value;
                    m_Valid[i, j] = pNode.IsValid && !double.IsNaN(pNode.Value) && !double.IsInfinity(pNode.Value);
                }
            }
            return m_nX > 1 && m_nY > 1;
        }

        /// <summary>
        /// 离散节点插值：在节点范围上按 SrcNodeSpace 建规则格网，节点值取最近若干有效节点的反距离平方加权
        /// </summary>
        private bool InterpolateGrid(RasterIsolineCreateInfo info)
        {
            List<IsoNodeValueBaseInfo> lstSrc = new List<IsoNodeValueBaseInfo>();
            if (info.SrcNodes != null)
            {
                foreach (IsoNodeValueBaseInfo pNode in info.SrcNodes)
                {
                    // Only valid, finite source values take part; a node with IsValid false is
                    // ignored even when its value is a number.
                    if (pNode != null && pNode.IsValid && !double.IsNaN(pNode.Value) && !double.IsInfinity(pNode.Value)) lstSrc.Add(pNode);
                }
            }
            if (lstSrc.Count == 0) return false;

            double dXMin, dYMin, dXMax, dYMax;
            IEnvelope pEnvelope = info.NodesEnvelope;
            if (pEnvelope != null && pEnvelope.XMax - pEnvelope.XMin > 0 && pEnvelope.YMax - pEnvelope.YMin > 0)
            {
                dXMin = pEnvelope.XMin; dYMin = pEnvelope.YMin; dXMax = pEnvelope.XMax; dYMax = pEnvelope.YMax;
            }
            else//范围无效时取有效节点的外接矩形
            {
                dXMin = dYMin = double.MaxValue; dXMax = dYMax = double.MinValue;
                foreach (IsoNodeValueBaseInfo pNode in lstSrc)
                {
                    dXMin = Math.Min(dXMin, pNode.X); dXMax = Math.Max(dXMax, pNode.X);
                    dYMin = Math.Min(dYMin, pNode.Y); dYMax = Math.Max(dYMax, pNode.Y);
                }
            }
            double dWidth = dXMax - dXMin, dHeight = dYMax - dYMin;
            double dSpace = info.SrcNodeSpace;
            // The negated test also catches NaN. For a 1000 by 400 extent, the default spacing is
            // 1000 / 50 = 20.
            if (!(dSpace > 0)) dSpace = Math.Max(dWidth, dHeight) / 50;
            if (!(dSpace > 0)) return false;

            // Each axis gets enough steps to reach its maximum, plus the starting node. Width 1000
            // at spacing 20 gives 50 + 1 = 51 columns ending exactly at XMax, while width 1010
            // gives ceil(50.5) + 1 = 52 columns, the last one past XMax. The 1e-9 keeps an exact
            // multiple from gaining a column through rounding.
            AllocGrid((int)Math.Ceiling(dWidth / dSpace - 1e-9) + 1, (int)Math.Ceiling(dHeight / dSpace - 1e-9) + 1);
            int nSrc = lstSrc.Count;
            double[] arrX = new double[nSrc], arrY = new double[nSrc], arrV = new double[nSrc];
            for (int k = 0; k < nSrc; k++)
            {
                arrX[k] = lstSrc[k].X; arrY[k] = lstSrc[k].Y; arrV[k] = lstSrc[k].Value;
            }
            int nNear = Math.Min(IdwNearCount, nSrc);
            double[] arrNearD2 = new double[nNear], arrNearV = new double[nNear];
            for (int i = 0; i < m_nX; i++)
            {
                for (int j = 0; j < m_nY; j++)
                {
                    double x = dXMin + i * dSpace, y = dYMin + j * dSpace;
                    //取最近的 nNear 个节点（按距离平方升序插入）
                    int nFound = 0;
                    for (int k = 0; k < nSrc; k++)
                    {
                        double dx = arrX[k] - x, dy = arrY[k] - y, d2 = dx * dx + dy * dy;
                        // Once the list is full, a node no closer than the farthest one kept
                        // cannot enter it.
                        if (nFound == nNear && d2 >= arrNearD2[nNear - 1]) continue;
                        // A new node goes into the next free slot, or overwrites the farthest slot
                        // when the list is full. It then moves toward the front past every farther
                        // entry, so arrNearD2 stays sorted ascending.
                        int m = nFound < nNear ? nFound++ : nNear - 1;
                        while (m > 0 && arrNearD2[m - 1] > d2)
                        {
                            arrNearD2[m] = arrNearD2[m - 1];
                            arrNearV[m] = arrNearV[m - 1];
                            m--;
                        }
                        arrNearD2[m] = d2;
                        arrNearV[m] = arrV[k];
                    }
                    double dValue;
                    // A grid node lying on a source node, within a tolerance scaled to the
                    // spacing, takes that node's value directly, which also avoids dividing by a
                    // zero distance.
                    if (arrNearD2[0] <= dSpace * dSpace * 1e-12)//与源节点重合
                    {
                        dValue = arrNearV[0];
                    }
                    else
                    {
                        double dSumW = 0, dSumWV = 0;
                        for (int m = 0; m < nFound; m++)
                        {
                            // Weights are one over the squared distance: values 10 at distance 1
                            // and 40 at distance 2 give (10 + 40/4) / (1 + 1/4) = 20 / 1.25 = 16.
                            dSumW += 1 / arrNearD2[m];
                            dSumWV += arrNearV[m] / arrNearD2[m];
                        }
                        dValue = dSumWV / dSumW;
                    }
                    m_X[i, j] = x;
                    m_Y[i, j] = y;
                    m_V[i, j] = dValue;
                    // Every interpolated node is valid, so the whole extent is traced and only
                    // clipping limits the lines.
                    m_Valid[i, j] = true;
                }
            }
            return m_nX > 1 && m_nY > 1;
        }

        private void AllocGrid(int nX, int nY)
        {
            m_nX = nX;
            m_nY = nY;
            m_X = new double[nX, nY];
            m_Y = new double[nX, nY];
            m_V = new double[nX, nY];
            // A new bool array starts all false, so nodes that LoadGrid skips stay invalid.
            m_Valid = new bool[nX, nY];
        }

        /// <summary>
        /// 追踪一个等值线值：四角均有效的格元按 marching squares 求线段（值不小于等值线值的节点算“高”），
        /// 交点在格元边上线性插值；鞍点按格元中心（四角均值）判断连通；
        /// 线段端点以所在格网边编号标识（相邻格元共用同一条边），据此串成折线
        /// </summary>
        /// <returns>每条折线的点列（x, y）</returns>
        private List<List<double[]>> TraceIsoValue(double dIsoValue)
        {
            // Each segment is stored as the pair of edge numbers it crosses, and each edge maps to
            // the segments ending on it. An edge lies in at most two cells and each cell cuts it
            // at most once, so an edge has at most two segments.
            List<long[]> lstSegments = new List<long[]>();
            Dictionary<long, List<int>> dicEdgeSegments = new Dictionary<long, List<int>>();
            long[] arrCutEdges = new long[4];
            for (int i = 0; i < m_nX - 1; i++)
            {
                for (int j = 0; j < m_nY - 1; j++)
                {
                    if (!(m_Valid[i, j] && m_Valid[i + 1, j] && m_Valid[i + 1, j + 1] && m_Valid[i, j + 1])) continue;
                    //角点 c0(i,j) c1(i+1,j) c2(i+1,j+1) c3(i,j+1)；边 e0=c0c1 e1=c1c2 e2=c2c3 e3=c3c0
                    bool b0 = m_V[i, j] >= dIsoValue, b1 = m_V[i + 1, j] >= dIsoValue;
                    bool b2 = m_V[i + 1, j + 1] >= dIsoValue, b3 = m_V[i, j + 1] >= dIsoValue;
                    long e0 = EdgeID(i, j, true), e1 = EdgeID(i + 1, j, false), e2 = EdgeID(i, j + 1, true), e3 = EdgeID(i, j, false);
                    int nCut = 0;
                    if (b0 != b1) arrCutEdges[nCut++] = e0;
                    if (b1 != b2) arrCutEdges[nCut++] = e1;
                    if (b2 != b3) arrCutEdges[nCut++] = e2;
                    if (b3 != b0) arrCutEdges[nCut++] = e3;
                    // Going round the cell, the high/low state changes an even number of times, so
                    // nCut is 0, 2 or 4; 0 means the line misses the cell.
                    if (nCut == 2)
                    {
                        AddSegment(lstSegments, dicEdgeSegments, arrCutEdges[0], arrCutEdges[1]);
                    }
                    else if (nCut == 4)//鞍点
                    {
                        double dCenter = (m_V[i, j] + m_V[i + 1, j] + m_V[i + 1, j + 1] + m_V[i, j + 1]) / 4;
                        // Example at value 0.5 with corners 1, 0, 1, 0: the center 0.5 counts as
                        // high, like c0, so c0 and c2 stay joined and the two segments cut off c1
                        // (e0 to e1) and c3 (e2 to e3).
                        if ((dCenter >= dIsoValue) == b0)//c0 与 c2 经中心相连，切开 c1、c3
                        {
                            AddSegment(lstSegments, dicEdgeSegments, e0, e1);
                            AddSegment(lstSegments, dicEdgeSegments, e2, e3);
                        }
                        else//c1 与 c3 相连，切开 c0、c2
                        {
                            AddSegment(lstSegments, dicEdgeSegments, e3, e0);
                            AddSegment(lstSegments, dicEdgeSegments, e1, e2);
                        }
                    }
                }
            }

            //串线：先从只连一条线段的边（开放线的端点）出发，余下的是闭合线
            bool[] arrUsed = new bool[lstSegments.Count];
            List<List<long>> lstChains = new List<List<long>>();
            foreach (KeyValuePair<long, List<int>> kvp in dicEdgeSegments)
            {
                // An edge with one segment is the end of an open line, at the grid border or
                // beside a skipped cell; starting there walks the whole line in one chain.
                if (kvp.Value.Count == 1 && !arrUsed[kvp.Value[0]]) lstChains.Add(WalkChain(kvp.Key, lstSegments, dicEdgeSegments, arrUsed));
            }
            for (int s = 0; s < lstSegments.Count; s++)
            {
                // Segments left unused form closed loops; each is walked from its first edge and
                // comes back to it.
                if (!arrUsed[s]) lstChains.Add(WalkChain(lstSegments[s][0], lstSegments, dicEdgeSegments, arrUsed));
            }

            List<List<double[]>> lstLines = new List<List<double[]>>();
            // Points are cached per edge, so a closed loop's repeated start edge gives exactly the
            // same point at both ends.
            Dictionary<long, double[]> dicEdgePoint = new Dictionary<long, double[]>();
            foreach (List<long> lstChain in lstChains)
            {
                List<double[]> lstPoints = new List<double[]>();
                foreach (long lEdge in lstChain)
                {
                    double[] pt;
                    if (!dicEdgePoint.TryGetValue(lEdge, out pt))
                    {
                        pt = EdgePoint(lEdge, dIsoValue);
                        dicEdgePoint.Add(lEdge, pt);
                    }
                    double[] last = lstPoints.Count > 0 ? lstPoints[lstPoints.Count - 1] : null;
                    // Consecutive equal points appear when the line passes through a node, since
                    // the crossings on both edges at that node are the node itself.
                    if (last == null || last[0] != pt[0] || last[1] != pt[1]) lstPoints.Add(pt);//去掉重合点（等值线过节点时）
                }
                if (lstPoints.Count >= 2) lstLines.Add(lstPoints);
            }
            return lstLines;
        }

        /// <summary>
        /// 格网边编号：节点 (i,j) 向 +X（横边）或 +Y（纵边）的边
        /// </summary>
        private long EdgeID(int i, int j, bool bAlongX)
        {
            // Each node owns two edges, numbered as twice its row-major index plus 0 for the +X
            // edge or 1 for the +Y edge. With m_nX = 5, the +Y edge of node (2, 3) is (3 × 5 + 2)
            // × 2 + 1 = 35.
            return ((long)j * m_nX + i) * 2 + (bAlongX ? 0 : 1);
        }

        /// <summary>
        /// 等值线与格网边的交点（线性插值）
        /// </summary>
        private double[] EdgePoint(long lEdge, double dIsoValue)
        {
            long lNode = lEdge / 2;
            // Reverses EdgeID: edge 35 with m_nX = 5 gives node 17, so i = 2 and j = 3, and its
            // odd number makes the far end (2, 4).
            int i = (int)(lNode % m_nX), j = (int)(lNode / m_nX);
            int i2 = (lEdge % 2 == 0) ? i + 1 : i, j2 = (lEdge % 2 == 0) ? j : j + 1;
            // The two ends lie on opposite sides of the isoline value, so their values differ and
            // t falls between 0 and 1; ends 2 and 6 at value 3 give t = 0.25.
            double t = (dIsoValue - m_V[i, j]) / (m_V[i2, j2] - m_V[i, j]);
            return new double[] { m_X[i, j] + t * (m_X[i2, j2] - m_X[i, j]), m_Y[i, j] + t * (m_Y[i2, j2] - m_Y[i, j]) };
        }

        private static void AddSegment(List<long[]> lstSegments, Dictionary<long, List<int>> dicEdgeSegments, long lEdgeA, long lEdgeB)
        {
            int s = lstSegments.Count;
            lstSegments.Add(new long[] { lEdgeA, lEdgeB });
            foreach (long lEdge in new long[] { lEdgeA, lEdgeB })
            {
                List<int> lst;
                if (!dicEdgeSegments.TryGetValue(lEdge, out lst))
                {
                    lst = new List<int>(2);
                    dicEdgeSegments.Add(lEdge, lst);
                }
                lst.Add(s);
            }
        }

        /// <summary>
        /// 从一条边出发沿未用过的线段串连（闭合线回到起点时起点重复一次）
        /// </summary>
        private static List<long> WalkChain(long lStartEdge, List<long[]> lstSegments, Dictionary<long, List<int>> dicEdgeSegments, bool[] arrUsed)
        {
            List<long> lstChain = new List<long> { lStartEdge };
            long lCur = lStartEdge;
            while (true)
            {
                int s = -1;
                foreach (int k in dicEdgeSegments[lCur])
                {
                    if (!arrUsed[k]) { s = k; break; }
                }
                // The walk ends at an open end, or, on a closed loop, when it is back at the start
                // edge with both of that edge's segments used.
                if (s < 0) break;
                arrUsed[s] = true;
                lCur = lstSegments[s][0] == lCur ? lstSegments[s][1] : lstSegments[s][0];
                lstChain.Add(lCur);
            }
            return lstChain;
        }

        private static IPolyline CreatePolyline(List<double[]> lstPoints, ISpatialReference pSpatialReference)
        {
            IPolyline pLine = new PolylineClass();
            IPointCollection pPointCollection = pLine as IPointCollection;
            object missing = Type.Missing;
            foreach (double[] pt in lstPoints)
            {
                IPoint pPoint = new PointClass();
                pPoint.PutCoords(pt[0], pt[1]);
                pPointCollection.AddPoint(pPoint, ref missing, ref missing);
            }
            pLine.SpatialReference = pSpatialReference;
            return pLine;
        }
    }
}
