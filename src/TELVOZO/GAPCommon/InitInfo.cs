/*
 * Holds the parameter objects a client fills in and passes to the IGAPServer operations: one each
 * for single-point forecast, isoline building, isoline filling and area danger forecast. All four
 * are Serializable and not MarshalByRefObject, so the server works on a copy and the caller never
 * sees changes the server makes. The point and area classes are set through properties and start
 * from defaults. The isoline classes take almost everything through the constructor and expose it
 * read-only. None of them validates its values: ranges, codes and OIDs are passed on exactly as
 * given.
 */
using System;

namespace IXVOTEC.TELVOZO.GAPCommon
{
    /// <summary>
    /// 单点瓦斯指标预测初始参数（由客户端设置）
    /// </summary>
    [Serializable]
    public class PointGasValueForecastInitInfo
    {
        private string m_CoalSeamCode = "";
        /// <summary>
        /// The coordinates default to 0,0 and are not range-checked, so a position that was never
        /// set is sent as the origin.
        /// </summary>
        private double m_XPos = 0;
        private double m_YPos = 0;
        private int m_GeoCellFeatureOID = 0;
        /// <summary>
        /// With these defaults, a client that sets only seam code and coordinates asks for a gas
        /// pressure forecast by IsoLineMoveHeightAffect in the OriginalCoalBed state, and
        /// GeoCellFeatureOID stays 0 unless it is set.
        /// </summary>
        private EnumGasValueType m_EnumGasValueType = EnumGasValueType.GasPressure;
        private EnumGasValueForecastMethod m_EnumGasValueForecastMethod = EnumGasValueForecastMethod.IsoLineMoveHeightAffect;
        private EnumGAPGasValueForecastState m_EnumGAPGasValueForecastState = EnumGAPGasValueForecastState.OriginalCoalBed;

        /// <summary>
        /// 煤层编码
        /// </summary>
        public string CoalSeamCode
        {
            get { return m_CoalSeamCode; }
            set { m_CoalSeamCode = value; }
        }

        /// <summary>
        /// 预测点X坐标
        /// </summary>
        public double XPos
        {
            get { return m_XPos; }
            set { m_XPos = value; }
        }

        /// <summary>
        /// 预测点Y坐标
        /// </summary>
        public double YPos
        {
            get { return m_YPos; }
            set { m_YPos = value; }
        }

        /// <summary>
        /// 预测点所在地质单元的OID
        /// </summary>
        public int GeoCellFeatureOID
        {
            get { return m_GeoCellFeatureOID; }
            set { m_GeoCellFeatureOID = value; }
        }

        /// <summary>
        /// The property has the same name as its enum type, which C# allows; member accesses such
        /// as EnumGasValueType.GasPressure in the field initializers still resolve to the enum.
        /// </summary>
        public EnumGasValueType EnumGasValueType
        {
            get { return m_EnumGasValueType; }
            set { m_EnumGasValueType = value; }
        }

        public EnumGasValueForecastMethod EnumGasValueForecastMethod
        {
            get { return m_EnumGasValueForecastMethod; }
            set { m_EnumGasValueForecastMethod = value; }
        }

        public EnumGAPGasValueForecastState EnumGAPGasValueForecastState
        {
            get { return m_EnumGAPGasValueForecastState; }
            set { m_EnumGAPGasValueForecastState = value; }
        }
    }

    /// <summary>
    /// 等值线生成初始参数
    /// </summary>
    [Serializable]
    public class IsoLineBuildInitInfo
    {
        private double m_IsoValueFrom = 0;
        private double m_IsoValueTo = 0;
        private double m_IsoValueInterval = 0;
        /// <summary>
        /// These fields have no initializers; the only constructor assigns all three.
        /// </summary>
        private EnumGasValueType m_EnumGasValueType;
        private EnumGasValueForecastMethod m_EnumGasValueForecastMethod;
        private EnumGAPGasValueForecastState m_EnumGAPGasValueForecastState;
        private string m_CoalSeamCode = "";
        private bool m_IsNeedClip = false;
        /// <summary>
        /// The constructor does not set these, so a new object has IsBuildWholeCoalSeamIsoLines
        /// false and GeoCellOID 0 until the setters are called; to build isolines for the whole
        /// seam, set the flag after construction.
        /// </summary>
        private bool m_IsBuildWholeCoalSeamIsoLines = false;
        private int m_GeoCellOID = 0;

        /// <summary>
        /// Values are stored unchanged: a From above To or an Interval of 0 is not rejected here.
        /// </summary>
        public IsoLineBuildInitInfo(double IsoValueFrom, double IsoValueTo, double IsoValueInterval, EnumGasValueType pEnumGasValueType,
            EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState,
            string CoalSeamCode, bool IsNeedClip)
        {
            m_IsoValueFrom = IsoValueFrom;
            m_IsoValueTo = IsoValueTo;
            m_IsoValueInterval = IsoValueInterval;
            m_EnumGasValueType = pEnumGasValueType;
            m_EnumGasValueForecastMethod = pEnumGasValueForecastMethod;
            m_EnumGAPGasValueForecastState = pEnumGAPGasValueForecastState;
            m_CoalSeamCode = CoalSeamCode;
            m_IsNeedClip = IsNeedClip;
        }

        public double IsoValueFrom
        {
            get { return m_IsoValueFrom; }
        }

