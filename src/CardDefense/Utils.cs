/*
 * Static Unity helpers for loading resources with a FileLoader fallback, building plane meshes and
 * flat textures, scaling between world units and UIRoot units, reparenting and searching
 * transforms, dumping hierarchies, colouring keywords in display text and logging missing values.
 * The class shares some static state. CreatePlane creates a Diffuse material once and gives it to
 * each plane it builds. GetUIRoot caches the UIRoot found on the main camera's root. CreatePlane
 * reads widthSegments and lengthSegments at call time, so they must be set before the call. The
 * null-check helpers all log through ErrorLog and negate its false result, so they report true
 * when something is missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq;
using AlbeRex;

namespace CardDefense
{
	public static class Utils
	{
		private const string AUDIO_RESOURCE_PATH = "Audios/";

		/// <summary>
		/// Created on the first CreatePlane call and assigned as sharedMaterial, so a change to it
		/// shows on every generated plane.
		/// </summary>
		static Material material;
		static UIRoot uiRoot;

		/// <summary>
		/// Both counts are divisors in CreatePlane and must be at least 1.
		/// </summary>
		public static int widthSegments = 1;
		public static int lengthSegments = 1;
		public enum Anchor
		{
			Center = 0,
			Bottom,
		}

		/// <summary>
		/// Resources is tried first; FileLoader is used only when that fails and FileLoader.isDone
		/// is set. A null or empty path returns null without loading anything.
		/// </summary>
		public static T LoadResource<T>(string resource)
			where T : UnityEngine.Object
		{
			if (!string.IsNullOrEmpty(resource))
			{
				T result = Resources.Load<T>(resource);
				if (result == null && FileLoader.isDone)
				{
					result = FileLoader.Load<T>(resource);
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// The fields are read by reflection, so if either is absent its part is replaced by
		/// placeholder text. For example, version "a" and versionCode 7 give "a.7".
		/// </summary>
		public static string GetFullBundleVersionName()
		{
			Type type = typeof(CurrentBundleVersion);
			var verField = FieldUtils.FindField(type, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, f => f.Name == "version");
			var codeField = FieldUtils.FindField(type, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, f => f.Name == "versionCode");
			return string.Format("{0}.{1}", verField != null ? verField.GetValue(null) : "unknowVersion", codeField != null ? codeField.GetValue(null) : "unknowCode");
		}

		/// <summary>
		/// The mesh lies in the XY plane at z = 0. With Center, x spans -fWidth/2..fWidth/2. With
		/// Bottom, the anchor y is -fLength/2, so vertex y becomes y*scaleY and the bottom edge
		/// sits at 0.
		/// </summary>
		public static GameObject CreatePlane(string strName, float fWidth, float fLength, Anchor eAnchor = Anchor.Center)
		{
			GameObject objGameObject = new GameObject();
			objGameObject.name = strName;
			Vector2 v2Anchor;

			switch (eAnchor)
			{
				case Anchor.Center:
					v2Anchor = Vector2.zero;
					break;
				case Anchor.Bottom:
					v2Anchor = new Vector2(0, -fLength / 2);
					break;
				default:
					v2Anchor = Vector2.zero;
					break;
			}
			MeshFilter mf = objGameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
			objGameObject.AddComponent(typeof(MeshRenderer));

			Mesh m = new Mesh();
			m.name = objGameObject.name;
			// With 2 by 1 segments, hCount is 3 and vCount is 2, giving 6 vertices and 12 triangle
			// indices.
			int hCount = widthSegments + 1;
			int vCount = lengthSegments + 1;
			int numTriangles = widthSegments * lengthSegments * 6;
			int numVertices = hCount * vCount;

			Vector3[] vertices = new Vector3[numVertices];
			Vector2[] uvs = new Vector2[numVertices];
			int[] triangles = new int[numTriangles];
			int index = 0;
			float uvFactorX = 1.0f / widthSegments;
			float uvFactorY = 1.0f / lengthSegments;
			float scaleX = fWidth / widthSegments;
			float scaleY = fLength / lengthSegments;
			// Vertices are written row by row, so the vertex at (x, y) has index y*hCount + x,
			// which the triangle loop relies on.
			for (float y = 0.0f; y < vCount; y++)
			{
				for (float x = 0.0f; x < hCount; x++)
				{
					vertices[index] = new Vector3(x * scaleX - fWidth / 2f - v2Anchor.x, y * scaleY - fLength / 2f - v2Anchor.y, 0f);
					uvs[index++] = new Vector2(x * uvFactorX, y * uvFactorY);
				}
			}
			index = 0;
			for (int y = 0; y < lengthSegments; y++)
			{
				for (int x = 0; x < widthSegments; x++)
				{
					// Each quad becomes two triangles: bottom-left, top-left, bottom-right, then
					// top-left, top-right, bottom-right. For x = 0, y = 0 and hCount = 3, the
					// indices are 0,3,1 and 3,4,1.
					triangles[index] = (y * hCount) + x;
					triangles[index + 1] = ((y + 1) * hCount) + x;
					triangles[index + 2] = (y * hCount) + x + 1;
					triangles[index + 3] = ((y + 1) * hCount) + x;
					triangles[index + 4] = ((y + 1) * hCount) + x + 1;
					triangles[index + 5] = (y * hCount) + x + 1;
					index += 6;
				}
			}
			m.vertices = vertices;
			m.uv = uvs;
			m.triangles = triangles;
			m.RecalculateNormals();
			mf.sharedMesh = m;
			m.RecalculateBounds();
			if (material == null)
			{
				Shader s = Shader.Find("Diffuse");
				material = new Material(s);
			}
			objGameObject.renderer.sharedMaterial = material;
			return objGameObject;
		}

		public static Texture2D MakeTex(int width, int height, Color color)
		{
			Color[] pix = new Color[width * height];
			for (int i = 0; i < pix.Length; i++)
				pix[i] = color;

			Texture2D result = new Texture2D(width, height);
			result.SetPixels(pix);
			result.Apply();

			return result;
		}

		/// <summary>
		/// Only the right column and the top row get borderColor, because SetPixels fills rows from
		/// the bottom. A 3x3 texture has 5 border pixels.
		/// </summary>
		public static Texture2D MakeTex(int width, int height, Color color, Color borderColor)
		{
			Color[] pix = new Color[width * height];
			int index = 0;

			for (int h = 0; h < height; h++)
			{
				for (int w = 0; w < width; w++)
				{
					if (w == width - 1 || h == height - 1)
						pix[index++] = borderColor;
					else
						pix[index++] = color;
				}
			}

			Texture2D result = new Texture2D(width, height);
			result.SetPixels(pix);
			result.Apply();

			return result;
		}

		public static UIRoot GetUIRoot()
		{
			// Unity's bool conversion also treats a destroyed UIRoot as missing, so the lookup
			// runs again in that case. It needs Camera.main and a UIRoot on the camera's root
			// object.
			if (!uiRoot)
			{
				GameObject objCamera = Camera.main.transform.root.gameObject;
				uiRoot = objCamera.GetComponent<UIRoot>();
			}
			return uiRoot;
		}

		public static Vector3 LastMouseWorldPos()
		{
			// Input.mousePosition has a z of 0, so the point is taken at zero distance from the
			// camera.
			Vector3 v3Mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			return v3Mouse;
		}

		/// <summary>
		/// Only x and y are scaled, by activeHeight/2. With activeHeight 720 the factor is 360, so
		/// world y 1 becomes local 360.
		/// </summary>
		public static void WorldToLocalPos(ref Vector3 v3Pos)
		{
			float fFactor = GetUIRoot().activeHeight / 2f;
			v3Pos.y *= fFactor;
			v3Pos.x *= fFactor;
		}

		public static float worldToLocalPosScale
		{
			get
			{
				return GetUIRoot().activeHeight / 2f;
			}
		}

		public static float localToWorldPosScale
		{
			get
			{
				return 2f / GetUIRoot().activeHeight;
			}
		}

		/// <summary>
		/// Uses the inverse factor: 2/720 turns local 360 back into 1.
		/// </summary>
		public static void LocalToWorldPos2D(ref Vector2 v2Pos)
		{
			float fFactor = localToWorldPosScale;
			v2Pos.y *= fFactor;
			v2Pos.x *= fFactor;
		}

		/// <summary>
		/// Assigning parent keeps the world transform and changes the local values. Restoring the
		/// saved local position and scale keeps them as they were under the old parent. Rotation is
		/// not restored.
		/// </summary>
		public static void AddChild(GameObject pParent, GameObject pChild)
		{
			Vector3 v3LocalPos = pChild.transform.localPosition;
			Vector3 v3LocalSca = pChild.transform.localScale;
			pChild.transform.parent = pParent.transform;
			pChild.transform.localPosition = v3LocalPos;
			pChild.transform.localScale = v3LocalSca;
		}

		public static void AddChild(Transform pParent, GameObject pChild)
		{
			Vector3 v3LocalPos = pChild.transform.localPosition;
			Vector3 v3LocalSca = pChild.transform.localScale;
			pChild.transform.parent = pParent;
			pChild.transform.localPosition = v3LocalPos;
			pChild.transform.localScale = v3LocalSca;
		}

		public static void AddChild(Transform pParent, Transform pChild)
		{
			Vector3 v3LocalPos = pChild.localPosition;
			Vector3 v3LocalSca = pChild.localScale;
			pChild.parent = pParent;
			pChild.localPosition = v3LocalPos;
			pChild.localScale = v3LocalSca;
		}

		/// <summary>
		/// Depth-first search: each child is compared and then searched before its next sibling.
		/// The parent itself is never compared, and null means no match.
		/// </summary>
		public static Transform FindChildR(Transform pParent, String strName)
		{
			int iChildCount = pParent.childCount;
			for (int i = 0; i < iChildCount; ++i)
			{
				Transform pChild = pParent.GetChild(i);
				if (pChild.name == strName)
					return pChild;
				pChild = FindChildR(pChild, strName);
				if (pChild != null)
					return pChild;
			}

			return null;
		}

		public static Transform FindR(this Transform pParent, String strName)
		{
			int iChildCount = pParent.childCount;
			for (int i = 0; i < iChildCount; ++i)
			{
				Transform pChild = pParent.GetChild(i);
				if (pChild.name == strName)
					return pChild;
				pChild = FindR(pChild, strName);
				if (pChild != null)
					return pChild;
			}

			return null;
		}

		/// <summary>
		/// Same search, starting from the GameObject's transform.
		/// </summary>
		public static Transform FindR(this GameObject pParent, String strName)
		{
			int iChildCount = pParent.transform.childCount;
			for (int i = 0; i < iChildCount; ++i)
			{
				Transform pChild = pParent.transform.GetChild(i);
				if (pChild.name == strName)
					return pChild;
				pChild = FindR(pChild, strName);
				if (pChild != null)
					return pChild;
			}

			return null;
		}

		public static T GetCompFromSelfAndChildren<T>(GameObject pObj)
			where T : Component
		{
			T pComp = pObj.GetComponent<T>();
			if (pComp != null)
				return pComp;
			return pObj.GetComponentInChildren<T>();
		}

		/// <summary>
		/// Renderer.material gives the object its own material copy before the colour is set, and
		/// the call repeats for every child.
		/// </summary>
		public static void SetMaterialColorInChildren(GameObject pObj, Color vColor)
		{
			if (pObj.renderer != null)
				pObj.renderer.material.color = vColor;
			foreach (Transform pChild in pObj.transform)
			{
				SetMaterialColorInChildren(pChild.gameObject, vColor);
			}
		}

		public static void DebugLogFormat(UnityEngine.Object pObj, String strFormat, params object[] aArgs)
		{
			Debug.Log(String.Format(strFormat, aArgs), pObj);
		}

		public static void DebugLogFormat(String strFormat, params object[] aArgs)
		{
			Debug.Log(String.Format(strFormat, aArgs));
		}

		/// <summary>
		/// Handles only lambdas like () =&gt; captured.field, where the body reads a field of a
		/// constant (a closure object) and that field holds an EventDelegate.Callback. It returns a
		/// newline, the field name and the callback's declaring type. Any other shape returns null.
		/// </summary>
		public static String ToString<T>(Expression<Func<T>> expr)
		{
			if (expr.Body is MemberExpression)
			{
				MemberExpression memb = (MemberExpression)expr.Body;
				MemberInfo method = memb.Member;

				object obj = GetConstant(memb.Expression);

				if (method.MemberType == MemberTypes.Field && obj != null)
				{
					FieldInfo field = (FieldInfo)method;

					object objMethod = field.GetValue(obj);
					if (objMethod is EventDelegate.Callback)
					{
						EventDelegate.Callback callbackMethod = (EventDelegate.Callback)objMethod;
						return string.Format("{0}{1} {2}", Environment.NewLine, method.Name, callbackMethod.Method.DeclaringType);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only a direct constant yields a value; a longer member chain gives null, and ToString
		/// then returns null.
		/// </summary>
		static object GetConstant(Expression expression)
		{
			if (expression is ConstantExpression)
			{
				ConstantExpression constant = (ConstantExpression)expression;
				return constant.Value;
			}
			return null;
		}

		public static String ToString(EventDelegate.Callback callback)
		{

			if (callback == null)
				return null;
			return callback.Method.DeclaringType + Environment.NewLine;
		}

		public static String ToString(IEnumerator en)
		{
			if (en == null)
				return null;
			return en.ToString();
		}

		/// <summary>
		/// The object's own layer is left unchanged. Each recursive call gathers its whole subtree
		/// again, so deeper objects are set more than once to the same layer.
		/// </summary>
		public static void SetLayerToChildren(GameObject pObject, int iLayer)
		{
			foreach (Transform pChild in pObject.GetComponentsInChildren<Transform>())
			{
				if (pChild.gameObject == pObject)
					continue;
				pChild.gameObject.layer = iLayer;
				SetLayerToChildren(pChild.gameObject, iLayer);
			}
		}

		public static float GetSceneObjectPosZ(Vector3 vPos)
		{
			// The depth comes from the y position, so y 100 gives z -400.
			return vPos.y - 500;
		}

		public static void DeepDumpComponents(GameObject pObj)
		{
			DeepDumpComponents_r(pObj, 0);
		}

		/// <summary>
		/// Indent is two spaces per level, and components are indented one level deeper than their
		/// object.
		/// </summary>
		static void DeepDumpComponents_r(GameObject pObj, Int32 iLevel = 0)
		{
			Debug.Log(new String (' ', iLevel << 1) + pObj);
			Component[] aComps = pObj.GetComponents<Component>();
			foreach (Component pComp in aComps)
			{
				Debug.Log(new String (' ', (iLevel + 1) << 1) + pComp);
			}
			foreach (Transform pTrans in pObj.transform)
			{
				DeepDumpComponents_r(pTrans.gameObject, iLevel + 1);
			}
		}

		public static bool IsBlank(this string str)
		{
			// The string "0" also counts as blank.
			if (string.IsNullOrEmpty(str) || str == "0")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each bracket pair maps to an opening colour tag and the closing tag "[-]".
		/// </summary>
		static Dictionary<string, string> mStaticKeyword = new Dictionary<string, string>() {
			{"{", "[FF0000]"},
			{"}", "[-]"},
			{"<", "[00BFFF]"},
			{">", "[-]"},
		};
		public static string ChangeKeywordToColor(this string text)
		{
			//在尾巴加空格, 以防替换关键字「[-]」後面沒有东西而无法设定change event. 
			if (!string.IsNullOrEmpty(text))
			{
				// Keys are replaced one after another. The replacement tags contain none of the
				// key characters, so the order does not matter. "a{b}" becomes "a[FF0000]b[-] ".
				// Null or empty input returns null.
				if (text.LastIndexOf('>') == text.Length - 1 || text.LastIndexOf('}') == text.Length - 1)
				{
					text += ' ';
				}
				string retVal = text;
				foreach (KeyValuePair<string, string> elem in mStaticKeyword)
				{
					retVal = retVal.Replace(elem.Key, elem.Value);
				}
				return retVal;
			}
			return null;
		}

		/// <summary>
		/// The list is exposed through a mutable getter, so symbols added by callers change later
		/// ReplaceTextSymbol calls. The params-string overload uses only the first entry.
		/// </summary>
		static List<string> mDynamicReplaceSymbolList = new List<string>(){
			"##",
		};

		public static List<string> DynamicReplaceSymbolList
		{
			get
			{
				return mDynamicReplaceSymbolList;
			}
		}

		/// <summary>
		/// Turns the two characters backslash and n into a real newline.
		/// </summary>
		public static string FixOffLine(string source)
		{
			if (!string.IsNullOrEmpty(source))
			{
				source = source.Replace("\\n", "\n");
			}
			return source;
		}

		public static string ReplaceSlashNextLineToBackSlash(string source)
		{
			if (!string.IsNullOrEmpty(source))
			{
				// Same as FixOffLine, but for the forward-slash form "/n".
				source = source.Replace("/n", "\n");
			}
			return source;
		}

		public static string ReplaceTextSymbol(this string text, params string[] subjects)
		{
			return StringUtils.MatchReplaces(text, DynamicReplaceSymbolList.ElementAtOrDefault(0), subjects);
		}

		public static string ReplaceTextSymbol(string text, Dictionary<string, string> subjectDic)
		{
			return StringUtils.MatchReplaces(text, DynamicReplaceSymbolList.ToArray(), subjectDic);
		}

		public static string ReplaceTextSymbol(string text, params string[][] GroupFields)
		{
			return StringUtils.MatchReplaces(text, DynamicReplaceSymbolList.ToArray(), GroupFields);
		}

		public static AudioClip ResouceAudioLoad(string name)
		{
			// Skips Resources and loads straight through FileLoader under the Audios/ prefix.
			return FileLoader.Load<AudioClip>(AUDIO_RESOURCE_PATH + name);
		}

		/// <summary>
		/// Always returns false; IsNull and IsNullOrEmpty negate it to signal a missing value.
		/// </summary>
		public static bool ErrorLog(string errLog)
		{
			Debug.LogWarning(errLog);
			return false;
		}

		/// <summary>
		/// Every public instance field is checked. A field holding an array castable to object[] is
		/// also checked element by element, logged as name[i]. Every null is logged instead of
		/// stopping at the first one, and the result is true if any was found.
		/// </summary>
		public static bool CheckPublicFieldsHaveNull(object checkObject)
		{
			FieldInfo[] publicFields = checkObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
			bool build = false;

			foreach (var field in publicFields)
			{
				object value = field.GetValue(checkObject);
				if (IsNull(value, field.Name))
				{
					build = true;
				}
				else if (value is object[])
				{
					object[] arr = value as object[];
					for (int j = 0; j < arr.Length; ++j)
					{
						if (IsNull(arr[j], string.Format("{0}[{1}]", field.Name, j)))
						{
							build = true;
						}
					}
				}
			}
			return build;
		}

		/// <summary>
		/// Every path is tried through FileLoader and each failure is logged; the result is true if
		/// any path failed to load.
		/// </summary>
		public static bool CheckResourcesNotExist(params string[] paths)    
		{
			bool build = false;
			foreach (var r in paths)
			{
				if (IsNull(FileLoader.Load<UnityEngine.Object>(r), r))
				{
					build = true;
				}
			}
			return build;
		}

		public static bool IsNull(this object obj, string objName)
		{
			if (obj == null)
			{
				return !Utils.ErrorLog(objName + " is null.");
			}
			return false;
		}

		public static bool IsNullOrEmpty(string str, string strName)
		{
			if (string.IsNullOrEmpty(str))
			{
				// An empty string is reported with the same "is null." message.
				return !Utils.ErrorLog(strName + " is null.");
			}
			return false;
		}
	}
}
