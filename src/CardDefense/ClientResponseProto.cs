/*
 * Holds one server response as protobuf reads it: a result code, DataProto payloads, string
 * parameters and one message object. The list and dictionary are created on first read, and the
 * helpers reach them through GetMissingDataList and GetMissingParameters, so none of them sees
 * null. The Convert methods cast every payload to the caller's subtype, while FirstOrDefault tests
 * only the first one. The ParseParameter methods turn a missing or unreadable value into zero.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace CardDefense
{
    [ProtoContract]
    public class ClientResponseProto
    {
        /// <summary>
        /// Several names share each value, so Enum.ToString on a value may return any alias;
        /// compare results by value, not by name. Failed is 1 and Fail is 2.
        /// </summary>
        public enum Result : int
        {
            None = 0,
            // The serializer leaves success (wire 0) off and reads an absent field as 0, so success is 0.
            Success = 0,
            Fail = 2,
            SUCCESS = Success, Ok = Success, success = Success, Sucess = Success, Result_Success = Success,
            Failed = 1, GENERIC_ERROR = Failed,
            Goback = Fail, FAIL_EXCEPTION = Fail,
        }

        /// <summary>
        /// None and Success are 0, which is also the value when the field is absent from the payload.
        /// </summary>
        [ProtoMember(1)]
        public Result CurrentResult;
        private List<DataProto> _DataList;
        private Dictionary<string, string> _Parameters;
        [ProtoMember(4)]
        public DataProto Message;

        /// <summary>
        /// Casts every element to T, so a payload of another subtype throws InvalidCastException.
        /// An empty list yields a zero-length array.
        /// </summary>
        public T[] ConvertDataArray<T>() where T : DataProto
        {
            var vDataList = GetMissingDataList();
            if (vDataList.Count > 0)
            {
                var vArray = new T[vDataList.Count];
                for (int i = 0; i < vDataList.Count; i++)
                {
                    vArray[i] = (T)vDataList[i];
                }
                return vArray;
            }
            return new T[0];
        }
        /// <summary>
        /// Same casting rule as ConvertDataArray, but it builds a new List each call, so adding to
        /// the result does not change DataList.
        /// </summary>
        public List<T> ConvertDataList<T>() where T : DataProto
        {
            var vDataList = GetMissingDataList();
            var vList = new List<T>();
            if (vDataList.Count > 0)
            {
                for (int i = 0; i < vDataList.Count; i++)
                {
                    vList.Add((T)vDataList[i]);
                }
            }
            return vList;
        }
        /// <summary>
        /// ConvertAll casts all elements at once, so a bad cast throws here rather than during
        /// iteration. The returned struct enumerator needs MoveNext before Current is read.
        /// </summary>
        public List<T>.Enumerator ConvertDataIEnumerable<T>() where T : DataProto
        {
            var vDataList = GetMissingDataList();

            return vDataList.ConvertAll(d => (T)d).GetEnumerator();
        }

        public List<DataProto> GetMissingDataList()
        {
            if (DataList == null) DataList = new List<DataProto>();
            return DataList;
        }

        [ProtoMember(2)]
        public List<DataProto> DataList
        {
            get
            {
                if (_DataList == null) _DataList = new List<DataProto>(); return _DataList;
            }
            set
            {
                _DataList = value;
            }
        }
        public Dictionary<string, string> GetMissingParameters()
        {
            if (Parameters == null) Parameters = new Dictionary<string, string>();
            return Parameters;
        }
        [ProtoMember(3)]
        public Dictionary<string, string> Parameters
        {
            get
            {
                if (_Parameters == null) _Parameters = new Dictionary<string, string>(); return _Parameters;
            }
            set
            {
                _Parameters = value;
            }
        }

        /// <summary>
        /// Returns 0 for a null or empty key, a missing key, an empty value, or text that
        /// int.TryParse rejects. For example, "12" gives 12, while "3.5" or "abc" give 0. A stored
        /// zero and a missing value therefore look the same.
        /// </summary>
        public int ParseParameterToInt(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                var vParameters = GetMissingParameters();
                if (vParameters.ContainsKey(key) && !string.IsNullOrEmpty(vParameters[key]))
                {
                    var vInt = 0;
                    int.TryParse(vParameters[key], out vInt);
                    return vInt;
                }
            }
            return 0;
        }
        /// <summary>
        /// Same fallbacks as ParseParameterToInt, using float.TryParse; for example, "2.5" gives
        /// 2.5f, and "x" gives 0f.
        /// </summary>
        public float ParseParameterToFloat(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                var vParameters = GetMissingParameters();
                if (vParameters.ContainsKey(key) && !string.IsNullOrEmpty(vParameters[key]))
                {
                    var vFloat = 0f;
                    float.TryParse(vParameters[key], out vFloat);
                    return vFloat;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Looks only at element 0. For a list of [MailProto, PlayerProto],
        /// FirstOrDefault&lt;PlayerProto&gt;() returns null even though a match follows.
        /// </summary>
        public T FirstOrDefault<T>() where T : DataProto
        {
            var vDataList = GetMissingDataList();
            if (vDataList != null && vDataList.Count > 0 && vDataList[0] is T)
            {
                return (T)vDataList[0];
            }
            return null;
        }
    }
}
