// ArcObjects 替身（stand-in）：表面分析。Contour 在格心网格上做 marching squares，线段连成折线，
// 结果是内存要素类（不进数据库），每条线一个要素，double 字段 CONTOUR 为等值。
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace ESRI.ArcGIS.GeoAnalyst
{
    public interface ISurfaceOp
    {
        /// <summary>等值线：base + k*interval（k 可为负）落在栅格值域内的每一层。</summary>
        IGeoDataset Contour(IGeoDataset geoDataset, double interval, ref object baseContour);
    }

    public class RasterSurfaceOpClass : ISurfaceOp
    {
        private const int MaxLevels = 100000;

        public IGeoDataset Contour(IGeoDataset geoDataset, double interval, ref object baseContour)
        {
            AsciiGrid grid = geoDataset is Geodatabase.Raster ? ((Geodatabase.Raster)geoDataset).Grid
                : geoDataset is RasterDataset ? ((RasterDataset)geoDataset).Grid : null;
            // Bad input raises ArgumentException here, while ArcObjects reports its failures as
            // COMException.
            if (grid == null) throw new ArgumentException("不是栅格", "geoDataset");
            if (!(interval > 0)) throw new ArgumentException("等值距必须为正", "interval");
            double b = baseContour == null || baseContour is DBNull ? 0 : Convert.ToDouble(baseContour);

            MemoryFeatureClass fc = new MemoryFeatureClass("Contour", new[] { "OBJECTID", "SHAPE", "CONTOUR" },
                new[] { typeof(int), typeof(string), typeof(double) });
            double min, max;
            grid.Range(out min, out max);
            if (double.IsNaN(min)) return fc;
            double kFrom = Math.Ceiling((min - b) / interval), kTo = Math.Floor((max - b) / interval);
            if (kTo - kFrom + 1 > MaxLevels) throw new ArgumentException("等值线层数过多", "interval");
            WKTWriter writer = new WKTWriter();
            GeometryFactory factory = new GeometryFactory();
            for (double k = kFrom; k <= kTo; k++)
            {
                double level = b + k * interval;
                foreach (Coordinate[] line in Trace(grid, level))
                {
                    IFeature f = fc.CreateFeature();
                    f.set_Value(2, level);
                    ((Feature)f).SetShapeWkt(writer.Write(factory.CreateLineString(line)));
                    f.Store();
                }
            }
            return fc;
        }

        // 格心 (row,col) 的值不小于 level 算“在内”。边的编号：水平边 (r,c)-(r,c+1) 为偶数，竖直边 (r,c)-(r+1,c) 为奇数。
        private static List<Coordinate[]> Trace(AsciiGrid g, double level)
        {
            Dictionary<long, Coordinate> points = new Dictionary<long, Coordinate>();
            List<long[]> segs = new List<long[]>();
            for (int r = 0; r + 1 < g.NRows; r++)
                for (int c = 0; c + 1 < g.NCols; c++)
                {
                    double tl = g.Value(r, c), tr = g.Value(r, c + 1), br = g.Value(r + 1, c + 1), bl = g.Value(r + 1, c);
                    if (double.IsNaN(tl) || double.IsNaN(tr) || double.IsNaN(br) || double.IsNaN(bl)) continue;
                    int code = (tl >= level ? 8 : 0) | (tr >= level ? 4 : 0) | (br >= level ? 2 : 0) | (bl >= level ? 1 : 0);
                    if (code == 0 || code == 15) continue;
                    long top = HKey(g, r, c), bottom = HKey(g, r + 1, c), left = VKey(g, r, c), right = VKey(g, r, c + 1);
                    bool centerIn = (tl + tr + br + bl) / 4 >= level;
                    switch (code)
                    {
                        case 1: case 14: Seg(segs, left, bottom); break;
                        case 2: case 13: Seg(segs, bottom, right); break;
                        case 3: case 12: Seg(segs, left, right); break;
                        case 4: case 11: Seg(segs, top, right); break;
                        case 6: case 9: Seg(segs, top, bottom); break;
                        case 7: case 8: Seg(segs, left, top); break;
                        case 5: // TR、BL 在内
                            if (centerIn) { Seg(segs, left, top); Seg(segs, bottom, right); }
                            else { Seg(segs, top, right); Seg(segs, left, bottom); }
                            break;
                        case 10: // TL、BR 在内
                            if (centerIn) { Seg(segs, top, right); Seg(segs, left, bottom); }
                            else { Seg(segs, left, top); Seg(segs, bottom, right); }
                            break;
                    }
                    AddPoint(points, g, level, top, r, c, r, c + 1);
                    AddPoint(points, g, level, bottom, r + 1, c, r + 1, c + 1);
                    AddPoint(points, g, level, left, r, c, r + 1, c);
                    AddPoint(points, g, level, right, r, c + 1, r + 1, c + 1);
                }

            // 连接：每个边点至多属于两条线段
            Dictionary<long, List<int>> byKey = new Dictionary<long, List<int>>();
            for (int i = 0; i < segs.Count; i++)
                foreach (long k in segs[i])
                {
                    List<int> l;
                    if (!byKey.TryGetValue(k, out l)) byKey[k] = l = new List<int>();
                    l.Add(i);
                }
            bool[] used = new bool[segs.Count];
            List<Coordinate[]> lines = new List<Coordinate[]>();
            // 先从端点（只属于一条线段的点）出发走开放的线，再走闭合的环
            for (int pass = 0; pass < 2; pass++)
                for (int i = 0; i < segs.Count; i++)
                {
                    if (used[i]) continue;
                    long start;
                    if (pass == 0)
                    {
                        if (byKey[segs[i][0]].Count == 1) start = segs[i][0];
                        else if (byKey[segs[i][1]].Count == 1) start = segs[i][1];
                        else continue;
                    }
                    else start = segs[i][0];
                    List<Coordinate> pts = new List<Coordinate> { points[start] };
                    long cur = start; int s = i;
                    while (s >= 0)
                    {
                        used[s] = true;
                        cur = segs[s][0] == cur ? segs[s][1] : segs[s][0];
                        pts.Add(points[cur]);
                        s = -1;
                        foreach (int n in byKey[cur]) if (!used[n]) { s = n; break; }
                    }
                    Coordinate[] line = Dedupe(pts);
                    if (line != null) lines.Add(line);
                }
            return lines;
        }

        private static long HKey(AsciiGrid g, int r, int c) { return ((long)r * (g.NCols + 1) + c) * 2; }
        private static long VKey(AsciiGrid g, int r, int c) { return ((long)r * (g.NCols + 1) + c) * 2 + 1; }
        private static void Seg(List<long[]> segs, long a, long b) { segs.Add(new[] { a, b }); }

        // 边上等值点：两格心之间线性插值（只为有线段经过的边计算）
        private static void AddPoint(Dictionary<long, Coordinate> points, AsciiGrid g, double level, long key, int r0, int c0, int r1, int c1)
        {
            if (points.ContainsKey(key)) return;
            double v0 = g.Value(r0, c0), v1 = g.Value(r1, c1);
            if ((v0 >= level) == (v1 >= level)) return;
            double t = (level - v0) / (v1 - v0);
            double x0 = g.CenterX(c0), y0 = g.CenterY(r0), x1 = g.CenterX(c1), y1 = g.CenterY(r1);
            points[key] = new Coordinate(x0 + t * (x1 - x0), y0 + t * (y1 - y0));
        }

        // 去掉相邻重复点；不足两个不同点的线丢弃
        private static Coordinate[] Dedupe(List<Coordinate> pts)
        {
            List<Coordinate> r = new List<Coordinate>();
            foreach (Coordinate p in pts)
                if (r.Count == 0 || !r[r.Count - 1].Equals2D(p)) r.Add(p);
            if (r.Count < 2) return null;
            return r.ToArray();
        }
    }
}
