/*
 * Carries one client request for protobuf: DataProto payloads under tag 1, and string parameters
 * under tag 2 that include the command name. Both collections are created on first read, so
 * callers can add to them without null checks. Clear empties them in place, so references already
 * handed out see the emptied state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
namespace CardDefense
{
    [ProtoContract]
    public class ClientRequestProto
    {
        const string COMMAND_NAME = "cmd";

        private List<DataProto> _DataList;
        private Dictionary<string, string> _Parameters;

        public List<DataProto> GetMissingDataList()
        {
            if (DataList == null) DataList = new List<DataProto>();
            return DataList;
        }
        /// <summary>
        /// Skips null and anything already in the list. Contains uses Equals, which DataProto does
        /// not override, so a duplicate means the same object. Returns true only when the list
        /// grew.
        /// </summary>
        public bool AddMissingData(DataProto data)
        {
            if (data != null)
            {
                var ldata = GetMissingDataList();
                if (!ldata.Contains(data))
                {
                    ldata.Add(data);
                    return true;
                }
            }
            return false;
        }

        [ProtoMember(1)]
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
        [ProtoMember(2)]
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
        /// Stored as the "cmd" entry of Parameters. The getter gives null when that entry is
        /// absent. The setter overwrites or adds, so repeated assignment never throws on a
        /// duplicate key.
        /// </summary>
        public string Command
        {
            get
            {
                if (Parameters.ContainsKey(COMMAND_NAME))
                    return Parameters[COMMAND_NAME];
                else
                    return null;
            }
            set
            {
                if (Parameters.ContainsKey(COMMAND_NAME))
                    Parameters[COMMAND_NAME] = value;
                else
                    Parameters.Add(COMMAND_NAME, value);
            }
        }

        public void Clear()
        {
            if (DataList != null)
            {
                DataList.Clear();
            }
            if (Parameters != null)
            {
                Parameters.Clear();
            }
        }
    }
}
