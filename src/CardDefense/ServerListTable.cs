/*
 * Lists game servers loaded from db_serverlist, each with a name, a host string, a load status and
 * an enabled flag. GetServItems copies the rows and can drop disabled ones. GetNewestItem sorts
 * the enabled rows by id through CompareTo and returns the one with the highest id, or null when
 * none is enabled. GetRealHost parses an item's host string into host or host:port form.
 */
namespace CardDefense
{
    using System;
    using AlbeRex;
    using UnityEngine;

    public class ServerListTable : DataTable<ServerListTable, ServerListTable.Item>
    {
        public ServerListTable()
        {
            base.Load("db_serverlist");
        }

        public new static void CompilerHints()
        {
            CompilerHints(new ServerListTable().mDict.GetEnumerator());
        }

        public Item GetNewestItem()
        {
            Item[] servItems = this.GetServItems(false);
            if ((servItems != null) && (servItems.Length > 0))
            {
                Array.Sort<Item>(servItems);
                // After the ascending sort by id, the last element has the largest id.
                return servItems[servItems.Length - 1];
            }
            return null;
        }

        public Item[] GetServItems(bool includeUnabled)
        {
            // Works on a copy, so sorting the returned array does not reorder the table.
            System.Collections.Generic.List<Item> collection = new System.Collections.Generic.List<Item>(base.Values);
            if (!includeUnabled)
            {
                return collection.FindAll(o => o.enabled).ToArray();
            }
            return collection.ToArray();
        }

        public enum ServState
        {
            Normal = 1,
            Crowd = 2,
            Hot = 3
        }

        public class Item : DataItem, IComparable<Item>
        {
            public string serverName;
            public string host;
            public ServerListTable.ServState status;
            public bool enabled;

            public Item()
            {
            }

            public int CompareTo(Item other)
            {
                return this.id.CompareTo(other.id);
            }

            public string GetRealHost()
            {
                UriBuilder uriBuilder = this.GetUriBuilder();
                if (uriBuilder != null)
                {
                    // Port 80 or 0 adds no suffix, while port 8080 appends ":8080".
                    return (uriBuilder.Host + ((uriBuilder.Port == 80) || (uriBuilder.Port == 0) ? null : (":" + uriBuilder.Port)));
                }
                return null;
            }

            public UriBuilder GetUriBuilder()
            {
                UriBuilder uri;
                // When parsing fails, an error is logged and whatever TryParseUri left in uri is
                // returned. GetRealHost gives null when that is null.
                if (!NetUtils.TryParseUri(this.host, out uri))
                {
                    Debug.LogError(string.Format("{0}::GetUriBuilder - error", this));
                }
                return uri;
            }

            public override string ToString()
            {
                object[] args = new object[] { base.GetType().Name, this.serverName, this.host, this.status, this.enabled };
                return string.Format("[{0} : serverName={1}, host={2}, status={3}, enabled={4}]", args);
            }
        }
    }
}
