// Stand-in for the Unity engine (UnityEngine): built-in components (camera, light, renderers, colliders, rigidbodies,
// animation, animator, audio, particles). They hold their values and do nothing: no drawing, physics, sound or animation.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Built-in components keep what is set on them; LayerMask hands out layers and Animator keeps
	/// parameters by hash.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public static Camera main
		{
			// Returns the first Camera found; Unity returns the first enabled camera tagged
			// MainCamera.
			get { return Object.FindObjectOfType(typeof(Camera)) as Camera; }
		}

		public float orthographicSize { get; set; } = 5f;

		/// <summary>
		/// Treats the camera as orthographic over the fixed 960x640 screen, so point (960, 640) at
		/// size 5 lands at (7.5, 5) from the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
			float y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
			Vector3 p = transform.position;
			return new Vector3(p.x + x, p.y + y, p.z + position.z);
		}
	}

	public sealed class Light : Behaviour
	{
	}

	public class Renderer : Component
	{
		Material m_Material;

		public Material material
		{
			// Builds a Diffuse material when none is set, and otherwise returns the shared
			// material itself, where Unity hands out a copy for each renderer.
			get
			{
				if (m_Material == null)
					m_Material = new Material(Shader.Find("Diffuse"));
				return m_Material;
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }

		public Vector2 size { get; set; } = new Vector2(1f, 1f);
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	public sealed class Rigidbody : Component
	{
	}

	public enum CollisionDetectionMode2D
	{
		None = 0,
		Discrete = 0,
		Continuous = 1,
	}

	public sealed class Rigidbody2D : Component
	{
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }

		public float gravityScale { get; set; } = 1f;

		public bool isKinematic { get; set; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// Always empty here; Unity returns the colliders that overlap the circle.
		/// </summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			return new Collider2D[0];
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};

		public static int NameToLayer(string layerName)
		{
			lock (s_Layers)
			{
				int layer;
				if (layerName == null)
					return -1;
				// An unknown name gets a new layer: 8 for the first, then 9 and so on up to 31,
				// and -1 after that. Unity returns -1 for any undefined layer.
				if (!s_Layers.TryGetValue(layerName, out layer))
				{
					layer = 8 + s_Layers.Count - 5;
					if (layer > 31)
						return -1;
					s_Layers[layerName] = layer;
				}
				return layer;
			}
		}
	}

	public sealed class AnimationState
	{
		public float normalizedTime { get; set; }

		public float time { get; set; }

		public float length
		{
			get { return 0f; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public void Play()
		{
		}

		public void Play(string animation)
		{
		}

		public void PlayQueued(string animation)
		{
		}

		public void Rewind()
		{
		}

		public void Sample()
		{
		}

		public void Stop()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>().GetEnumerator();
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_NameHash;
		internal float m_NormalizedTime;

		public int nameHash
		{
			get { return m_NameHash; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float length
		{
			get { return 0f; }
		}

		public bool loop
		{
			get { return false; }
		}
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		AnimatorStateInfo m_State;

		public float speed { get; set; } = 1f;

		public bool logWarnings { get; set; } = true;

		public int layerCount
		{
			get { return 1; }
		}

		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
				hash = (hash ^ b) * 16777619;
			return (int)hash;
		}

		public bool GetBool(int id)
		{
			bool value;
			return m_Bools.TryGetValue(id, out value) && value;
		}

		public void SetBool(int id, bool value)
		{
			m_Bools[id] = value;
		}

		public float GetFloat(int id)
		{
			float value;
			return m_Floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetFloat(int id, float value)
		{
			m_Floats[id] = value;
		}

		public void SetTrigger(int id)
		{
			m_Bools[id] = true;
		}

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return m_State;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_State.m_NameHash = stateNameHash;
			m_State.m_NormalizedTime = normalizedTime < 0f ? 0f : normalizedTime;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Rebind()
		{
		}

		public void Update(float deltaTime)
		{
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public float pitch { get; set; } = 1f;

		public float volume { get; set; } = 1f;

		public bool isPlaying
		{
			get { return false; }
		}

		public void Play()
		{
		}

		public void Pause()
		{
		}

		public void Stop()
		{
		}
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPaused { get; private set; }

		public void Play(bool withChildren)
		{
			isPaused = false;
		}

		public void Pause(bool withChildren)
		{
			isPaused = true;
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}
}
