// ArcObjects 替身（stand-in）：折线、多边形、多点、环共用的顶点表（按部分存放带 Z 的坐标），供可变操作使用。
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    internal sealed class Vertices
    {
        /// <summary>部分（路径或环），坐标带 Z（未赋值为 NaN）。环不一定闭合，直到 Close。</summary>
        internal readonly List<List<CoordinateZ>> Parts = new List<List<CoordinateZ>>();

        internal Vertices Copy()
        {
            var copy = new Vertices();
            foreach (var part in Parts) copy.Parts.Add(GeometryConvert.Copy(part));
            return copy;
        }

        internal void ReplaceWith(Vertices other)
        {
            Parts.Clear();
            Parts.AddRange(other.Copy().Parts);
        }

        internal int PointCount
        {
            get { return Parts.Sum(p => p.Count); }
        }

        internal bool IsEmpty
        {
            get { return PointCount == 0; }
        }

        internal static CoordinateZ CoordOf(IPoint p)
        {
            return new CoordinateZ(p.X, p.Y, p.Z);
        }

        internal static PointClass PointOf(CoordinateZ c, bool zAware)
        {
            return new PointClass { Coordinate = new CoordinateZ(c.X, c.Y, c.Z), ZAware = zAware };
        }

        /// <summary>全局序号 → (部分, 部分内序号)。index 等于点数时落在最后一部分的末尾。</summary>
        void Locate(int index, out List<CoordinateZ> part, out int local)
        {
            if (index < 0 || index > PointCount) throw new ArgumentOutOfRangeException("index");
            foreach (var p in Parts)
            {
                if (index < p.Count) { part = p; local = index; return; }
                index -= p.Count;
            }
            if (Parts.Count == 0) Parts.Add(new List<CoordinateZ>());
            part = Parts[Parts.Count - 1];
            local = part.Count;
        }

        internal CoordinateZ At(int index)
        {
            if (index < 0 || index >= PointCount) throw new ArgumentOutOfRangeException("index");
            List<CoordinateZ> part;
            int local;
            Locate(index, out part, out local);
            return part[local];
        }

        /// <summary>before/after 为整数时按序号插入，否则（Missing）加到末尾。</summary>
        internal void AddPoint(IPoint p, object before, object after)
        {
            int index = before is int ? (int)before : after is int ? (int)after + 1 : PointCount;
            Insert(index, CoordOf(p));
        }

        /// <summary>IPointCollection.InsertPoints：C# 里 ref IPoint 只能带一个点。</summary>
        internal void InsertPoints(int index, int count, IPoint p)
        {
            // ArcObjects reads count points starting at newPoints; this stub throws
            // ArgumentException for any count other than one.
            if (count != 1) throw new ArgumentException("InsertPoints: only one point can be passed", "count");
            Insert(index, CoordOf(p));
        }

        internal void Insert(int index, CoordinateZ c)
        {
            List<CoordinateZ> part;
            int local;
            Locate(index, out part, out local);
            part.Insert(local, c);
        }

        internal IPoint GetFromPoint(bool zAware)
        {
            return IsEmpty ? new PointClass() : PointOf(Parts.First(p => p.Count > 0)[0], zAware);
        }

        internal IPoint GetToPoint(bool zAware)
        {
            if (IsEmpty) return new PointClass();
            var last = Parts.Last(p => p.Count > 0);
            return PointOf(last[last.Count - 1], zAware);
        }

        /// <summary>空时新建一部分；否则替换第一点。</summary>
        internal void SetFromPoint(IPoint p)
        {
            if (IsEmpty) Insert(0, CoordOf(p));
            else Parts.First(x => x.Count > 0)[0] = CoordOf(p);
        }

        /// <summary>不足两点时追加；否则替换最后一点。</summary>
        internal void SetToPoint(IPoint p)
        {
            if (PointCount < 2) Insert(PointCount, CoordOf(p));
            else
            {
                var last = Parts.Last(x => x.Count > 0);
                last[last.Count - 1] = CoordOf(p);
            }
        }

        static bool Closed(List<CoordinateZ> part)
        {
            return part.Count > 1 && part[0].Equals2D(part[part.Count - 1]);
        }

        internal bool IsClosed
        {
            get { return Parts.Count > 0 && Parts.All(Closed); }
        }

        internal void Close()
        {
            foreach (var part in Parts)
                if (part.Count > 1 && !Closed(part)) part.Add(new CoordinateZ(part[0].X, part[0].Y, part[0].Z));
        }

        /// <summary>二维长度；closeRings 时未闭合的环计入闭合边。</summary>
        internal double Length(bool closeRings)
        {
            double length = 0;
            foreach (var part in Parts)
            {
                for (int i = 1; i < part.Count; i++) length += part[i - 1].Distance(part[i]);
                if (closeRings && part.Count > 2 && !Closed(part)) length += part[part.Count - 1].Distance(part[0]);
            }
            return length;
        }

        /// <summary>Esri 约定的有符号面积：顺时针为正。</summary>
        internal double SignedArea()
        {
            double sum = 0;
            foreach (var part in Parts)
                for (int i = 0; i < part.Count; i++)
                {
                    var a = part[i];
                    var b = part[(i + 1) % part.Count];
                    sum += a.X * b.Y - b.X * a.Y;
                }
            return -sum / 2;
        }

        internal void Reverse()
        {
            foreach (var part in Parts) part.Reverse();
        }

        internal void SetConstantZ(double z)
        {
            foreach (var c in Parts.SelectMany(p => p)) c.Z = z;
        }

        /// <summary>每段等分为 ceil(段长/maxSegmentLength) 份（ArcObjects 的做法），Z 线性插值。</summary>
        internal void Densify(double maxSegmentLength)
        {
            if (!(maxSegmentLength > 0)) return;
            for (int k = 0; k < Parts.Count; k++)
            {
                var part = Parts[k];
                if (part.Count < 2) continue;
                var dense = new List<CoordinateZ> { part[0] };
                for (int i = 1; i < part.Count; i++)
                {
                    var a = part[i - 1];
                    var b = part[i];
                    int n = Math.Max(1, (int)Math.Ceiling(a.Distance(b) / maxSegmentLength));
                    for (int j = 1; j < n; j++)
                    {
                        double t = (double)j / n;
                        dense.Add(new CoordinateZ(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t));
                    }
                    dense.Add(b);
                }
                Parts[k] = dense;
            }
        }

        /// <summary>删除相邻重复点和不足两点的部分（折线的 Simplify）。</summary>
        internal void RemoveRepeatedPoints()
        {
            foreach (var part in Parts)
                for (int i = part.Count - 1; i > 0; i--)
                    if (part[i].Equals2D(part[i - 1])) part.RemoveAt(i);
            Parts.RemoveAll(p => p.Count < 2);
        }

        internal EnvelopeClass Envelope()
        {
            var envelope = new EnvelopeClass();
            if (IsEmpty) return envelope;
            var all = Parts.SelectMany(p => p).ToList();
            envelope.XMin = all.Min(c => c.X);
            envelope.YMin = all.Min(c => c.Y);
            envelope.XMax = all.Max(c => c.X);
            envelope.YMax = all.Max(c => c.Y);
            return envelope;
        }

        /// <summary>曲线上离 inPoint 最近的点；bRightSide 为点在曲线右侧。</summary>
        internal void QueryPointAndDistance(IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            var p = CoordOf(inPoint);
            double best = double.PositiveInfinity, along = 0, walked = 0;
            CoordinateZ nearest = null;
            foreach (var part in Parts)
            {
                if (part.Count == 1 && p.Distance(part[0]) < best)
                {
                    best = p.Distance(part[0]);
                    nearest = part[0];
                    along = walked;
                }
                for (int i = 1; i < part.Count; i++)
                {
                    var a = part[i - 1];
                    var b = part[i];
                    double dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
                    double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2)) : 0;
                    var q = new CoordinateZ(a.X + dx * t, a.Y + dy * t, a.Z + (b.Z - a.Z) * t);
                    double d = p.Distance(q);
                    if (d < best)
                    {
                        best = d;
                        nearest = q;
                        along = walked + Math.Sqrt(len2) * t;
                        bRightSide = dx * (p.Y - a.Y) - dy * (p.X - a.X) < 0;
                    }
                    walked += Math.Sqrt(len2);
                }
            }
            if (nearest == null) throw new InvalidOperationException("QueryPointAndDistance on an empty curve");
            outPoint.PutCoords(nearest.X, nearest.Y);
            outPoint.Z = nearest.Z;
            distanceAlongCurve = asRatio && walked > 0 ? along / walked : along;
            distanceFromCurve = best;
        }
    }
}
