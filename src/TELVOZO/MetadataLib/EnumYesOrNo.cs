/*
 * Maps stored integer flags: 0 reads as No, 1 as Yes.
 */
namespace IXVOTEC.TELVOZO.MetadataLib
{
    /// <summary>
    /// 是否（与属性字段中的取值一致）
    /// </summary>
    public enum EnumYesOrNo
    {
        No = 0,
        Yes = 1
    }
}
