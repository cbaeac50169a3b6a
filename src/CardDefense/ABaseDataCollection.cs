using System;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// Base of every data collection. DataCollectionFactory adds one component per subclass to its
    /// own game object; a collection reaches the services and the other collections through the
    /// factories.
    /// </summary>
    public abstract class ABaseDataCollection : MonoBehaviour
    {
        protected ABaseDataCollection()
        {
        }

        /// <summary>
        /// The record of the player held by PlayerCollection; null before login.
        /// </summary>
        protected PlayerData CurrentPlayerData
        {
            get { return DataCollectionFactory.CurrentPlayerData; }
        }

        protected T GetService<T>() where T : AService
        {
            return AMonoSingleton<ServiceFactory>.Instance.GetService<T>();
        }

        protected T GetCollection<T>() where T : ABaseDataCollection
        {
            return DataCollectionFactory.GetCollection<T>();
        }

        public virtual void PrintInfo()
        {
            Debug.Log(string.Format("{0}::PrintInfo", this));
        }
    }

    /// <summary>
    /// A collection of records of one kind, kept in load order. Collections holding one record
    /// (player, formation, vip) use Get and Set.
    /// </summary>
    public abstract class ABaseDataCollection<T> : ABaseDataCollection where T : class
    {
        protected List<T> dataList = new List<T>();

        protected ABaseDataCollection()
        {
        }

        public int dataCount
        {
            get { return dataList.Count; }
        }

        /// <summary>
        /// The first record, or null when the collection is empty.
        /// </summary>
        public T Get()
        {
            return dataList.Count > 0 ? dataList[0] : null;
        }

        /// <summary>
        /// Makes data the only record; null empties the collection.
        /// </summary>
        public void Set(T data)
        {
            dataList.Clear();
            if (data != null)
            {
                Add(data);
            }
        }

        /// <summary>
        /// Adds a record once; null and a record already held are refused.
        /// </summary>
        public virtual bool Add(T data)
        {
            if (data != null && !dataList.Contains(data))
            {
                dataList.Add(data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the record held for data (data itself once added), or null when it can't be
        /// added.
        /// </summary>
        public virtual T Merge(T data)
        {
            if (data == null)
            {
                return null;
            }
            if (dataList.Contains(data) || Add(data))
            {
                return data;
            }
            return null;
        }

        public bool Remove(T data)
        {
            if (data != null)
            {
                return dataList.Remove(data);
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            dataList.RemoveAt(index);
        }

        public T ElementAt(int index)
        {
            return dataList[index];
        }

        public bool Contains(T data)
        {
            return data != null && dataList.Contains(data);
        }

        public T Find(Predicate<T> match)
        {
            return dataList.Find(match);
        }

        public List<T> FindAll(Predicate<T> match)
        {
            return dataList.FindAll(match);
        }

        /// <summary>
        /// Replaces every record with those of list, each going through Add; a null list (no
        /// reply) leaves the collection as it is.
        /// </summary>
        public void ResetAll(List<T> list)
        {
            if (list == null)
            {
                return;
            }
            dataList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                Add(list[i]);
            }
        }

        public List<T> ToList()
        {
            return new List<T>(dataList);
        }

        public T[] ToArray()
        {
            return dataList.ToArray();
        }

        /// <summary>
        /// Asks the server for the records; the base collection has nothing to load and returns
        /// null.
        /// </summary>
        public virtual NetworkFrame NetworkLoad()
        {
            return null;
        }

        protected virtual void Update()
        {
        }

        public override void PrintInfo()
        {
            Debug.Log(string.Format("{0}::PrintInfo - total {1} data.", this, dataList.Count));
        }
    }
}
