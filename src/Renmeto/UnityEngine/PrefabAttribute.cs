/*
 * Stores a resource path as Path. It can appear at most once per class, and it is inherited by
 * subclasses.
 */
using System;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 指定單例元件的預設資源路徑（Resources 下，不含副檔名），AMonoSingleton 以此載入並實例化
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class PrefabAttribute : Attribute
    {
        /// <summary>
        /// 預設資源路徑
        /// </summary>
        public string Path { get; private set; }

        public PrefabAttribute(string path)
        {
            Path = path;
        }
    }
}
