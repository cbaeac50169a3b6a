// Stand-in for the Unity engine (UnityEngine): the internal player loop (object registry, lifecycle calls by name,
// coroutine scheduler, Invoke, delayed Destroy, Instantiate). Not a Unity API; driven through StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Keeps lists of live objects, behaviours, coroutines, pending Invoke calls and destroys, and
	/// caches method lookups by type and name. RunFrame marks a frame, waits on pending WWW
	/// requests and advances time. It then calls Start on live behaviours not yet started, followed
	/// by FixedUpdate, Update, due Invokes, coroutines, LateUpdate and end-of-frame coroutines.
	/// Last, it destroys what is due or pending until nothing is left. A coroutine is a stack of
	/// enumerators that is stepped until it yields a wait. Instantiate rebuilds a hierarchy, then
	/// copies fields, remapping references to the cloned objects. Reset destroys the root objects
	/// and clears the lists.
	/// </summary>
	internal static class Engine
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> s_Invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
		static readonly List<KeyValuePair<Object, float>> s_DelayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> s_PendingDestroys = new List<Object>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Lifecycle = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static bool s_InFrame;
		internal static int s_FrameCount;

		const int WaitFrame = 0, WaitTime = 1, WaitEndOfFrame = 2, WaitCoroutine = 3, WaitWWW = 4;

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static GameObject[] AllGameObjects()
		{
			return s_GameObjects.ToArray();
		}

		// ---- reflection ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == 0)
					{
						found = m;
						break;
					}
					if (n == 1 && found == null)
						found = m;
				}
			}
			s_Methods[key] = found;
			return found;
		}

		static MethodInfo FindLifecycle(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (s_Lifecycle.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			s_Lifecycle[key] = found;
			return found;
		}

		internal static object SafeInvoke(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindLifecycle(mb.GetType(), name);
			return m == null ? null : SafeInvoke(mb, m, null);
		}

		// ---- lifecycle ----

		static bool IsLive(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;
		}

		internal static void CallAwake(MonoBehaviour mb)
		{
			if (mb.m_Awoken)
				return;
			mb.m_Awoken = true;
			Call(mb, "Awake");
		}

		internal static void CallEnable(MonoBehaviour mb)
		{
			if (mb.m_EnableCalled)
				return;
			mb.m_EnableCalled = true;
			Call(mb, "OnEnable");
		}

		internal static void CallDisable(MonoBehaviour mb)
		{
			if (!mb.m_EnableCalled)
				return;
			mb.m_EnableCalled = false;
			Call(mb, "OnDisable");
		}

		static void CollectTree(GameObject go, List<GameObject> list, bool onlyActiveSelf)
		{
			if (onlyActiveSelf && !go.m_ActiveSelf && list.Count > 0)
				return;
			list.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray())
				CollectTree(child.m_GameObject, list, onlyActiveSelf);
		}

		internal static void HierarchyActiveChanged(GameObject root, bool active)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree, true);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
						continue;
					if (active)
					{
						if (!go.activeInHierarchy)
							continue;
						CallAwake(mb);
						if (mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy)
							CallEnable(mb);
					}
					else
					{
						if (go.activeInHierarchy)
							continue;
						CallDisable(mb);
						StopCoroutines(mb, co => true);
					}
				}
			}
		}

		internal static Component AddComponent(GameObject go, Type type, Component unused)
		{
			if (go == null || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent with an invalid type: " + type);
				return null;
			}
			if (type == typeof(Transform))
				return go.transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type rt in req.m_Types)
				{
					if (rt != null && go.GetComponent(rt) == null)
						AddComponent(go, rt, null);
				}
			}
			Component c = CreateRaw(go, type);
			if (c is MonoBehaviour mb && go.activeInHierarchy)
			{
				CallAwake(mb);
				if (mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy)
					CallEnable(mb);
			}
			return c;
		}

		static Component CreateRaw(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour mb)
				s_Behaviours.Add(mb);
			return c;
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			// A delay is timed from Time.time. With no delay, a Destroy during a frame waits for
			// the frame's end, but outside a frame it happens at once; Unity always waits.
			if (t > 0f)
				s_DelayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (s_InFrame)
				s_PendingDestroys.Add(obj);
			else
				DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			if (obj is GameObject go)
				DestroyGameObject(go);
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
				DestroyComponent(c);
			else
				obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(root, tree, false);
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
						CallDisable(mb);
				}
			}
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
					{
						if (mb.m_Awoken)
							Call(mb, "OnDestroy");
						StopCoroutines(mb, co => true);
						s_Behaviours.Remove(mb);
					}
					c.m_Destroyed = true;
				}
				go.m_Destroyed = true;
				s_GameObjects.Remove(go);
			}
			Transform t = root.transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				CallDisable(mb);
				if (mb.m_Awoken)
					Call(mb, "OnDestroy");
				StopCoroutines(mb, co => true);
				s_Behaviours.Remove(mb);
			}
			if (c.m_GameObject != null)
				c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return CloneGameObject(go, position, rotation, null);
			if (original is Component comp)
			{
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				CloneGameObject(comp.m_GameObject, position, rotation, map);
				return (Object)map[comp];
			}
			// Other objects are cloned shallowly, so a cloned texture shares its pixel array with
			// the original, unlike a Unity copy.
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)clone.Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneGameObject(GameObject src, Vector3? position, Quaternion? rotation, Dictionary<object, object> map)
		{
			if (map == null)
				map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneNode(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map, 0);
			if (root.activeInHierarchy)
				HierarchyActiveChanged(root, true);
			return root;
		}

		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.layer = src.layer;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			if (parent != null)
			{
				dt.m_Parent = parent;
				parent.m_Children.Add(dt);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component copy = CreateRaw(dst, c.GetType());
				if (c is Behaviour b)
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_Children)
				CloneNode(child.m_GameObject, dt, map, pairs);
			return dst;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || ((int)f.Attributes & 0x0080) != 0 || (depth == 0 && typeof(Delegate).IsAssignableFrom(f.FieldType)))
						continue;
					if (!standIn && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					object value = f.GetValue(src);
					bool ok;
					object copy = CloneValue(value, map, depth, out ok);
					if (ok)
						f.SetValue(dst, copy);
				}
			}
		}

		static object CloneValue(object value, Dictionary<object, object> map, int depth, out bool ok)
		{
			ok = true;
			if (value == null)
				return null;
			if (value is Object o)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (value is Delegate)
				return value;
			if (depth > 7)
			{
				ok = false;
				return null;
			}
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					bool eok;
					object e = CloneValue(arr.GetValue(i), map, depth + 1, out eok);
					copy.SetValue(eok ? e : arr.GetValue(i), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					bool eok;
					object e = CloneValue(item, map, depth + 1, out eok);
					list.Add(eok ? e : item);
				}
				return list;
			}
			// A Dictionary is copied entry by entry here; Unity does not serialize dictionaries,
			// so a Unity clone keeps the field's initial value.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return Activator.CreateInstance(t, value);
			if ((((int)t.Attributes & 0x2000) != 0 && t.Assembly != typeof(object).Assembly) || t.Assembly == typeof(Engine).Assembly)
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			// Other reference types are shared with the original here; Unity does not serialize
			// them, so a Unity clone keeps its own initial value.
			return value;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_GameObject != null ? owner.m_GameObject.name : "") + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Owner == (object)owner && !c.m_Done && match(c))
					c.m_Done = true;
			}
		}

		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					c.m_Done = true;
					Debug.LogException(e, c.m_Owner);
					return;
				}
				if (c.m_Done)
					return;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
					{
						c.m_Done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				if (y is Coroutine other)
				{
					if (other.m_Done)
						continue;
					c.m_WaitKind = WaitCoroutine;
					c.m_WaitOn = other;
					return;
				}
				c.m_ResumeFrame = s_FrameCount + 1;
				if (y is WaitForSeconds w)
				{
					c.m_WaitKind = WaitTime;
					c.m_ResumeTime = Time.time + w.m_Seconds;
				}
				else if (y is WaitForEndOfFrame)
				{
					c.m_WaitKind = WaitEndOfFrame;
					if (s_InFrame)
						c.m_ResumeFrame = s_FrameCount;
				}
				else if (y is WWW)
				{
					c.m_WaitKind = WaitWWW;
					c.m_WaitOn = y;
				}
				else
					c.m_WaitKind = WaitFrame;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done)
					continue;
				if (c.m_Owner.m_Destroyed || c.m_Owner.m_GameObject == null || !c.m_Owner.m_GameObject.activeInHierarchy)
				{
					c.m_Done = true;
					continue;
				}
				bool ready;
				switch (c.m_WaitKind)
				{
					case WaitTime:
						ready = !endOfFrame && s_FrameCount >= c.m_ResumeFrame && Time.time >= c.m_ResumeTime;
						break;
					case WaitEndOfFrame:
						ready = endOfFrame && s_FrameCount >= c.m_ResumeFrame;
						break;
					case WaitCoroutine:
						ready = !endOfFrame && ((Coroutine)c.m_WaitOn).m_Done;
						break;
					case WaitWWW:
						ready = !endOfFrame && s_FrameCount >= c.m_ResumeFrame && ((WWW)c.m_WaitOn).isDone;
						break;
					default:
						ready = !endOfFrame && s_FrameCount >= c.m_ResumeFrame;
						break;
				}
				if (ready)
					Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- invoke ----

		internal static void Invoke(MonoBehaviour owner, string methodName, float time)
		{
			s_Invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(owner, new KeyValuePair<string, float>(methodName, Time.time + time)));
		}

		static void RunInvokes()
		{
			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.Value.Value > Time.time && !inv.Key.m_Destroyed)
					continue;
				s_Invokes.Remove(inv);
				if (inv.Key.m_Destroyed)
					continue;
				MethodInfo m = FindLifecycle(inv.Key.GetType(), inv.Value.Key);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + inv.Key.GetType().Name + "." + inv.Value.Key + " couldn't be called.");
				else
					SafeInvoke(inv.Key, m, null);
			}
		}

		// ---- frame ----

		internal static void RunFrame()
		{
			s_InFrame = true;
			s_FrameCount++;
			try
			{
				WWW.WaitWhilePending(Time.s_Step);
				Time.Advance();
				MonoBehaviour[] all = s_Behaviours.ToArray();
				foreach (MonoBehaviour mb in all)
				{
					if (!mb.m_Started && IsLive(mb))
					{
						mb.m_Started = true;
						if (Call(mb, "Start") is IEnumerator routine)
							StartCoroutine(mb, routine, "Start");
					}
				}
				// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times a
				// frame by its fixed timestep.
				foreach (MonoBehaviour mb in all)
				{
					if (mb.m_Started && IsLive(mb))
						Call(mb, "FixedUpdate");
				}
				foreach (MonoBehaviour mb in all)
				{
					if (mb.m_Started && IsLive(mb))
						Call(mb, "Update");
				}
				RunInvokes();
				RunCoroutines(false);
				foreach (MonoBehaviour mb in all)
				{
					if (mb.m_Started && IsLive(mb))
						Call(mb, "LateUpdate");
				}
				RunCoroutines(true);
				foreach (var d in s_DelayedDestroys.ToArray())
				{
					if (d.Value <= Time.time)
					{
						s_DelayedDestroys.Remove(d);
						s_PendingDestroys.Add(d.Key);
					}
				}
				while (s_PendingDestroys.Count > 0)
				{
					Object[] pending = s_PendingDestroys.ToArray();
					s_PendingDestroys.Clear();
					foreach (Object o in pending)
						DestroyNow(o);
				}
			}
			finally
			{
				s_InFrame = false;
			}
		}

		internal static void CallQuit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed)
					Call(mb, "OnApplicationQuit");
			}
		}

		internal static void Reset()
		{
			s_InFrame = false;
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (!go.m_Destroyed && go.transform.m_Parent == null)
					DestroyNow(go);
			}
			foreach (GameObject go in s_GameObjects)
				go.m_Destroyed = true;
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DelayedDestroys.Clear();
			s_PendingDestroys.Clear();
			s_FrameCount = 0;
		}
	}
}