        public double IsoValueTo
        {
            get { return m_IsoValueTo; }
        }

        public double IsoValueInterval
        {
            get { return m_IsoValueInterval; }
        }

        public EnumGasValueType EnumGasValueType
        {
            get { return m_EnumGasValueType; }
        }

        public EnumGasValueForecastMethod EnumGasValueForecastMethod
        {
            get { return m_EnumGasValueForecastMethod; }
        }

        public EnumGAPGasValueForecastState EnumGAPGasValueForecastState
        {
            get { return m_EnumGAPGasValueForecastState; }
        }

        public string CoalSeamCode
        {
            get { return m_CoalSeamCode; }
        }

        /// <summary>
        /// 等值线是否裁剪到地质单元内
        /// </summary>
        public bool IsNeedClip
        {
            get { return m_IsNeedClip; }
        }

        /// <summary>
        /// 是否生成整个煤层的等值线（否则只生成GeoCellOID指定的地质单元）
        /// </summary>
        public bool IsBuildWholeCoalSeamIsoLines
        {
            // The object is serialized when the server call is made, so setting this after the
            // call has no effect on that call.
            get { return m_IsBuildWholeCoalSeamIsoLines; }
            set { m_IsBuildWholeCoalSeamIsoLines = value; }
        }

        /// <summary>
        /// 生成等值线的地质单元OID
        /// </summary>
        public int GeoCellOID
        {
            get { return m_GeoCellOID; }
            set { m_GeoCellOID = value; }
        }
    }

    /// <summary>
    /// 等值线填充初始参数
    /// </summary>
    [Serializable]
    public class IsoLineFillInitInfo
    {
        private double m_IsoValueFrom = 0;
        private double m_IsoValueTo = 0;
        private EnumFillRangeType m_FillRangeType;
        private EnumFillValueType m_FillValueType;
        private EnumGasValueForecastMethod m_EnumGasValueForecastMethod;
        private EnumGAPGasValueForecastState m_EnumGAPGasValueForecastState;
        private string m_CoalSeamCode = "";
        private bool m_IsClassification = false;

        /// <summary>
        /// The arguments come in this order: From, To, range type, value type, forecast method,
        /// forecast state, seam code, classification flag. There are no setters, so changing any
        /// value means building a new object.
        /// </summary>
        public IsoLineFillInitInfo(double IsoValueFrom, double IsoValueTo, EnumFillRangeType pFillRangeType, EnumFillValueType pFillValueType,
            EnumGasValueForecastMethod pEnumGasValueForecastMethod, EnumGAPGasValueForecastState pEnumGAPGasValueForecastState,
            string CoalSeamCode, bool IsClassification)
        {
            m_IsoValueFrom = IsoValueFrom;
            m_IsoValueTo = IsoValueTo;
            m_FillRangeType = pFillRangeType;
            m_FillValueType = pFillValueType;
            m_EnumGasValueForecastMethod = pEnumGasValueForecastMethod;
            m_EnumGAPGasValueForecastState = pEnumGAPGasValueForecastState;
            m_CoalSeamCode = CoalSeamCode;
            m_IsClassification = IsClassification;
        }

        public double IsoValueFrom
        {
            get { return m_IsoValueFrom; }
        }

        public double IsoValueTo
        {
            get { return m_IsoValueTo; }
        }

        public EnumFillRangeType FillRangeType
        {
            get { return m_FillRangeType; }
        }

        public EnumFillValueType FillValueType
        {
            get { return m_FillValueType; }
        }

        public EnumGasValueForecastMethod EnumGasValueForecastMethod
        {
            get { return m_EnumGasValueForecastMethod; }
        }

        public EnumGAPGasValueForecastState EnumGAPGasValueForecastState
        {
            get { return m_EnumGAPGasValueForecastState; }
        }

        public string CoalSeamCode
        {
            get { return m_CoalSeamCode; }
        }

        /// <summary>
        /// 是否分类填充（每块一类），否则按范围内外填充
        /// </summary>
        public bool IsClassification
        {
            get { return m_IsClassification; }
        }
    }

    /// <summary>
    /// 区域静态突出危险性预测初始参数（由客户端设置）
    /// </summary>
    [Serializable]
    public class AreaDangerForecastInitInfo
    {
        private string m_CoalSeamCode = "";
        /// <summary>
        /// These are the same defaults as the point forecast, so a client that sets only
        /// CoalSeamCode forecasts with IsoLineMoveHeightAffect in the OriginalCoalBed state.
        /// </summary>
        private EnumGasValueForecastMethod m_EnumGasValueForecastMethod = EnumGasValueForecastMethod.IsoLineMoveHeightAffect;
        private EnumGAPGasValueForecastState m_EnumGAPGasValueForecastState = EnumGAPGasValueForecastState.OriginalCoalBed;

        public string CoalSeamCode
        {
            get { return m_CoalSeamCode; }
            set { m_CoalSeamCode = value; }
        }

        public EnumGasValueForecastMethod EnumGasValueForecastMethod
        {
            get { return m_EnumGasValueForecastMethod; }
            set { m_EnumGasValueForecastMethod = value; }
        }

        public EnumGAPGasValueForecastState EnumGAPGasValueForecastState
        {
            get { return m_EnumGAPGasValueForecastState; }
            set { m_EnumGAPGasValueForecastState = value; }
        }
    }
}
