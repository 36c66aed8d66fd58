/*
 * Reads six numeric forecast rule parameters once, in the constructor, from an XML file in the
 * application's base directory, and then serves them through read-only properties. GetRuleValue
 * takes each value from the root's child element of the same name and parses it with the invariant
 * culture, so a point is the decimal separator on any machine. A missing file, a missing element
 * or non-numeric text makes the constructor throw. An object therefore either holds all six values
 * or is never created, and each new instance reads the file again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace IXVOTEC.TELVOZO.GAPCommon
{
    /// <summary>
    /// GAP瓦斯预测规则设置，从服务程序目录下的规则参数文件读取
    /// </summary>
    public class GAPForecastRuleSettingInfo
    {
        /// <summary>
        /// 规则参数文件名
        /// </summary>
        public const string RULE_SETTING_FILE_NAME = "GAPForecastRuleSetting.xml";

        private double m_GFGridSpace;
        private double m_GasRegolithPressure;
        private double m_GasRegolithDepth;
        private double m_GasRegolithContent;
        private double m_DefaultGrads;
        private double m_SmoothMaxAllowableOffset;

        /// <summary>
        /// 打开规则参数文件，读取各规则参数
        /// </summary>
        public GAPForecastRuleSettingInfo()
        {
            XmlDocument pRuleSettingDoc = new XmlDocument();
            // The path is built from the application domain's base directory, not the working
            // directory, so the result does not depend on where the process was started.
            pRuleSettingDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RULE_SETTING_FILE_NAME));
            m_GFGridSpace = GetRuleValue(pRuleSettingDoc, "GFGridSpace");
            m_GasRegolithPressure = GetRuleValue(pRuleSettingDoc, "GasRegolithPressure");
            m_GasRegolithDepth = GetRuleValue(pRuleSettingDoc, "GasRegolithDepth");
            m_GasRegolithContent = GetRuleValue(pRuleSettingDoc, "GasRegolithContent");
            m_DefaultGrads = GetRuleValue(pRuleSettingDoc, "DefaultGrads");
            m_SmoothMaxAllowableOffset = GetRuleValue(pRuleSettingDoc, "SmoothMaxAllowableOffset");
        }

        private static double GetRuleValue(XmlDocument pRuleSettingDoc, string RuleName)
        {
            // The bare name acts as a relative XPath, so only direct children of the root match,
            // and a repeated tag yields its first occurrence; e.g. <GFGridSpace> 25 </GFGridSpace>
            // gives 25, since the parse allows surrounding white space.
            XmlNode pNode = pRuleSettingDoc.DocumentElement.SelectSingleNode(RuleName);
            return double.Parse(pNode.InnerText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 预测格网间距（米）
        /// </summary>
        public double GFGridSpace
        {
            get { return m_GFGridSpace; }
        }

        /// <summary>
        /// 瓦斯风化带下界的瓦斯压力（MPa）
        /// </summary>
        public double GasRegolithPressure
        {
            get { return m_GasRegolithPressure; }
        }

        /// <summary>
        /// 瓦斯风化带下界深度（米）
        /// </summary>
        public double GasRegolithDepth
        {
            get { return m_GasRegolithDepth; }
        }

        /// <summary>
        /// 瓦斯风化带下界的瓦斯含量（m3/t）
        /// </summary>
        public double GasRegolithContent
        {
            get { return m_GasRegolithContent; }
        }

        /// <summary>
        /// 缺省瓦斯压力梯度（MPa/m）
        /// </summary>
        public double DefaultGrads
        {
            get { return m_DefaultGrads; }
        }

        /// <summary>
        /// 危险区边界平滑的最大允许偏移（米）
        /// </summary>
        public double SmoothMaxAllowableOffset
        {
            get { return m_SmoothMaxAllowableOffset; }
        }
    }
}
