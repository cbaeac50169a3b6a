using UnityEngine;

namespace Renmeto.UnityEngine.Extensions
{
    /// <summary>
    /// Unity 相關的共用定義
    /// </summary>
    public static class UnityDefined
    {
        /// <summary>
        /// 路徑分隔符號，用來拆分 A/B/C 形式的物件路徑
        /// </summary>
        public static readonly char[] SEPARATORS = new char[] { '/', '\\' };

        /// <summary>
        /// 資料檔（.ser）存放的目錄
        /// </summary>
        public static string DATA_DIRECTORY
        {
            get { return Application.persistentDataPath; }
        }
    }
}
