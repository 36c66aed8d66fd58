// ArcObjects 替身（stand-in）：栅格数据集与栅格。数据是 ESRI ASCII grid 文本，每个数据集只解析一次；
// 值在格心，插值在格心之间做双线性。
using System;
using System.Globalization;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// 解析后的 ESRI ASCII grid。头部（关键字不分大小写，顺序任意）：ncols、nrows、xllcorner 或 xllcenter、
    /// yllcorner 或 yllcenter、cellsize、可选 NODATA_value（缺省 -9999）；之后 nrows 行数值，自北向南。
    /// </summary>
    internal sealed class AsciiGrid
    {
        internal readonly int NCols, NRows;
        internal readonly double XLL, YLL, CellSize, NoData; // XLL/YLL 为左下角点
        private readonly double[] m_Data; // 行优先，第 0 行在最北

        internal AsciiGrid(string text)
        {
            string[] tok = (text ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int pos = 0, ncols = -1, nrows = -1;
            double xll = double.NaN, yll = double.NaN, cs = double.NaN, nodata = -9999;
            bool xCenter = false, yCenter = false;
            double dummy;
            while (pos + 1 < tok.Length && !double.TryParse(tok[pos], NumberStyles.Float, CultureInfo.InvariantCulture, out dummy))
            {
                string key = tok[pos].ToLowerInvariant();
                double v = double.Parse(tok[pos + 1], NumberStyles.Float, CultureInfo.InvariantCulture);
                switch (key)
                {
                    case "ncols": ncols = (int)v; break;
                    case "nrows": nrows = (int)v; break;
                    case "xllcorner": xll = v; break;
                    case "yllcorner": yll = v; break;
                    case "xllcenter": xll = v; xCenter = true; break;
                    case "yllcenter": yll = v; yCenter = true; break;
                    case "cellsize": cs = v; break;
                    case "nodata_value": nodata = v; break;
                    default: throw new FormatException("ASCII grid 头部不认识的关键字：" + tok[pos]);
                }
                pos += 2;
            }
            if (ncols <= 0 || nrows <= 0 || double.IsNaN(xll) || double.IsNaN(yll) || !(cs > 0))
                throw new FormatException("ASCII grid 头部不完整（需要 ncols、nrows、xllcorner、yllcorner、cellsize）");
            if (tok.Length - pos < ncols * nrows)
                throw new FormatException("ASCII grid 数值不足：需要 " + ncols * nrows + " 个，只有 " + (tok.Length - pos));
            NCols = ncols; NRows = nrows; CellSize = cs; NoData = nodata;
            XLL = xCenter ? xll - cs / 2 : xll;
            YLL = yCenter ? yll - cs / 2 : yll;
            m_Data = new double[ncols * nrows];
            for (int i = 0; i < m_Data.Length; i++)
                m_Data[i] = double.Parse(tok[pos + i], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>格值，NODATA 为 NaN。row 自北向南。</summary>
        internal double Value(int row, int col)
        {
            double v = m_Data[row * NCols + col];
            return v == NoData ? double.NaN : v;
        }

        internal double CenterX(int col) { return XLL + (col + 0.5) * CellSize; }
        internal double CenterY(int row) { return YLL + (NRows - row - 0.5) * CellSize; }

        /// <summary>格心之间双线性插值；格心外包之外或有 NODATA 参与时 NaN。</summary>
        internal double Interpolate(double x, double y)
        {
            double fx = (x - CenterX(0)) / CellSize;          // 列，向东
            double fy = (CenterY(0) - y) / CellSize;          // 行，向南
            if (double.IsNaN(fx) || double.IsNaN(fy) || fx < 0 || fy < 0 || fx > NCols - 1 || fy > NRows - 1) return double.NaN;
            int c0 = Math.Min((int)Math.Floor(fx), Math.Max(NCols - 2, 0));
            int r0 = Math.Min((int)Math.Floor(fy), Math.Max(NRows - 2, 0));
            double tx = fx - c0, ty = fy - r0;
            int c1 = Math.Min(c0 + 1, NCols - 1), r1 = Math.Min(r0 + 1, NRows - 1);
            double sum = 0;
            sum += Part(r0, c0, (1 - tx) * (1 - ty));
            sum += Part(r0, c1, tx * (1 - ty));
            sum += Part(r1, c0, (1 - tx) * ty);
            sum += Part(r1, c1, tx * ty);
            return sum;
        }

        private double Part(int row, int col, double w)
        {
            return w == 0 ? 0 : w * Value(row, col); // 权为 0 的格不参与；参与的 NODATA 使结果为 NaN
        }

        /// <summary>有效值的最小、最大（全为 NODATA 时 NaN）。</summary>
        internal void Range(out double min, out double max)
        {
            min = double.NaN; max = double.NaN;
            for (int r = 0; r < NRows; r++)
                for (int c = 0; c < NCols; c++)
                {
                    double v = Value(r, c);
                    if (double.IsNaN(v)) continue;
                    if (double.IsNaN(min) || v < min) min = v;
                    if (double.IsNaN(max) || v > max) max = v;
                }
        }
    }

    /// <summary>raster_dataset 表的一行。ASCII grid 在第一次用时解析一次。</summary>
    internal sealed class RasterDataset : IRasterDataset, IDataset, IGeoDataset
    {
        private readonly string m_Text;
        private AsciiGrid m_Grid;

        internal RasterDataset(string name, string asciiGrid) { Name = name; m_Text = asciiGrid; }

        public string Name { get; private set; }

        internal AsciiGrid Grid { get { return m_Grid ?? (m_Grid = new AsciiGrid(m_Text)); } }

        public IRaster CreateDefaultRaster() { return new Raster(Name, Grid); }
    }

    /// <summary>栅格：既是 IRaster 也是 IGeoDataset；与数据集共用解析结果。</summary>
    internal sealed class Raster : IRaster, IGeoDataset, IDataset
    {
        internal readonly AsciiGrid Grid;
        internal Raster(string name, AsciiGrid grid) { Name = name; Grid = grid; }
        public string Name { get; private set; }
    }
}
