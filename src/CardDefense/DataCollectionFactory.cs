/*
 * Runs as a singleton component whose GameObject hosts every data collection as its own component,
 * each created on first request. On Start it adds one component for each concrete
 * ABaseDataCollection type in the assembly. LoadAll and SaveAll ask each collection that
 * implements ILoadRecord or ISaveRecord for a NetworkFrame and keep the non-null frames in
 * frameList. IsDone polls that list until every frame reports done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using AlbeRex.Extensions;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class DataCollectionFactory : AMonoSingleton<DataCollectionFactory>
    {
        /// <summary>
        /// Holds pending network frames from load and save passes. FrameCount and IsDone share it,
        /// and only IsDone empties it.
        /// </summary>
        private List<NetworkFrame> frameList = new List<NetworkFrame>();

        public DataCollectionFactory()
        {
        }

        public static int FrameCount
        {
            get { return Instance.frameList.Count; }
        }

        /// <summary>
        /// Reading this has a side effect: once every frame is done, it clears frameList, so
        /// FrameCount drops to 0. An empty list also reads as done.
        /// </summary>
        public static bool IsDone
        {
            get
            {
                List<NetworkFrame> frameList = Instance.frameList;

                for (int i = 0; i < frameList.Count; ++i)
                {
                    if (!frameList[i].isDone)
                    {
                        return false;
                    }
                }

                frameList.Clear();
                return true;
            }
        }

        /// <summary>
        /// Delegates to PlayerCollection, so collections that read CurrentPlayerData get null until
        /// a player is set there.
        /// </summary>
        public static PlayerData CurrentPlayerData
        {
            get
            {
                PlayerCollection playerCollection = Instance.GetDataCollection<PlayerCollection>();
                if (playerCollection != null)
                {
                    return playerCollection.Get();
                }
                return null;
            }
            set
            {
                PlayerCollection playerCollection = Instance.GetDataCollection<PlayerCollection>();
                if (playerCollection != null)
                {
                    playerCollection.Set(value);
                }
            }
        }
        #region MONO

        private void Start()
        {
            Init();
        }
        #endregion

        /// <summary>
        /// ABaseDataManager를 상속하는 모든 Component들을 초기화
        /// </summary>
        public void Init()
        {
            // Skips types whose name contains the base name, such as the generic base named
            // ABaseDataCollection`1, so only concrete subclasses get added.
            foreach (Type at in Assembly.GetExecutingAssembly().GetTypes())
            {
                // 아이템 쪽은 이걸 무시...
                if (at.Name.Contains(baseDataCollectionType.Name))
                    continue;

                if (at.FindBase(tt => tt == baseDataCollectionType) != null)
                {
                    GetDataCollection(at);
                }
            }
        }
        private static readonly Type baseDataCollectionType = typeof(ABaseDataCollection);

        public Component GetDataCollection(Type t)
        {
            if (t != null)
            {
                if (t.FindBase(tt => tt == baseDataCollectionType) != null)
                {
                    // Get-or-add keeps at most one component per collection type on this
                    // GameObject.
                    Component temp = this.gameObject.GetComponent(t);
                    if (temp == null)
                    {
                        temp = this.gameObject.AddComponent(t);
                    }
                    return temp;
                }
            }
            // Reached for a null type or one not deriving from ABaseDataCollection; the caller
            // gets null.
            Debug.LogError(string.Format("{0}::GetDataManager - unexpect error. type '{1}' isn't inherit [ABaseDataCollection].", this.ToString(), t != null ? t.Name : "null"));
            return null;
        }

        public T GetDataCollection<T>() where T : ABaseDataCollection
        {
            T temp = this.gameObject.GetComponent<T>();
            if (temp == null)
            {
                temp = this.gameObject.AddComponent<T>();
            }
            return temp;
        }

        /// <summary>
        /// ABaseDataCollection을 상속한 class들을 가져오는 함수
        /// <para>주의 - 하이 데이터는 사용불가능.</para>
        /// </summary>
        /// <typeparam name="T">ABaseDataManager를 상속해야합니다.</typeparam>
        public static T GetCollection<T>() where T : ABaseDataCollection
        {
            return Instance.GetDataCollection<T>();
        }

        public void SaveAll()
        {
            // Collects only the components present at this moment, so collections not yet added by
            // Init or GetDataCollection are left out.
            StartCoroutine(SaveAllCoroutine(gameObject.GetComponents<ABaseDataCollection>()));
        }

        private IEnumerator SaveAllCoroutine(ABaseDataCollection[] colls)
        {
            if (colls == null)
                yield break;

            for (int i = 0; i < colls.Length; ++i)
            {
                ABaseDataCollection dm = colls[i];

                if (dm is ISaveRecord)
                {
                    ISaveRecord dmsr = (ISaveRecord)dm;
                    NetworkFrame frame = dmsr.Save();
                    if (frame != null)
                    {
                        frameList.Add(frame);
                    }
                    // Yields once after each ISaveRecord, spreading the Save calls over successive
                    // frames. Components that don't save take no extra frame.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Calls every ILoadRecord synchronously in one pass. Loaders with no current player return
        /// null and add nothing to frameList.
        /// </summary>
        public void LoadAll()
        {
            foreach (ABaseDataCollection dm in gameObject.GetComponents<ABaseDataCollection>())
            {
                if (dm is ILoadRecord)
                {
                    ILoadRecord dmsr = (ILoadRecord)dm;
                    NetworkFrame frame = dmsr.Load();

                    if (frame != null)
                    {
                        frameList.Add(frame);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same work as LoadAll but runs one loader per frame, like SaveAllCoroutine.
        /// </summary>
        private IEnumerator LoadAllCoroutine(ABaseDataCollection[] colls)
        {
            if (colls == null)
                yield break;

            for (int i = 0; i < colls.Length; ++i)
            {
                ABaseDataCollection dm = colls[i];

                if (dm is ILoadRecord)
                {
                    ILoadRecord dmsr = (ILoadRecord)dm;
                    NetworkFrame frame = dmsr.Load();
                    if (frame != null)
                    {
                        frameList.Add(frame);
                    }
                    yield return null;
                }
            }
        }

        public void PrintAllInfo()
        {
            // Calls PrintInfo on every collection component currently on this GameObject.
            ABaseDataCollection[] colls = gameObject.GetComponents<ABaseDataCollection>();
            for (int i = 0; i < colls.Length; ++i)
            {
                colls[i].PrintInfo();
            }
        }
    }
}
