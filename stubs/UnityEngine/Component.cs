// Stand-in for the Unity engine (UnityEngine): Component and Behaviour, the parts attached to a GameObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Lookups go through the owning GameObject, giving null, default or an empty array when there
	/// is none. Changing Behaviour.enabled calls OnEnable or OnDisable only for an awoken, live
	/// MonoBehaviour.
	/// </summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override string GetName()
		{
			return m_GameObject != null ? m_GameObject.name : null;
		}

		internal override void SetName(string value)
		{
			if (m_GameObject != null)
				m_GameObject.name = value;
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.transform : null; }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Collider2D collider2D
		{
			get { return GetComponent<Collider2D>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}

		public Rigidbody2D rigidbody2D
		{
			get { return GetComponent<Rigidbody2D>(); }
		}

		public T GetComponent<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T);
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject != null ? m_GameObject.GetComponent(type) : null;
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(false) : default(T);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject != null ? m_GameObject.GetComponents<T>() : new T[0];
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy && mb.m_Awoken)
				{
					if (value)
						Engine.CallEnable(mb);
					else
						Engine.CallDisable(mb);
				}
			}
		}
	}
}
