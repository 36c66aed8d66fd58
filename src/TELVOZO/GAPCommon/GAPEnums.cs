/*
 * Defines the enumerations shared by the GAP code. Several give one value more than one name, and
 * because equal values are the same enum value, code can compare against or switch on any alias
 * and end in the same branch.
 */
namespace IXVOTEC.TELVOZO.GAPCommon
{
    // 各代代码对同一事物的叫法不同：同组别名取同一个值，保证各处调用进入同一分支

    /// <summary>
    /// 瓦斯指标类型（与EnumFillValueType的同名成员取值相同）
    /// </summary>
    public enum EnumGasValueType
    {
        GasP = 1,               //瓦斯压力
        GasPressure = GasP,
        GAS = 2,                //瓦斯含量
        GasContent = GAS,
        WindEmissionGas = 3,    //瓦斯涌出量
        GasEmission = WindEmissionGas,
        AbsluteGas = 4,         //区域突出危险性预测
        IsoLine = 5
    }

    /// <summary>
    /// 瓦斯指标预测方法
    /// </summary>
    public enum EnumGasValueForecastMethod
    {
        IsoLineMoveHeightAffect = 1,        //按测点瓦斯压力随深度变化（王宫楼法）
        /// <summary>
        /// All three names are 1; because a switch may not list the same value twice, one case
        /// label covers every alias.
        /// </summary>
        WangGonglouGasPressureMethod = IsoLineMoveHeightAffect,
        ValueBaseOnMethaneFactPressure = IsoLineMoveHeightAffect,
        AdsorbConstant = 2,                 //吸附常数法（由压力求含量）
        BPPressureMethod = AdsorbConstant,
        CoalSampleParameter = 3,            //煤样参数法
        ApparentGasRatioMehtod = CoalSampleParameter,
        GasContentIsoLineMoveHeightAffect = 4,  //按测点瓦斯含量随深度变化
        WangGonglouGasContentMethod = GasContentIsoLineMoveHeightAffect,
        GasContentAdsorbConstant = 5,       //由实测含量按吸附常数求压力
        BPGasContentMethod = GasContentAdsorbConstant,
        ValueBaseOnRealAdsorbConstant = GasContentAdsorbConstant,
        Other = 6,
        DepthRegression = 7,
        BoreHolePower = 8
    }

    /// <summary>
    /// 瓦斯指标预测时煤层所处的状态
    /// </summary>
    public enum EnumGAPGasValueForecastState
    {
        OriginalCoalBed = 1,        //原始煤层
        Original = OriginalCoalBed,
        HistoryData = OriginalCoalBed,
        PumpDescendAffect = 2,      //受抽放影响
        CoalBedExploitAffect = 3,   //受保护层开采影响
        LossPre = CoalBedExploitAffect,
        CoalBedBothEffects = 4,     //同时受抽放和保护层开采影响
        HuaShi = CoalBedBothEffects
    }

    /// <summary>
    /// 等值线填充的值类型（GasContent、GasPressure、GasEmission与EnumGasValueType取值相同）
    /// </summary>
    public enum EnumFillValueType
    {
        /// <summary>
        /// Built from EnumGasValueType, so an integer cast maps GasPressure 1, GasContent 2 and
        /// GasEmission 3 between the two enums unchanged.
        /// </summary>
        GasPressure = (int)EnumGasValueType.GasPressure,
        Gas = GasPressure,
        GasContent = (int)EnumGasValueType.GasContent,
        GasEmission = (int)EnumGasValueType.GasEmission,
        /// <summary>
        /// Depth has no counterpart in EnumGasValueType.
        /// </summary>
        Depth = 10
    }

    /// <summary>
    /// 等值线填充的范围类型
    /// </summary>
    public enum EnumFillRangeType
    {
        LessThan = 1,
        /// <summary>
        /// CustomFillRange shares 1 with LessThan and DefaultFillRange shares 2 with GreaterThan,
        /// so a value of this type cannot tell these pairs apart.
        /// </summary>
        CustomFillRange = LessThan,
        GreaterThan = 2,
        DefaultFillRange = GreaterThan,
        Between = 3
    }

    /// <summary>
    /// GAP预测任务类型（写入预测日志）
    /// </summary>
    public enum EnumGAPForecastTaskType
    {
        SinglePointGasValueForecast = 1,
        GasValueIsoLineBuilder = 2,
        GasValueFillIsoLine = 3,
        AreaDangerForecast = 4
    }

    /// <summary>
    /// 矿井边界的用途（与边界图层PurposeType字段的值一致）
    /// </summary>
    public enum EnumMineBorderPurposeType
    {
        瓦斯保护范围复核边界 = 1,
        CoalBoreHoleBound = 2,
        BorerParallelOprgWrkFaceOpr = 3
    }

    /// <summary>
    /// 构造与地质单元的关系
    /// </summary>
    public enum enumGAPTectonicToGeoCellRelation
    {
        enumNone = 0,
        enumTouch = 1,
        enumContain = 2
    }

    /// <summary>
    /// 地质单元之间的关系
    /// </summary>
    public enum enumGAPGeoCellToGeoCellRelation
    {
        /// <summary>
        /// There is no 0 member here, unlike enumGAPTectonicToGeoCellRelation, so the default value
        /// of this type matches no name.
        /// </summary>
        enumTouch = 1,
        enumContain = 2
    }

    /// <summary>
    /// 煤的类别
    /// </summary>
    public enum EnumCoalyType
    {
        /// <summary>
        /// GAPCoalSeamParamInfo casts database integers into this type, so values other than 1 can
        /// occur without a name.
        /// </summary>
        Ash = 1
    }
}
