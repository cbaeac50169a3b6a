/*
 * Static helpers for Unity objects and saved data. One group builds objects: it loads and clones
 * prefabs from Resources, builds chains of named children from slash-separated paths, and replaces
 * one child with another. Another group stores objects in PlayerPrefs as Base64 text of
 * BinaryFormatter output, using one shared formatter, and the load methods reverse that. A third
 * group builds, checks and deletes .ser file paths under UnityDefined.DATA_DIRECTORY, and
 * PrintInfo logs the contents of lists and dictionaries recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

using AlbeRex;
using System.Linq;

using Renmeto.UnityEngine.Extensions;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 针对Unity封装的工具类，独立于具体项目
    /// </summary>
    public class UnityUtil
    {
        /// <summary>
        /// One formatter instance is shared by every save and load below.
        /// </summary>
        private static BinaryFormatter _bf = new BinaryFormatter();

        /// <summary>
        /// 校正音量值
        /// </summary>
        /// <param name="volume">原始音量</param>
        /// <returns>音量被校正到0-1范围</returns>
        public static float CorrectVolumeValue(float volume)
        {
            // Clamps to 0..1: -0.2 gives 0, 1.5 gives 1, and 0.4 is returned as is.
            if (volume < 0)
            {
                volume = 0;
            }
            else if (volume > 1)
            {
                volume = 1;
            }
            return volume;
        }

        /// <summary>
        /// 创建游戏物体上的组件，如果传入资源名称，则游戏对象Clone或Regist这个资源；否则只创建名称为组件名的游戏物体
        /// </summary>
        /// <typeparam name="TComponent">组件类型</typeparam>
        /// <param name="resources">预制模型的资源名称</param>
        /// <returns>游戏物体上的组件</returns>
        public static TComponent Create<TComponent>(string resources = null)
            where TComponent : Component
        {
            // An empty name or a prefab that fails to load falls through to a new bare object, so
            // the caller still gets a component.
            if (!string.IsNullOrEmpty(resources))
            {
                GameObject go = Create(resources);
                if (go != null)
                {
                    // 一个资源中未必含有TComponnet类型组件，这里将需要的组件先添加上而后返回
                    return NGUITools.AddMissingComponent<TComponent>(go);
                }
            }
            // The new object is named after the component type; for example, Create<AudioSource>()
            // gives an object named AudioSource.
            return new GameObject(typeof(TComponent).Name).AddComponent<TComponent>();
        }

        /// <summary>
        /// 实例化预设上的组件
        /// </summary>
        /// <param name="resources">预制模型的资源名称</param>
        /// <returns>预设上的组件</returns>
        public static GameObject Create(string resources)
        {
            if (!string.IsNullOrEmpty(resources))
            {
                // Returns null when no GameObject prefab exists at that Resources path, because
                // Create(GameObject) returns null for a null prefab.
                GameObject prefab = Resources.Load<GameObject>(resources);
                return Create(prefab);
            }
            return null;
        }

        /// <summary>
        /// 创建游戏物体
        /// </summary>
        /// <param name="prefab">预制模型</param>
        /// <returns>游戏物体</returns>
        public static GameObject Create(GameObject prefab)
        {
            if (prefab != null)
            {
                // Instantiate clones the prefab without setting a parent.
                return global::UnityEngine.Object.Instantiate(prefab) as GameObject;
            }
            return null;
        }

        /// <summary>
        /// 构造游戏物体并设置父子关系，结构形如A/B/C
        /// </summary>
        /// <param name="name">游戏物体名称</param>
        /// <returns>最上层的父物体</returns>
        public static GameObject AddGameObject(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                GameObject parentGo = null;
                GameObject childGo = null;
                name = name.Trim();
                // Backslashes are treated like slashes, and empty segments are skipped, so "A//B"
                // and "A\B" both give A with child B.
                name = name.Replace("\\", "/");
                string[] gameObjectNames = name.Split('/');
                foreach (string gameObjectName in gameObjectNames)
                {
                    if (!string.IsNullOrEmpty(gameObjectName))
                    {
                        GameObject go = new GameObject(gameObjectName);
                        // The first name becomes the returned root, and each later one is appended
                        // under the previous one: A/B/C gives A, then B under A, then C under B,
                        // and returns A.
                        if (parentGo == null)
                        {
                            parentGo = childGo = go;
                        }
                        else
                        {
                            go.transform.AppendTo(childGo.transform);
                            childGo = go;
                        }
                    }
                }
                // Null when every segment was empty, as with "/".
                return parentGo;
            }
            return null;
        }

        /// <summary>
        /// 父物体上添加子物体，并组成父子关系
        /// </summary>
        /// <param name="go">父游戏对象</param>
        /// <param name="childName">子游戏对象名称，如果是父-子-孙格式，会添加孙对象</param>
        /// <param name="notRepeat">不重复添加，如果一个物体有多个相同名称的子物体</param>
        /// <returns>子游戏对象</returns>
		public static GameObject AddChild(GameObject go, string childName, bool notRepeat = false)
		{
            // A null parent object passes null on, which makes the result null.
            Transform trans = AddChild(go != null ? go.transform : null, childName, notRepeat);
            if (trans != null)
            {
                return trans.gameObject;
            }
			return null;
		}

        /// <summary>
        /// 父物体上添加子物体，并组成父子关系
        /// </summary>
        /// <param name="trans">父变换</param>
        /// <param name="childName">子游戏对象名称，如果是父-子-孙格式，会添加孙对象</param>
        /// <param name="notRepeat">不重复添加，如果一个物体有多个相同名称的子物体</param>
        /// <returns>子变换</returns>
		public static Transform AddChild(Transform trans, string childName, bool notRepeat = false)
		{
            if (trans == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(childName))
            {
                // An empty name creates a child called NewChild.
                childName = "NewChild";
            }
			childName = childName.Trim();
			childName = childName.Replace("\\", "/");
			// Names are split on UnityDefined.SEPARATORS after backslashes become slashes, and
			// empty entries are dropped.
			string[] childTransNames = childName.Split(UnityDefined.SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            Transform childTrans = null;
			foreach (string childTransName in childTransNames)
			{
				if (string.IsNullOrEmpty(childTransName))
				{
					continue;
				}
				if (childTrans == null)
				{
                    // With notRepeat, an existing child of that name is reused; otherwise a new
                    // one is created even when a child with the same name already exists.
                    childTrans = trans.Find(childTransName);
                    if (childTrans == null || !notRepeat)
                    {
                        childTrans = new GameObject(childTransName).transform;
                        childTrans.AppendTo(trans);
                    }
				}
				else
				{
                    // The same rule one level deeper, starting from the child found or made in the
                    // previous step.
                    Transform child = childTrans.Find(childTransName);
                    if (child == null || !notRepeat)
                    {
                        child = new GameObject(childTransName).transform;
                        child.AppendTo(childTrans);
                    }
                    childTrans = child;
				}
			}
            // Returns the deepest transform. For example, AddChild(root, "UI/Panel", true) with
            // root/UI present reuses UI and returns Panel under it. Returns null if no names
            // remain after splitting.
            return childTrans;
		}

        /// <summary>
        /// 替换子游戏物体
        /// </summary>
        /// <param name="oldGo">旧物体</param>
        /// <param name="newGo">新物体</param>
        public static void ReplaceChild(GameObject oldGo, GameObject newGo)
        {
            // Null objects become null transforms, which the overload below handles.
            ReplaceChild(oldGo != null ? oldGo.transform : null, newGo != null ? newGo.transform : null);
        }

        /// <summary>
        /// 替换子变换
        /// </summary>
        /// <param name="oldTrans">旧变换</param>
        /// <param name="newTrans">新变换</param>
        public static void ReplaceChild(Transform oldTrans, Transform newTrans)
        {
            // Nothing happens when the old transform is null, or when the old and new transforms
            // are the same.
            if (oldTrans != null)
            {
                if (newTrans == null)
                {
                    // 如果没有新变换，则将旧变换毁掉
                    oldTrans.gameObject.Destroy();
                }
                else if (oldTrans != newTrans)
                {
                    // 如果要替换的是同一个对象，则无需操作
                    Transform parent = oldTrans.parent;
                    // The new transform is moved only when the old one has a parent. If the old
                    // one sits at the root, the new one stays where it is; the old one is
                    // destroyed either way.
                    if (parent != null)
                    {
                        // 如果旧变换有父结点，则为新变换赋值到旧结点上
                        newTrans.AppendTo(parent);
                    }
                    oldTrans.gameObject.Destroy();
                }
            }
        }

        /// <summary>
        /// 获取修正后的目录， //Folder1/Folder2 --> Assets/Folder1/Folder2/
        /// </summary>
        /// <param name="directory">目录地址</param>
        /// <param name="autoCorrect">是否自动修正</param>
        /// <returns></returns>
		public static string GetFilterAndFixFullAssetsDirectory(string directory, bool autoCorrect = false)
		{
			if (!string.IsNullOrEmpty(directory))
			{
				if (autoCorrect)
				{
					// StandardFilterPath runs first, so the checks below see its result.
					directory = AlbeRex.StringUtils.StandardFilterPath(directory);
				}
				// Only one leading slash is stripped, then Assets/ is added and a trailing slash
				// ensured. "/Sprites" gives "Assets/Sprites/", and "Assets/Sprites/" is returned
				// unchanged.
				if (directory.StartsWith("/"))
				{
					directory = directory.Substring(1);
				}
				if (!directory.StartsWith("Assets/"))
				{
					directory = "Assets/" + directory;
				}
				if (!directory.EndsWith("/"))
				{
					directory = directory + "/";
				}
				return directory;
			}
			return null;
		}

        /// <summary>
        /// 从Base64格式加载一个PlayerPref对象
        /// </summary>
        /// <param name="prefKey">PlayerPref中的键</param>
        /// <returns>PlayerPref中的值，并非结构体类型</returns>
        public static object LoadPlayerPrefs(string prefKey)
        {
            // A missing key or an empty stored string returns null instead of being deserialized.
            if (!PlayerPrefs.HasKey(prefKey))
            {
                return null;
            }
            string serialized = PlayerPrefs.GetString(prefKey, string.Empty);
            if (serialized == string.Empty)
            {
                return null;
            }
            // Reverses SavePlayerPrefs: the Base64 text becomes bytes again, and the shared
            // formatter rebuilds the object from them.
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(serialized));
            return _bf.Deserialize(ms);
        }

        /// <summary>
        /// 从Base64格式加载一个PlayerPref对象
        /// </summary>
        /// <typeparam name="TData">PlayerPref中的键的值类型</typeparam>
        /// <param name="prefKey">PlayerPref中的键</param>
        /// <returns>PlayerPref中的值，并非结构体类型</returns>
        public static TData LoadPlayerPrefs<TData>(string prefKey) where TData : class
        {
            // A stored object of another type makes the cast throw; a null result passes through.
            return (TData)LoadPlayerPrefs(prefKey);
        }

        /// <summary>
        /// 加载所有关注PlayerPref，并在字典中统一返回
        /// </summary>
        /// <param name="keys">关注的键</param>
        /// <returns>以公共键为键的值</returns>
        public static Dictionary<string, object> LoadAllPlayerPrefs(string[] keys)
        {
            if (keys != null && keys.Length > 0)
            {
                Dictionary<string, object> prefs = new Dictionary<string, object>();
                for (int ix = 0; ix < keys.Length; ix++)
                {
                    string key = keys[ix];
                    // Duplicate keys are loaded once, and keys with nothing stored map to null.
                    if (!prefs.ContainsKey(key))
                    {
                        object pref = LoadPlayerPrefs(key);
                        prefs.Add(key, pref);
                    }
                }
                return prefs;
            }
            // A null or empty key array returns null, not an empty dictionary.
            return null;
        }

        /// <summary>
        /// 保存一个可序列化的对象到PlayerPref中，如果对象为null则将PlayerPref置为空字符串，而不是移除，移除请使用PlayerPref.DeleteKey
        /// </summary>
        /// <param name="prefKey">PlayerPref中的键</param>
        /// <param name="serializableObject">可序列化的对象</param>
        public static void SavePlayerPrefs(string prefKey, object serializableObject)
        {
            // An empty key is ignored. This method only calls PlayerPrefs.SetString;
            // PlayerPrefs.Save is called by SaveAllPlayerPrefs.
            if (!string.IsNullOrEmpty(prefKey))
            {
                string serialized = null;
                if (serializableObject != null)
                {
                    MemoryStream ms = new MemoryStream();
                    // The BinaryFormatter output is Base64 encoded because PlayerPrefs stores
                    // text.
                    _bf.Serialize(ms, serializableObject);
                    Byte[] bytes = ms.ToArray();
                    serialized = Convert.ToBase64String(bytes);
                }
                PlayerPrefs.SetString(prefKey, serialized);
            }
        }

        /// <summary>
        /// 将所有可序列化的对象保存到PlayerPref中
        /// </summary>
        /// <param name="serialzableDic">包含了可序列化的对象的字典</param>
        public static void SaveAllPlayerPrefs(Dictionary<string, object> serialzableDic)
        {
            if (serialzableDic != null)
            {
                // Each pair is written through SavePlayerPrefs, then PlayerPrefs.Save runs once
                // for the whole batch; a null dictionary skips the save.
                for (int ix = 0; ix < serialzableDic.Count; ix++)
                {
                    SavePlayerPrefs(serialzableDic.ElementAt(ix).Key, serialzableDic.ElementAt(ix).Value);
                }
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 获取数据文件的路径，文件名不带扩展名，扩展名恒为.ser
        /// </summary>
        /// <param name="FileNameUnExtension">不带扩展名的文件名</param>
        /// <returns>完整的数据文件路径</returns>
        public static string GetDataPath(string FileNameUnExtension)
        {
            if (!string.IsNullOrEmpty(FileNameUnExtension))
            {
				// For example, "player" gives DATA_DIRECTORY + "/player.ser"; DeleteData and
				// ExistData build the same path.
				return UnityDefined.DATA_DIRECTORY + "/" + FileNameUnExtension + ".ser";
            }
            return null;
        }

        /// <summary>
        /// 删除数据文件，如果文件不存在，也返回true
        /// </summary>
        /// <param name="FileNameUnExtension">不带扩展名的文件名</param>
        /// <returns>执行结果</returns>
        public static bool DeleteData(string FileNameUnExtension)
        {
            if (!string.IsNullOrEmpty(FileNameUnExtension))
            {
				// File.Delete raises no error for an absent file, so true is returned either way;
				// only an empty name gives false.
				File.Delete(UnityDefined.DATA_DIRECTORY + "/" + FileNameUnExtension + ".ser");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测数据文件是否存在
        /// </summary>
        /// <param name="FileNameUnExtension">不带扩展名的文件名</param>
        /// <returns>执行结果</returns>
        public static bool ExistData(string FileNameUnExtension)
        {
            if (!string.IsNullOrEmpty(FileNameUnExtension))
            {
				return File.Exists(UnityDefined.DATA_DIRECTORY + "/" + FileNameUnExtension + ".ser");
            }
            return false;
        }

        /// <summary>
        /// 打印各种信息
        /// </summary>
        /// <param name="info">各种信息</param>
        public static void PrintInfo(object info)
        {
            // Called with no name, so the header line shows an empty name.
            PrintInfo(null, info);
        }

        /// <summary>
        /// 打印各种信息
        /// </summary>
        /// <param name="name">集合名称</param>
        /// <param name="info">各种信息</param>
        public static void PrintInfo(object name, object info)
        {
            if (info != null)
            {
                // Only lists (arrays included) and dictionaries are logged. Any other object
                // passed at the top level prints nothing, and a string is not an IList.
                if (info is System.Collections.IList)        // 同样适用于C#数组
                {
                    System.Collections.IList collection = (System.Collections.IList)info;
                    // The header logs the collection's ToString, the name and the element count.
                    Debug.Log(string.Format("PrintInfo - type '{0}', {1} infos: {2}", collection, name, collection.Count));
                    for (int ix = 0; ix < collection.Count; ix++)
                    {
                        object item = collection[ix];
                        Debug.Log(string.Format("{0} => {1}", ix, item));
                        if (item == null)
                        {
                            continue;
                        }
                        // Each non-null element is logged and then passed back in with its index
                        // as the name, so nested lists and dictionaries print level by level.
                        // Plain values appear only in the line above.
                        PrintInfo(ix, item);
                    }
                }
                else if (info is System.Collections.IDictionary) // C#中的DictionPary
                {
                    System.Collections.IDictionary collection = (System.Collections.IDictionary)info;
                    Debug.Log(string.Format("PrintInfo - type '{0}', {1} infos: {2}", collection, name, collection.Count));
                    foreach (object key in collection.Keys)
                    {
                        object item = collection[key];
                        Debug.Log(string.Format("{0} => {1}", key, item));
                        if (item == null)
                        {
                            continue;
                        }
                        // Same recursion, with the dictionary key as the name.
                        PrintInfo(key, item);
                    }
                }
            }
        }
    }
}
