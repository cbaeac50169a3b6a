/*
 * Generic base for CSV-backed game data tables keyed by integer id. A subclass passes itself as
 * TIns and its row class as TItem, and its constructor calls Load(path). That method reads either
 * a local Resources text asset or a gzip stream from FileManager, and both routes end in
 * Load(byte[]). The parser turns the first CSV row into camelCase headers, builds one TItem per
 * following row by matching headers to field names through reflection and SetValue, and stores the
 * rows in mDict. Init creates the shared instance that Instance returns, and lookups then read
 * mDict.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Unity.IO.Compression;
using System.Globalization;
using System.Reflection;
using System.Linq;
using AlbeRex;

namespace CardDefense
{
    /// <summary>
    /// 数据表基类。
    /// TItem是实际数据行定义，TIns继承DataTable然后传到泛型参数里面，
    /// 这样是为了专用数据表可以添加更多的函数
    /// </summary>
    public class DataTable<TIns, TItem> : ITable
        where TIns : new() 	// The instance class.
        where TItem : DataItem, new()
    {
        // The static instance.
        private static TIns mInstance;

        // 数据表所在的目录和表名
        private string resPath;

        // 数据存储表地址 [id, DataItem]
        protected Dictionary<int, TItem> mDict = new Dictionary<int, TItem>();

        // 第一行的列名，从CSV的第一行读出
        protected string[] mHeaders;

        // 构造函数
        public DataTable()
        {
        }

        // 实例属性
        public static TIns Instance
        {
            // Stays null until Init has been called.
            get { return mInstance; }
        }

        // 是否已经被初始化
        public static bool IsAwake
        {
            get { return mInstance != null; }
        }

        // 初始化函数，初始化时一些逻辑可以写在这里
        public static void Init()
        {
            // The table classes used here are classes, so default(TIns) is null and a new TIns is
            // built. That constructor performs the Load, so calling Init again reloads the data
            // into a replacement instance.
            mInstance = (null == (TIns)default(TIns))
                ? new TIns()
                : (TIns)default(TIns);
        }

        // 取得数据的Key列表
        public Dictionary<int, TItem>.KeyCollection Keys
        {
            get { return mDict.Keys; }
        }

        // 取得数据的行列表
        public Dictionary<int, TItem>.ValueCollection Values
        {
            get { return mDict.Values; }
        }

        /// <summary>
        /// 移除此函数会导致正式版无法正常加载table
        /// </summary>
        public static bool CompilerHints(Dictionary<int, TItem>.Enumerator en)
        {
            UnityEngine.Debug.Log(string.Format("CompilerHints {0} {1}", en.Current.Key, en.Current.Value));
            return en.Current.Value.id == new TItem().id;
        }

        // 表转换为字符串后，得到的是此表的名称
        public override string ToString()
        {
            // Only the last path segment is kept, so log lines show a table name such as db_drop
            // rather than its folder.
            return System.IO.Path.GetFileName(resPath);
        }

        /// <summary>
        /// 从本地资源加载数据表
        /// </summary>
        public void LoadFromLocal()
        {
            // resPath is treated as a path under a Unity Resources folder; a missing asset only
            // logs and leaves the table empty.
            var bundle = UnityEngine.Resources.Load(resPath);
            if (bundle == null)
            {
                UnityEngine.Debug.Log(string.Format("Miss '{0}'.", resPath));
                return;
            }

            var assetBundle = (UnityEngine.TextAsset)bundle;
            if (assetBundle == null)
            {
                UnityEngine.Debug.Log(string.Format("Invalid TextAsset '{0}'.", resPath));
                return;
            }

            // The asset's raw bytes go to the same CSV parser the remote path uses.
            Load(assetBundle.bytes);
        }

        /// <summary>
        /// 加载远程资源
        /// </summary>
        public void LoadFromRemote()
        {
            // The returned stream is disposed by the using block; when it is null an error is
            // logged and the table stays empty.
            using (var file = FileManager.Instance.OpenTable(resPath))
            {
                if (file == null)
                {
                    UnityEngine.Debug.LogError(string.Format("Miss resource '{0}'", resPath));
                    return;
                }

                // Remote tables arrive gzip-compressed, so the stream is decompressed before
                // parsing.
                using (var gzStream = new GZipStream(file, CompressionMode.Decompress))
                {
                    using (var tempFile = new MemoryStream(512))
                    {
                        var guff = new byte[512];
                        var bytesRead = 0;
                        // Read returns 0 only at end of stream, and each chunk is written with the
                        // length actually read; 1300 bytes of data could come as reads of 512, 512
                        // and 276.
                        while ((bytesRead = gzStream.Read(guff, 0, guff.Length)) > 0)
                        {
                            tempFile.Write(guff, 0, bytesRead);
                        }

                        // The whole decompressed table is buffered in memory before parsing.
                        Load(tempFile.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// 启动的时候只有一份默认数据库，其他数据库要由服务器发送
        /// </summary>
        protected void Load(string strResPath)
        {
            // resPath must be set first because both loaders and ToString read it.
            resPath = strResPath;
            // Before GameConfigDefined is initialised there is no config to consult, so local
            // tables are used; after that the useLocalTables flag decides.
            if (!GameConfigDefined.IsAwake || GameConfigDefined.Instance.useLocalTables)
                LoadFromLocal();
            else
                LoadFromRemote();
        }

        // 将表数据更新到内存表里
        protected void Load(byte[] bytes)
        {
            var br = new ByteReader(bytes);

            var row = new BetterList<string>();
            try
            {
                // A fixed culture keeps title-casing of header parts independent of the device
                // locale.
                var ti = new CultureInfo("en-US", false).TextInfo;
                row = br.ReadCSV();
                mHeaders = new string[row.size];
                for (int i = 0; i < row.size; ++i)
                {
                    // Each header is split on underscores, its first part is lowercased, the other
                    // parts are title-cased, and the parts are joined: item1_id becomes item1Id
                    // and DROP_PIC becomes dropPic. Converted headers contain no underscores, so a
                    // field whose name has one is never matched.
                    var splits = row[i].Split('_');
                    if (splits.Length > 0)
                        splits[0] = splits[0].ToLower();
                    for (int j = 1; j < splits.Length; ++j)
                        splits[j] = ti.ToTitleCase(splits[j].ToLower());

                    mHeaders[i] = string.Join(string.Empty, splits);
                }

                row = br.ReadCSV();
                // Rows are read until ReadCSV returns null. i is the data-row index, 0 for the
                // first row after the headers, and is used only in error messages.
                for (int i = 0; row != null; ++i)
                {
                    try
                    {
                        var itm = NewItemWithRow(row);
                        Add(itm);
                    }
                    catch (FormatException e)
                    {
                        // A FormatException skips just this row after logging it. Any other
                        // exception stops the load but keeps the rows already added; this includes
                        // an OverflowException from an out-of-range number and the
                        // IndexOutOfRangeException rethrown by NewItemWithRow, which both escape
                        // to the outer catch.
                        UnityEngine.Debug.LogError(string.Format("{0} ({1}): {2}", this, i, StringUtils.StringJoin(row.ToArray()) + "\n" + e));
                    }

                    row = br.ReadCSV();
                }

                // The count is of distinct ids, since rows sharing an id overwrite one another in
                // Add.
                UnityEngine.Debug.Log(string.Format("" + this + " loaded {0} items.", mDict.Keys.Count));
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(string.Format("{0}: {1}", this, StringUtils.StringJoin(row.ToArray()) + "\n" + ex));
            }
        }

        // 从一行新建数据
        protected TItem NewItemWithRow(BetterList<string> pRow)
        {
            var itm = new TItem();
            // The raw header and cell arrays are kept on the item alongside the typed fields.
            itm.header = mHeaders;
            itm.data = pRow.ToArray();
            // Every public and non-public instance field of the row type is compared against every
            // converted header by exact, case-sensitive name.
            Type t = itm.GetType();

            // 通过反射找到
            foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic
                | BindingFlags.FlattenHierarchy
                | BindingFlags.Instance))
            {
                string name = field.Name;
                // If two columns convert to the same name, both are applied in column order; since
                // empty cells are ignored, the last non-empty one wins.
                for (int i = 0; i < mHeaders.Length; ++i)
                {
                    string fieldName = mHeaders[i];
                    if (fieldName == name)
                    {
                        string value = null;
                        try
                        {
                            // Rows shorter than the header row give null for the missing cells,
                            // which leaves the field at its default.
                            value = i >= pRow.size ? null : pRow[i];
                            SetValue(itm, field, value);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            // Exceptions are rethrown with the field name and the column index or
                            // offending text, so the load log points at the cell.
                            throw new IndexOutOfRangeException(string.Format("Invalid {0} [{1}]", field.Name, i));
                        }
                        catch (FormatException)
                        {
                            throw new FormatException(string.Format("Invalid {0} '{1}''", field.Name, value));
                        }
                    }
                }
            }

            return itm;
        }

        // 添加一条数据
        protected virtual void Add(TItem itm)
        {
            // Rows are keyed by id; a later row with an existing id replaces the earlier one.
            mDict[itm.id] = itm;
        }

        // 根据字段和值设置数据行的某一列
        protected virtual bool SetValue(TItem pItem, FieldInfo pField, string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                // 如果没有设置，或者设置了一个空值，那么就应当使用默认值（其实已经用了默认值，默认值肯定是C#语义的默认值）
                return true;
            }

            // Booleans are stored as integers: 0 is false and any other integer is true, while
            // text such as true throws FormatException.
            if (pField.FieldType == typeof(bool))
                pField.SetValue(pItem, int.Parse(strValue) != 0);
            else if (pField.FieldType == typeof(float))
            {
                float value;
                // A trailing percent sign scales by one hundredth, so 25% becomes 0.25; with
                // invariant culture the decimal separator is always a dot.
                if (strValue.EndsWith("%", StringComparison.Ordinal))
                {
                    var num = float.Parse(strValue.Substring(0, strValue.Length - 1), CultureInfo.InvariantCulture);
                    value = num * 0.01f;
                }
                else
                    value = float.Parse(strValue, CultureInfo.InvariantCulture);
                pField.SetValue(pItem, value);
            }
            else if (pField.FieldType == typeof(int))
                pField.SetValue(pItem, int.Parse(strValue));
            else if (pField.FieldType == typeof(string))
                pField.SetValue(pItem, strValue);
            else if (pField.FieldType == typeof(Int16))
                pField.SetValue(pItem, Int16.Parse(strValue));
            else if (pField.FieldType == typeof(DateTime))
            {
                DateTime date;
                if (!DateTime.TryParse(strValue, out date))
                {
                    // Unparseable dates fall back to the default DateTime value instead of failing
                    // the row.
                    date = new DateTime();
                }
                pField.SetValue(pItem, date);
            }
            else if (pField.FieldType == typeof(DateTime?))
                pField.SetValue(pItem, DateTimeUtils.TryParseDateTime(strValue));
            else if (pField.FieldType.IsEnum)
            {
                int result = 0;
                // Enum cells may hold either the numeric value or the member name; the number is
                // tried first.
                if (int.TryParse(strValue, out result))
                    pField.SetValue(pItem, EnumUtils.GetEnumValue(pField.FieldType, result));
                else
                    pField.SetValue(pItem, EnumUtils.GetEnumValue(pField.FieldType, strValue));
            }
            else
            {
                // Other field types, such as the int[] fields of some rows, are left untouched.
                // NewItemWithRow ignores the false result, so subclasses fill such fields
                // themselves after Load.
                return false;
            }

            return true;
        }

        // 实现IEnumerable，返回Key的枚举器
        public IEnumerable<int> GetKeys()
        {
            return mDict.Keys;
        }

        // 实现IEnumerable，返回行枚举器
        public Dictionary<int, TItem>.Enumerator GetEnumerator()
        {
            // A public GetEnumerator lets foreach run over a table instance directly, yielding
            // KeyValuePair<int, TItem> entries.
            return mDict.GetEnumerator();
        }

        /// <summary>
        /// 将表内容保存到标准DataItem字典
        /// </summary>
        public Dictionary<int, DataItem> ToBaseDictionary()
        {
            var baseDict = new Dictionary<int, DataItem>();
            foreach (var item in mDict)
            {
                // Keys are already unique, so Add cannot collide; the items themselves are shared
                // with this table, not copied.
                baseDict.Add(item.Key, item.Value);
            }
            return baseDict;
        }

        /// <summary>
        /// 通过关键词id获取一行数据
        /// </summary>
        public TItem GetData(int iId)
        {
            // Ids of zero or below mean no reference and return null without logging; a positive
            // id missing from the table logs an error and also returns null.
            if (iId <= 0)
                return default(TItem);
            TItem row = null;
            if (!mDict.TryGetValue(iId, out row))
            {
                UnityEngine.Debug.LogError(string.Format("{0}: Miss Id {1}", this, iId));
                return default(TItem);
            }

            return row;
        }
        public bool Contains(int id)
        {
            // Same id rule as GetData, but a miss is reported only through the return value.
            if (id <= 0)
                return false;
            return mDict.ContainsKey(id);
        }
        public bool Contains(TItem data)
        {
            if (data != null)
                return Contains(data.id);
            return false;
        }
        /// <summary>
		/// 将数据库数据转换为List
        /// 注意，该方法效率有待考证，逐步用foreach替换、使用该方法前确认项目的GC承受情况
        /// </summary>
        public List<TItem> GetValueList()
        {
            // Allocates a new list on every call.
            return new List<TItem>(Values);
        }
        public List<T> GetValueList<T>() where T : TItem
        {
            return GenericUtils.CastList<T>(Values);
        }
        public int Count
        {
            get
            {
                return mDict.Count;
            }
        }

        public DataItem Find(Predicate<DataItem> predicate)
        {
            if (predicate != null)
            {
                // Linear scan in dictionary order that returns the first match, or null when
                // nothing matches or no predicate is given.
                foreach (var item in Values)
                {
                    if (predicate(item))
                        return item;
                }
            }
            return null;
        }
    }
}
