/*
 * Turns a layer identifier into the name of its database table. EnumLayerName gives several names
 * to one number, so every alias of a layer reaches the same switch case. Only one alias per number
 * can appear as a case label, since C# rejects duplicate case values. Layers split by seam get "_"
 * plus the seam code appended; the others keep the base name.
 */
using System;

namespace IXVOTEC.TELVOZO.ZipName
{
    /// <summary>
    /// 图层名称（各代代码的叫法不同，同一图层的别名取同一个值）
    /// </summary>
    public enum EnumLayerName
    {
        /// <summary>
        /// Values across layers (1 to 17, 9501, 9502) are all distinct, so aliases of different
        /// layers never collide; within a layer they share a value, so Enum.ToString may return any
        /// of its names, and code should compare values, not names.
        /// </summary>
        MAP_LAYER_GEOCELL = 1,              //地质预测单元（自然块）
        Pieces = MAP_LAYER_GEOCELL,
        GeoCell = MAP_LAYER_GEOCELL,
        enumGAPGeoCellPolygonLayer = MAP_LAYER_GEOCELL,
        MAP_LAYER_FP_POINT = 2,             //工作面参数测点
        ForecastPara = MAP_LAYER_FP_POINT,
        enumGAPForecastSamplePoint = MAP_LAYER_FP_POINT,
        MAP_LAYER_TECTONIC = 3,             //构造线
        Tectonic = MAP_LAYER_TECTONIC,
        enumGAPTectonicpolylineLayer = MAP_LAYER_TECTONIC,
        MAP_LAYER_COALSEAM_TS = 9501,       //煤层底板标高栅格
        PostingCoalSeam = MAP_LAYER_COALSEAM_TS,
        Coal_Density = MAP_LAYER_COALSEAM_TS,
        MAP_LAYER_GROUND_TS = 9502,         //地面标高栅格
        Ground = MAP_LAYER_GROUND_TS,
        ElevationBedrockSurface = MAP_LAYER_GROUND_TS,
        DepthRaster = 4,                    //煤层埋深栅格
        PostingCoalDepth = DepthRaster,
        MAP_LAYER_PGMINEBORDER = 5,         //矿井（预测）边界
        BorderMine = MAP_LAYER_PGMINEBORDER,
        MineBorder = MAP_LAYER_PGMINEBORDER,
        MAP_LAYER_PUMPAREA = 6,             //抽放区
        GasPumpArea = 7,                    //抽放记录表
        MAP_LAYER_PROTECTEDAREA = 8,        //保护层开采的被保护区
        GAS_Isoline = 9,                    //瓦斯含量等值线
        GasContentIsoline = GAS_Isoline,
        GasPressureIsoline = 10,            //瓦斯压力等值线
        GAS_Geosphere_emission_Isoline = 11,//瓦斯涌出量等值线
        IsoLineFill = 12,                   //等值线填充结果
        AreaDngResult = 13,                 //区域突出危险性预测结果
        ObrtAcid = 14,                      //突出点
        ENUMBLOCK = 15,                     //块段
        enumGAPGeoCellTectonicRelationTable = 16,   //地质单元与构造关系表
        enumGAPGeoCellRelationTable = 17            //地质单元相互关系表
    }

    /// <summary>
    /// 图层几何类型
    /// </summary>
    public enum EnumGeometryType
    {
        /// <summary>
        /// Dataset, RAS, Raster, Grid and enumGrid are all the same value, 4.
        /// </summary>
        POLYGON = 1,
        Polygon = POLYGON,
        enumPolygon = POLYGON,
        POLYLINE = 2,
        Polyline = POLYLINE,
        enumPolyline = POLYLINE,
        POINT = 3,
        Point = POINT,
        enumPoint = POINT,
        Dataset = 4,
        RAS = Dataset,
        Raster = Dataset,
        Grid = Dataset,
        enumGrid = Dataset
    }

