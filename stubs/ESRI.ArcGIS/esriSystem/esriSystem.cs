// ArcObjects 替身（stand-in）：ESRI.ArcGIS.esriSystem 的 IArray / Array / ArrayClass 与 IClone。
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>
    /// ArcObjects' IArray also has Insert, Remove and RemoveAll; this stub has only Count,
    /// get_Element and Add.
    /// </summary>
    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object unk);
    }

    /// <summary>coclass 名（代码总是写全名 ESRI.ArcGIS.esriSystem.Array）。按引用存放对象。</summary>
    public class Array : IArray
    {
        readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }
        public object get_Element(int index) { return items[index]; }
        public void Add(object unk) { items.Add(unk); }
    }

    /// <summary>代码也把它当变量类型直接调用 Add，所以成员是公开的类成员。</summary>
    public class ArrayClass : Array
    {
    }

    public interface IClone
    {
        /// <summary>深拷贝。</summary>
        IClone Clone();
    }
}