    /// <summary>
    /// 图层（表）全名：每个图层对应数据库中的一张表，分煤层的图层名后加"_煤层编码"
    /// </summary>
    public static class ZipClassName
    {
        /// <summary>
        /// Examples: GeoCell with seam code "3" gives "GAP_GEOCELL_3", and DepthRaster gives
        /// "GAP_DEPTH_TS_3". Ground with "3" gives "GAP_GROUND_TS", because that layer is not split
        /// by seam. A null or empty code gives the bare name for any layer.
        /// </summary>
        public static string GetLayerFullName(EnumLayerName pEnumLayerName, string CoalSeamCode, EnumGeometryType pEnumGeometryType)
        {
            string strName = GetLayerFullName(pEnumLayerName);
            if (IsCoalSeamLayer(pEnumLayerName) && !string.IsNullOrEmpty(CoalSeamCode))
            {
                strName = strName + "_" + CoalSeamCode;
            }
            return strName;
        }

        public static string GetLayerFullName(EnumLayerName pEnumLayerName, EnumGeometryType pEnumGeometryType)
        {
            // Passing "" means layers that are split by seam come back under their bare base name.
            return GetLayerFullName(pEnumLayerName, "", pEnumGeometryType);
        }

        /// <summary>
        /// 不分煤层的图层名，也是数据库中的表名
        /// </summary>
        public static string GetLayerFullName(EnumLayerName pEnumLayerName)
        {
            switch (pEnumLayerName)
            {
                // Cases match by value, so Pieces, GeoCell and enumGAPGeoCellPolygonLayer all
                // return GAP_GEOCELL.
                case EnumLayerName.MAP_LAYER_GEOCELL: return "GAP_GEOCELL";
                case EnumLayerName.MAP_LAYER_FP_POINT: return "GAP_FPPOINT";
                case EnumLayerName.MAP_LAYER_TECTONIC: return "GAP_TECTONIC";
                case EnumLayerName.MAP_LAYER_COALSEAM_TS: return "GAP_COALSEAM_TS";
                case EnumLayerName.MAP_LAYER_GROUND_TS: return "GAP_GROUND_TS";
                case EnumLayerName.DepthRaster: return "GAP_DEPTH_TS";
                case EnumLayerName.MAP_LAYER_PGMINEBORDER: return "GAP_MINEBORDER";
                case EnumLayerName.MAP_LAYER_PUMPAREA: return "GAP_PUMPAREA";
                case EnumLayerName.GasPumpArea: return "GAP_PUMPRECORD";
                case EnumLayerName.MAP_LAYER_PROTECTEDAREA: return "GAP_PROTECTEDAREA";
                case EnumLayerName.GAS_Isoline: return "GAP_GASCONTENT_ISOLINE";
                case EnumLayerName.GasPressureIsoline: return "GAP_GASPRESSURE_ISOLINE";
                case EnumLayerName.GAS_Geosphere_emission_Isoline: return "GAP_GASEMISSION_ISOLINE";
                case EnumLayerName.IsoLineFill: return "GAP_ISOLINEFILL";
                case EnumLayerName.AreaDngResult: return "GAP_AREADNGRESULT";
                case EnumLayerName.ObrtAcid: return "GAP_OBRTACID";
                case EnumLayerName.ENUMBLOCK: return "GAP_BLOCK";
                case EnumLayerName.enumGAPGeoCellTectonicRelationTable: return "GAP_GEOCELL_TECTONIC_REL";
                case EnumLayerName.enumGAPGeoCellRelationTable: return "GAP_GEOCELL_REL";
                // Reached only for a number outside the named values; e.g. (EnumLayerName)99
                // throws with 99 in the message.
                default: throw new ArgumentException("未知图层：" + (int)pEnumLayerName);
            }
        }

        /// <summary>
        /// 图层是否分煤层存放（地面标高、突出点及各关系表、抽放记录表不分煤层）
        /// </summary>
        private static bool IsCoalSeamLayer(EnumLayerName pEnumLayerName)
        {
            // Any layer not listed counts as split by seam, so a new layer shared by all seams
            // must be added here or it will get a suffix.
            switch (pEnumLayerName)
            {
                case EnumLayerName.MAP_LAYER_GROUND_TS:
                case EnumLayerName.ObrtAcid:
                case EnumLayerName.GasPumpArea:
                case EnumLayerName.enumGAPGeoCellTectonicRelationTable:
                case EnumLayerName.enumGAPGeoCellRelationTable:
                    return false;
                default:
                    return true;
            }
        }
    }
}
