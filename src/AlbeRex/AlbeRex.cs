/*
 * Static helpers for reflection, collections, files, strings and enums, in the AlbeRex namespace
 * plus extension classes in AlbeRex.Extensions. ClassUtils.GetType resolves a type name by ever
 * wider searches over the loaded assemblies, and its last and slowest scan relies on
 * StringUtils.EqualsIgnoreCase and GetInheritedTypes. StreamUtils walks directory trees, writes
 * and reads text lines, and round-trips objects through BinaryFormatter, with a nested binder
 * limiting which types a load may create. StringUtils handles prefix and suffix checks, regex
 * substitution by position and URI scheme correction, while the numeric extensions forward to
 * MathUtils for percentage text. StringUtils.UriSchemes is the only static data, and its order
 * decides which scheme StartsWithScheme reports first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AlbeRex
{
	public static class AssemblyUtils
	{
		/// <summary>
		/// Returns the first loaded assembly, in AppDomain.GetAssemblies order, for which the
		/// predicate holds; a null predicate or no match gives null. The list is a snapshot, so
		/// assemblies loaded while the predicate runs are not visited.
		/// </summary>
		public static Assembly FindAssembly(Predicate<Assembly> predicate)
		{
			if (predicate != null) {
				List<Assembly> assemblyLst = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
				for (int idx = 0; idx < assemblyLst.Count; idx++) {
					if (predicate(assemblyLst[idx])) {
						return assemblyLst[idx];
					}
				}
			}
			return null;
		}
	}
}

namespace AlbeRex
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;


	using AlbeRex.Extensions;

	public static class ClassUtils
	{
		/// <summary>
		/// Builds the class chain from the top down: for C : B : A it returns [A, B, C]. Object is
		/// left out unless t itself is object, which yields [object]; an interface has no BaseType
		/// and yields just [t]. Null input gives null, not an empty array.
		/// </summary>
		public static Type[] GetInheritanceTree(Type t)
		{
			if (t != null) {
				Type objIns = typeof(object);
				List<Type> treeChain = new List<Type>();

				while (true) {
					// Inserting at index 0 puts each base before its subclass, so the most derived
					// type ends up last.
					treeChain.Insert(0, t);
					t = t.BaseType;
					if (t == null || t == objIns) {
						break;
					}
				}

				return treeChain.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Includes non-public nested types; null input yields an empty array rather than null.
		/// </summary>
		public static Type[] GetNestedTypes(Type t)
		{
			if (t != null) {
				return t.GetNestedTypes(
					BindingFlags.Instance
					| BindingFlags.Static
					| BindingFlags.Public
					| BindingFlags.NonPublic
				);
			}
			return new Type[0];
		}

		/// <summary>
		/// Resolves a type name in widening passes, cheapest first: Type.GetType ignoring case,
		/// then the assembly named by the text before the first dot, then every loaded assembly
		/// with its references, and finally a scan of all types by FullName. Throws a plain
		/// Exception when no pass finds the type, so it returns null only when the dot-named
		/// assembly load returns null.
		/// </summary>
		public static Type GetType(string typeName)
		{
			Type of = Type.GetType(typeName, false, true);
			if (of != null) {
				return of;
			}

			string _namespace = null;

			List<Exception> exceptionLst = new List<Exception>();
			Assembly outAssembly = null;

			try {
				if (typeName.Contains(".")) {
					// For "MyLib.Models.Item" this tries to load an assembly called "MyLib";
					// Assembly.Load throws when none exists, which lands in the catch below and
					// lets the broader search go on.
					_namespace = typeName.Substring(0, typeName.IndexOf('.'));
					outAssembly = Assembly.Load(_namespace);
					if (outAssembly == null) {
						return null;
					}
					
					of = outAssembly.GetType(typeName);
					if (of != null) {
						return of;
					}
				}
			} catch (Exception e) {
				Console.WriteLine(string.Format("Renmeto.ClassUtils::GetType - error specify namespace '{0}' {1}", _namespace, e.Message));
				exceptionLst.Add(e);
			}

			// Each loaded assembly is tried in turn: first a case-insensitive GetType, then its
			// references, then a full scan, before moving to the next assembly.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assmbly in assemblies) {
				outAssembly = assmbly;
				of = outAssembly.GetType(typeName, false, true);
				if (of != null) {
					return of;
				}

				// Loading each referenced assembly can add it to the AppDomain as a side effect; a
				// failed load is collected and the next reference is tried. This lookup is
				// case-sensitive, unlike the one above.
				AssemblyName[] refAssemblyNames = outAssembly.GetReferencedAssemblies();
				foreach (AssemblyName assemblyName in refAssemblyNames) {
					try {
						Assembly refAssembly = Assembly.Load(assemblyName);
						if (refAssembly != null) {
							of = refAssembly.GetType(typeName);
							if (of != null) {
								return of;
							}
						}
					} catch (Exception e) {
						exceptionLst.Add(e);
					}
				}

				// Last resort: names are compared with EqualsIgnoreCase, so trimmed,
				// case-insensitive matches are found, including nested types and the bases and
				// interfaces reached from each type. An exception here, such as from GetTypes,
				// ends the scan of this assembly only.
				try {
					Type[] ofTypes = outAssembly.GetTypes();
					foreach (Type mType in ofTypes) {
						if (StringUtils.EqualsIgnoreCase(mType.FullName, typeName)) {
							return mType;
						}

						Type[] nestedTypes = GetNestedTypes(mType);
						foreach (Type nested in nestedTypes) {
							if (StringUtils.EqualsIgnoreCase(nested.FullName, typeName)) {
								return nested;
							}
						}

						IEnumerable<Type> inheritedTypes = GetInheritedTypes(mType);
						if (inheritedTypes != null) {
							foreach (Type inheritedType in inheritedTypes) {
								if (StringUtils.EqualsIgnoreCase(inheritedType.FullName, typeName)) {
									return inheritedType;
								}
							}
						}
					}
				} catch(Exception e) {
					exceptionLst.Add(e);
				}
			}

			throw new Exception(string.Format("ClassUtils::GetType - can't parse type '{0}'", typeName));
		}

		/// <summary>
		/// Returns only the interfaces when the base is object or missing. Otherwise it returns the
		/// direct base first, then the interfaces, then what GetBaseClassesAndInterfaces yields for
		/// the base, with duplicates removed. The sequence is lazy, and null input gives null.
		/// </summary>
		public static IEnumerable<Type> GetInheritedTypes(Type t)
		{
			if (t != null) {
				return (t.BaseType == null || t.BaseType == typeof(object)) ? t.GetInterfaces() : Enumerable.Repeat(t.BaseType, 1).Concat(t.GetInterfaces()).Concat(t.BaseType.GetBaseClassesAndInterfaces()).Distinct();
			}
			return null;
		}

		/// <summary>
		/// Candidates include interfaces as well as classes; the first item in GetInheritedTypes
		/// order that the predicate accepts wins. A null type or predicate gives null.
		/// </summary>
		public static Type FindBaseType(Type mainType, Predicate<Type> predicate)
		{
			if (mainType != null && predicate != null) {
				IEnumerator<Type> iterator = GetInheritedTypes(mainType).GetEnumerator();
				while (iterator.MoveNext()) {
					Type target = iterator.Current;
					bool mark = predicate(target);
					if (mark) {
						return target;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on Type.Name, which carries no namespace and, for generics, includes the arity
		/// suffix. For a type deriving from BaseRepository, matchName "Repository" with EndsWith
		/// returns that base. An alignment other than the three handled rejects every candidate.
		/// </summary>
		public static Type FindBaseType(this Type mainType, ContainAlignment alignment, string matchName)
		{
			if (mainType != null && !string.IsNullOrEmpty(matchName)) {

				return FindBaseType(mainType, delegate(Type baseType)
				{
					switch (alignment) {
						case ContainAlignment.AnyContains:
							return baseType.Name.Contains(matchName);
						case ContainAlignment.StartsWith:
							return baseType.Name.StartsWith(matchName);
						case ContainAlignment.EndsWith:
							return baseType.Name.EndsWith(matchName);
					}
					return false;
				});
			}
			return null;
		}

		public static object Clone(ICloneable obj)
		{
			return (obj != null) ? obj.Clone() : null;
		}

		/// <summary>
		/// Throws InvalidCastException when the clone is not a T.
		/// </summary>
		public static T Clone<T>(ICloneable obj)
		{
			return (T)Clone(obj);
		}

		/// <summary>
		/// Runs the callback only when instance is a non-null T, and reports whether it ran.
		/// </summary>
		public static bool IfThenCallback<T>(object instance, Action<T> call)
		{
			if (instance != null && call != null && instance is T) {
				call((T)instance);
				return true;
			}
			return false;
		}

	}
}

namespace AlbeRex
{
	using System;
	using System.Collections;
	using System.Collections.Generic;


	using ProtoBuf;
	using ProtoBuf.Meta;

	public static class GenericUtils
	{
		/// <summary>
		/// A null converter throws NullReferenceException before anything runs, and null sources
		/// give an empty list. The result is a new list with one item per source, in source order.
		/// </summary>
		public static List<TOut> ConvertAll<TIn, TOut>(IEnumerable<TIn> sources, Converter<TIn, TOut> converter)
		{
			if (converter == null) { throw new NullReferenceException("AlbeRex.GenericUtils::ConvertAll - missing converter."); }
			List<TOut> outsLst = new List<TOut>();
			if (sources != null) {
				foreach (TIn source in sources) {
					outsLst.Add(converter(source));
				}
				return outsLst;
			}
			return outsLst;
		}

		/// <summary>
		/// Rotates the array so the first occurrence of find comes first while the rest keep their
		/// cyclic order: [a, b, c, d] with find c becomes [c, d, a, b]. When find is already first,
		/// absent or null, the same array comes back; otherwise the result is a new array.
		/// </summary>
		public static T[] ShiftPrimary<T>(this T[] source, T find)
		{
			if (source != null && find != null && source.Contains(find)) {
				List<T> newList = new List<T>(source);
				int findIndex = newList.IndexOf(find);

				if (findIndex > 0) {
					// Takes the tail from findIndex to the end, then appends the head that came
					// before it.
					newList = newList.GetRange(findIndex, source.Length - findIndex);
					newList.InsertRange(newList.Count, new List<T>(source).GetRange(0, findIndex));
					source = newList.ToArray();
				}
				return source;
			}
			return source;
		}

		/// <summary>
		/// Same rotation as the array overload. A new list is returned only when the element is
		/// found past index 0; otherwise the caller's own list comes back, so changes to the result
		/// can affect the input.
		/// </summary>
		public static List<T> ShiftPrimary<T>(List<T> source, T find)
		{
			if (source != null && find != null && source.Contains(find)) {
				int findIndex = source.IndexOf(find);
				if (findIndex > 0) {
					List<T> newLst = source.GetRange(findIndex, source.Count - findIndex);
					newLst.InsertRange(newLst.Count, source.GetRange(0, findIndex));
					source = newLst;
				}
				return source;
			}
			return source;
		}

		/// <summary>
		/// Removes every element equal to element, keeps the others in their original order, and
		/// returns the count removed. Each of the original Count items is dequeued once and the
		/// survivors are re-enqueued, so [x, y, x, z] with x ends as [y, z] and returns 2. A null
		/// element leaves the queue untouched and returns 0.
		/// </summary>
		public static int RemoveQueueElement<T>(Queue<T> queue, T element)
		{
			if (queue != null && element != null) {
				int queueC = queue.Count;
				int removes = 0;
				for (int i = 0; i < queueC; i++) {
					T p = queue.Dequeue();
					if (p != null && p.Equals(element)) {
						removes++;
					} else {
						queue.Enqueue(p);
					}
				}
				return removes;
			}
			return 0;
		}

		/// <summary>
		/// Returns the first key, in dictionary enumeration order, that passes the predicate; with
		/// no match it returns default(TK), which cannot be told apart from a real default key.
		/// </summary>
		public static TK FindDicKey<TK, TV>(this Dictionary<TK, TV> dic, Predicate<TK> predicate)
		{
			if (dic != null && predicate != null) {
				foreach (TK key in dic.Keys) {
					if (predicate(key)) {
						return key;
					}
				}
			}
			return default(TK);
		}

		public static bool Any<T>(this IEnumerable<T> ie, Predicate<T> predicate)
		{
			if (ie != null && predicate != null) {
				foreach (T q in ie) {
					if (predicate(q)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Null input or predicate gives false, but an empty non-null sequence gives true.
		/// </summary>
		public static bool All<T>(this IEnumerable<T> ie, Predicate<T> predicate)
		{
			if (ie != null && predicate != null) {
				foreach (T q in ie) {
					if (!predicate(q)) {
						return false;
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// The array is sized from ic.Count before the loop; an element that is not a T throws
		/// InvalidCastException.
		/// </summary>
		public static T[] CastArray<T>(ICollection ic)
		{
			if (ic != null) {
				T[] ret = new T[ic.Count];
				int i = 0;
				foreach (object o in ic) {
					ret[i++] = (T)o;
				}
				return ret;
			}
			return new T[0];
		}

		/// <summary>
		/// Unlike CastArray, a null source gives an empty list here.
		/// </summary>
		public static List<T> CastList<T>(this IEnumerable ie)
		{
			List<T> ret = new List<T>();
			if (ie != null) {
				foreach (object o in ie) {
					ret.Add((T)o);
				}
			}
			return ret;
		}

		/// <summary>
		/// Built from a HashSet, so duplicates are judged by the default equality comparer and the
		/// order follows the set's enumeration, not necessarily the input order.
		/// </summary>
		public static List<T> DistinctList<T>(this IEnumerable<T> ie)
		{
			List<T> ret = new List<T>();
			if (ie != null) {
				HashSet<T> hs = new HashSet<T>(ie);
				ret.AddRange(hs);
			}
			return ret;
		}

		public static T[] DistinctArray<T>(IEnumerable<T> ie)
		{
			if (ie != null) {
				HashSet<T> hs = new HashSet<T>(ie);
				T[] ret = new T[hs.Count];
				hs.CopyTo(ret);
				return ret;
			}
			return new T[0];
		}

		/// <summary>
		/// With a null predicate this returns the first element; empty or null input gives
		/// default(T).
		/// </summary>
		public static T FirstOrDefault<T>(IEnumerable<T> ie, Predicate<T> predicate)
		{
			if (ie != null) {
				foreach (T o in ie) {
					if (predicate != null) {
						if (predicate(o)) {
							return o;
						}
					} else {
						return o;
					}
				}
			}
			return default(T);
		}

		/// <summary>
		/// A null input or projector gives an empty list, not null.
		/// </summary>
		public static List<TOut> Select<T, TOut>(IEnumerable<T> ie, Func<T, TOut> predicate)
		{
			List<TOut> rets = new List<TOut>();
			if (ie != null && predicate != null) {
				TOut outRet;
				foreach (T o in ie) {
					outRet = predicate(o);
					rets.Add(outRet);
				}
			}
			return rets;
		}

		/// <summary>
		/// ICollection has no indexer, so this walks the collection counting up to idx; an index
		/// out of range returns default(T) without enumerating.
		/// </summary>
		public static T ElementAtOrDefault<T>(this ICollection<T> ic, int idx)
		{
			int forIdx;
			if (ic != null && idx >= 0 && idx < ic.Count) {
				forIdx = 0;
				foreach (T o in ic) {
					if (forIdx == idx) {
						return o;
					}
					forIdx++;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Equality is tried from both sides, so either operand's Equals can match; a null val
		/// never matches, because both tests need a non-null operand.
		/// </summary>
		public static bool Contains<T>(IEnumerable<T> ie, T val)
		{
			if (ie != null) {
				foreach (T o in ie) {
					if ((o != null && o.Equals(val)) || (val != null && val.Equals(o))) {
						return true;
					}
				}
			}
			return false;
		}

		public static List<T> Where<T>(IEnumerable<T> ie, Predicate<T> predicate)
		{
			List<T> rets = new List<T>();
			if (ie != null && predicate != null) {
				foreach (T o in ie) {
					if (predicate(o)) {
						rets.Add(o);
					}
				}
			}
			return rets;
		}

		/// <summary>
		/// Returns null both for a missing key and for a key stored with a null value.
		/// </summary>
		public static object GetDicValue(IDictionary dic, object key)
		{
			if (dic != null) {
				return dic.Contains(key) ? dic[key] : null;
			}

			return null;
		}
	}
}
namespace AlbeRex
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	using ProtoBuf.Meta;

	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;

	public static class StreamUtils
	{
		/// <summary>
		/// Lets the formatter build only the loaded type and the types its fields hold, so a file
		/// cannot make it create any other type.
		/// </summary>
		class LoadedTypeBinder : SerializationBinder
		{
			readonly HashSet<Type> allowed = new HashSet<Type>();

			public LoadedTypeBinder(Type type)
			{
				Allow(type);
			}

			/// <summary>
			/// Adds the type, its element type, its generic arguments and the declared types of
			/// every serializable instance field along the whole base chain, recursively. Add
			/// returning false stops the walk at a type already seen, so self-referencing or cyclic
			/// field types still end the recursion.
			/// </summary>
			void Allow(Type type)
			{
				if (type == null || !allowed.Add(type)) return;
				Allow(type.GetElementType());
				foreach (Type arg in type.GetGenericArguments()) Allow(arg);
				for (Type t = type; t != null; t = t.BaseType) {
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!field.IsNotSerialized) Allow(field.FieldType);
					}
				}
			}

			/// <summary>
			/// Rebuilds the assembly-qualified name from the two parts the formatter supplies; a
			/// type that cannot be resolved or is not in the allowed set aborts deserialization
			/// with SerializationException.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !allowed.Contains(type)) {
					throw new SerializationException("Unexpected type in file: " + typeName);
				}
				return type;
			}
		}

		/// <summary>
		/// Walks targetDir depth-first and returns files whose names contain findFileName,
		/// case-sensitively, with each directory's own files ahead of its subdirectories' files.
		/// Names containing ".meta" anywhere are skipped. It returns null, not an empty list, when
		/// nothing matches, an input is empty or the directory is missing, which is why the
		/// recursive result below is null-checked.
		/// </summary>
		public static List<FileInfo> FindFileInfos(string targetDir, string findFileName)
		{
			if (!string.IsNullOrEmpty(targetDir) && !string.IsNullOrEmpty(findFileName)) {
				if (Directory.Exists(targetDir)) {
					DirectoryInfo info = new DirectoryInfo(targetDir);
					if (info != null) {
						List<FileInfo> retLst = new List<FileInfo>();
						FileInfo[] fileInfos = info.GetFiles();

						for (int i = 0; i < fileInfos.Length; i++) {
							FileInfo fInfo = fileInfos[i];

							if (fInfo.Name.LastIndexOf(".meta") > -1) {
								;
							} else if (fInfo.Name.Contains(findFileName)) {
								if (!retLst.Contains(fInfo)) retLst.Add(fInfo);
							}
						}

						DirectoryInfo[] directoryInfos = info.GetDirectories();
						for (int i = 0; i < directoryInfos.Length; i++) {
							DirectoryInfo dirInfo = directoryInfos[i];
							
							List<FileInfo> newFileInfos = FindFileInfos(dirInfo.FullName, findFileName);
							if (newFileInfos != null) retLst.AddRange(newFileInfos);
						}

						if (retLst.Count > 0) {
							return retLst;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Works like FindFileInfos but for directories, and a match is listed before its own
		/// descendants. A directory whose name contains ".meta" is neither matched nor searched
		/// below.
		/// </summary>
		public static List<DirectoryInfo> FindDirectoryInfos(string targetDir, string findDirectoryName)
		{
			if (!string.IsNullOrEmpty(targetDir) && !string.IsNullOrEmpty(findDirectoryName)) {
				if (Directory.Exists(targetDir)) {
					DirectoryInfo info = new DirectoryInfo(targetDir);
					if (info != null) {
						List<DirectoryInfo> retLst = new List<DirectoryInfo>();
						
						DirectoryInfo[] directoryInfos = info.GetDirectories();
						for (int i = 0; i < directoryInfos.Length; i++) {
							DirectoryInfo dirInfo = directoryInfos[i];
							
							if (dirInfo.Name.LastIndexOf(".meta") > -1) {
								;
							} else {
								if (dirInfo.Name.Contains(findDirectoryName)) {
									if (!retLst.Contains(dirInfo)) retLst.Add(dirInfo);
								}

								List<DirectoryInfo> newDirInfos = FindDirectoryInfos(dirInfo.FullName, findDirectoryName);
								if (newDirInfos != null) retLst.AddRange(newDirInfos);
							}
						}

						if (retLst.Count > 0) {
							return retLst;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 強行序列化,並儲存檔案,輸入 null 可以清空檔案內容
		/// </summary>
		public static bool SerializeOfSave(string fileName, object data, Action<Exception> action)
		{
			if (!string.IsNullOrEmpty(fileName)) {
				FileStream fs = null;
				try {
					// OpenOrCreate keeps the current file length; only the null-data branch
					// truncates it to zero.
					fs = File.Open(fileName, FileMode.OpenOrCreate);					
					if (fs != null) {
						if (data != null) {
							BinaryFormatter sizer = new BinaryFormatter();
							sizer.Serialize(fs, data);
						} else {
							fs.SetLength(0);
						}
						fs.Close();
						return true;
					}
				} catch (Exception e) {
					// Any failure, including a type BinaryFormatter cannot serialize, closes the
					// stream, goes to action and yields false; an empty fileName returns false
					// without calling action.
					if (fs != null) fs.Close();
					if (action != null) action(e);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true with data left null when the file is empty. A missing file, a type outside
		/// the binder's allowed set or a root object that is not a TObjct throws inside the try, so
		/// the exception goes to action and the result is false.
		/// </summary>
		public static bool DeserializeOfLoad<TObjct>(string fileName, out TObjct data, Action<Exception> action) where TObjct : class
		{
			data = default(TObjct);
			if (!string.IsNullOrEmpty(fileName)) {
				FileStream fs = null;
				try {
					fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
					if (fs != null) {
						if (fs.Length > 0) {
							BinaryFormatter sizer = new BinaryFormatter();
							sizer.Binder = new LoadedTypeBinder(typeof(TObjct));
							data = (TObjct)sizer.Deserialize(fs);
						}
						fs.Close();
						return true;
					}
				} catch (Exception e) {
					if (fs != null) fs.Close();
					if (action != null) action(e);
				}
			}
			return false;
		}
		
		/// <summary>
		/// FileMode.Create replaces any existing content; an empty file name writes nothing.
		/// </summary>
		public static void WriteStringLine(string file, params string[] lines)
		{
			if (!string.IsNullOrEmpty(file)) {
				using (FileStream fs = File.Open(file, FileMode.Create)) {
					WriteStringLine(fs, lines);
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Disposing the writer flushes the buffered text and also closes the passed stream, so
		/// callers cannot use the stream afterwards, even when lines is null.
		/// </summary>
		public static void WriteStringLine(Stream stream, params string[] lines)
		{
			StreamWriter wStream = new StreamWriter(stream);

			if (lines != null) {
				string line;
				foreach (string element in lines) {
					line = element;
					wStream.WriteLine(line);
				}
			}

			wStream.Dispose();
		}

		/// <summary>
		/// Missing or zero-length files give an empty array rather than null.
		/// </summary>
		public static string[] ReadStringLine(string file)
		{
			if (!string.IsNullOrEmpty(file) && File.Exists(file)) {
				using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read)) {
					if (fs.Length > 0) {
						return ReadStringLine(fs);
					}
					fs.Close();
				}
			}
			return new string[0];
		}

		/// <summary>
		/// Empty lines are dropped, while whitespace-only lines are kept. The reader is not
		/// disposed, so the stream stays open for the caller to close.
		/// </summary>
		public static string[] ReadStringLine(Stream stream)
		{
			StreamReader rStream = new StreamReader(stream);

			string line = null;
			List<string> retLines = new List<string>();
			while ((line = rStream.ReadLine()) != null) {
				if (!string.IsNullOrEmpty(line)) retLines.Add(line);
			}

			return retLines.ToArray();
		}
	}
}
namespace AlbeRex
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	public static partial class StringUtils
	{
		/// <summary>
		/// Order matters to StartsWithScheme, which returns the first entry that matches.
		/// </summary>
		public static readonly string[] UriSchemes = new string[]{
			Uri.UriSchemeFile,
			Uri.UriSchemeFtp,
			Uri.UriSchemeGopher,
			Uri.UriSchemeHttp,
			Uri.UriSchemeHttps,
			Uri.UriSchemeMailto,
			Uri.UriSchemeNetPipe,
			Uri.UriSchemeNetTcp,
			Uri.UriSchemeNews,
			Uri.UriSchemeNntp
		};

		/// <summary>
		/// Trims both sides before an ordinal, case-insensitive compare, so " Foo.Bar " equals
		/// "foo.bar". Null equals only null; an empty or blank string does not equal null.
		/// </summary>
		public static bool EqualsIgnoreCase(string a, string b)
		{
			if (!string.IsNullOrEmpty(a)) a = a.Trim();
			if (!string.IsNullOrEmpty(b)) b = b.Trim();

			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		public static string[] MatchAllString(string[] source, string match, ContainAlignment alignment)
		{
			if (source != null) {
				return MatchAllString(new List<string>(source), match, alignment).ToArray();
			}
			return source;
		}

		/// <summary>
		/// Keeps strings equal to match ignoring case, plus those that start with, end with or
		/// contain it as alignment says. For ["Apple", "pineapple", "Grape"] with "APP",
		/// AnyContains keeps the first two and StartsWith keeps only "Apple". Null or empty entries
		/// never match, and a null list gives null.
		/// </summary>
		public static List<string> MatchAllString(List<string> source, string match, ContainAlignment alignment)
		{
			if (source != null) {
				if (!string.IsNullOrEmpty(match)) {
					// Lowered here because the AnyContains branch uses plain Contains after
					// lowering s as well.
					match = match.ToLower();
				}

				return source.FindAll(
				   delegate(string s)
				   {
					   bool cp = false;
					   if (!string.IsNullOrEmpty(s)) {
						   if (string.Equals(match, s, StringComparison.OrdinalIgnoreCase)) {
							   return true;
						   }

						   switch (alignment) {
							   case ContainAlignment.StartsWith:
								   cp = s.StartsWith(match, StringComparison.OrdinalIgnoreCase);
								   break;
							   case ContainAlignment.EndsWith:
								   cp = s.EndsWith(match, StringComparison.OrdinalIgnoreCase);
								   break;
							   case ContainAlignment.AnyContains:
								   s = s.ToLower();
								   cp = s.Contains(match);
								   break;
						   }
					   }
					   return cp;
				   }
				);
			}
			return null;
		}

		/// <summary>
		/// Turns each two-character sequence of backslash and n into a real newline.
		/// </summary>
		public static string FixOffLine(string source)
		{
			if (!string.IsNullOrEmpty(source)) source = source.Replace(@"\n", "\n");
			return source;
		}

		/// <summary>
		/// Takes the digits from startIdx to the end, ignoring the sign when counting: for -12345
		/// with startIdx 1 the digit count is 5, the length is 4, and the result is -2345.
		/// </summary>
		public static int? SubCutNumeric(int source, int startIdx)
		{
			int outLength = 0;
			if (startIdx < 0) startIdx = 0;
			if (source < 0) outLength = source.ToString().Length - 1;
			else outLength = source.ToString().Length;
			return SubCutNumeric(source, startIdx, outLength - startIdx);
		}

		/// <summary>
		/// Slices the decimal digits of the absolute value and then reapplies the sign: 12345 with
		/// startIdx 1 and length 2 gives 23. A start at or past the digit count, or a slice that
		/// runs past the end, gives null.
		/// </summary>
		public static int? SubCutNumeric(int source, int startIdx, int length)
		{
			bool sourceIsNagtive = false;

			string s = null;
			if (source < 0) {
				sourceIsNagtive = true;
				s = source.ToString().Substring(1);
			} else {
				s = source.ToString();
			}
			int c = s.Length;

			if (startIdx < 0) startIdx = 0;
			if (startIdx >= 0 && startIdx < c && startIdx + length <= c) {
				int slice = 0;
				string match = s.Substring(startIdx, length);
				if (!string.IsNullOrEmpty(match) && int.TryParse(match, out slice)) {
					if (sourceIsNagtive) return -slice;
					return slice;
				}
			}
			return null;
		}

		public static string GetIndexPath(Uri uri)
		{
			if (uri != null) {
				string scheme = (!string.IsNullOrEmpty(uri.Scheme)) ? uri.Scheme : "http";
				return scheme + "://" + uri.Authority;
			}
			return null;
		}

		public static string GetHostAndLocalPath(Uri uri)
		{
			if (uri != null) {
				string indexPath = GetIndexPath(uri);
				string lPath = uri.LocalPath;

				if (LastContains(indexPath, '/').GetValueOrDefault() == false && StartContains(lPath, '/').GetValueOrDefault() == false) {
					indexPath += "/";
				}

				return indexPath + lPath;
			}
			return null;
		}

		/// <summary>
		/// Tests whether v starts with any entry of finds: IndexOf limited to the first find.Length
		/// characters can only succeed at index 0. Gives null, not false, for a null or empty v or
		/// an empty finds.
		/// </summary>
		public static bool? StartContains(string v, params string[] finds)
		{
			if (!string.IsNullOrEmpty(v) && finds.Length > 0) {
				for (int i = 0; i < finds.Length; i++) {
					string find = finds[i];
					if (find.Length <= v.Length && v.IndexOf(find, 0, find.Length) > -1) return true;
				}
				return false;
			}
			return null;
		}

		/// <summary>
		/// Looks at the first character only.
		/// </summary>
		public static bool? StartContains(string v, params char[] finds)
		{
			if (!string.IsNullOrEmpty(v) && finds.Length > 0) {
				return v.IndexOfAny(finds, 0, 1) > -1;
			}
			return null;
		}

		/// <summary>
		/// The search window covers just the last find.Length characters, so a hit means v ends
		/// with find.
		/// </summary>
		public static bool? LastContains(string v, params string[] finds)
		{
			if (!string.IsNullOrEmpty(v) && finds.Length > 0) {
				for (int i = 0; i < finds.Length; i++) {
					string find = finds[i];
					if (find.Length <= v.Length && v.IndexOf(find, v.Length - find.Length, find.Length) > -1) return true;
				}
				return false;
			}
			return null;
		}

		/// <summary>
		/// Looks at the last character only.
		/// </summary>
		public static bool? LastContains(string v, params char[] finds)
		{
			if (!string.IsNullOrEmpty(v) && finds.Length > 0) {
				return v.IndexOfAny(finds, v.Length - 1, 1) > -1;
			}
			return null;
		}

		public static string StringJoin(this IEnumerable ie)
		{
			return StringJoin(null, ie);
		}

		/// <summary>
		/// A null or empty separator becomes a comma, so [1, 2, 3] gives "1,2,3"; null input gives
		/// null.
		/// </summary>
		public static string StringJoin(string strSeparator, IEnumerable ie)
		{
			if (string.IsNullOrEmpty(strSeparator)) strSeparator = ",";

			string ret;
			if (ie != null) {
				ArrayList values = new ArrayList();
				foreach (object o in ie) {
					values.Add(o);
				}

				object[] outray = values.ToArray();
				ret = string.Join(strSeparator, ArrayUtils.ConvertAll<object, string>(outray, delegate(object x) { return x.ToString(); }));
			} else {
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// Treats replacement as a case-insensitive regex and replaces the nth match with
		/// subjects[n], leaving matches beyond the array as they are. For "a ? b ? c ?" with the
		/// pattern \? and ["1", "2"], the result is "a 1 b 2 c ?". Subjects are inserted literally,
		/// because a MatchEvaluator's return value is not scanned for $ substitutions.
		/// </summary>
		public static string MatchReplaces(string input, string replacement, params string[] subjects)
		{
			if (!string.IsNullOrEmpty(replacement) && subjects != null) {
				int c = 0;
				input = Regex.Replace(input, replacement, delegate(Match __match)
				{
					if (__match.Success) {
						return (c >= subjects.Length) ? __match.Value : subjects[c++];
					}
					return __match.Value;
				}, RegexOptions.IgnoreCase);
			}
			return input;
		}

		/// <summary>
		/// Applies the patterns in array order, each on the previous result; a pattern missing from
		/// the dictionary is skipped.
		/// </summary>
		public static string MatchReplaces(string input, string[] replacements, Dictionary<string, string[]> SubjectsDic)
		{
			if (replacements != null && SubjectsDic != null) {

				for (int i = 0; i < replacements.Length; i++) {
					string replacement = replacements[i];
					if (SubjectsDic.ContainsKey(replacement)) input = MatchReplaces(input, replacement, SubjectsDic[replacement]);
				}
			}
			return input;
		}

		/// <summary>
		/// Unlike the positional overloads, this passes a replacement string, so $ group references
		/// in the values are expanded, and the matching is case-sensitive.
		/// </summary>
		public static string MatchReplaces(string input, string[] replacements, Dictionary<string, string> SubjectDic)
		{
			if (replacements != null && SubjectDic != null) {
				
				for (int i = 0; i < replacements.Length; i++) {
					string replacement = replacements[i];
					if (SubjectDic.ContainsKey(replacement)) input = Regex.Replace(input, replacement, SubjectDic[replacement]);
				}
			}
			return input;
		}

		/// <summary>
		/// Pairs replacements[i] with groupSubjects[i]; patterns beyond the supplied groups are
		/// skipped.
		/// </summary>
		public static string MatchReplaces(string input, string[] replacements, params string[][] groupSubjects)
		{
			if (replacements != null && groupSubjects != null) {

				for (int i = 0; i < replacements.Length; i++) {
					if (i < groupSubjects.Length) input = MatchReplaces(input, replacements[i], groupSubjects[i]);
				}
			}
			return input;
		}

		public static string CorrectedAbsoluteUri(string uriString)
		{
			return CorrectedAbsoluteUri(uriString, Uri.UriSchemeHttp);
		}
		
		public static string CorrectedAbsoluteUri(string uriString, string defaultScheme)
		{
			if (!string.IsNullOrEmpty(uriString)) {

				if (!StartsWithScheme(uriString)) {
					if (!uriString.StartsWith(Uri.SchemeDelimiter)) {

						int outLength = 0;
						if (StartsWithScheme(uriString, false, out outLength) && uriString.Length > outLength && uriString[outLength] == ':') {
							uriString = uriString.Substring(outLength);
						}

						uriString = defaultScheme + Uri.SchemeDelimiter + uriString;
					} else {
						uriString = defaultScheme + uriString;
					}
				}
				return uriString;
			}
			return null;
		}

		public static bool StartsWithScheme(string uriString)
		{
			int length = 0;
			return StartsWithScheme(uriString, true, out length);
		}
		
		public static bool StartsWithScheme(string uriString, bool checkOnFullScheme)
		{
			int length = 0;
			return StartsWithScheme(uriString, checkOnFullScheme, out length);
		}
		
		public static bool StartsWithScheme(string uriString, bool checkOnFullScheme, out int startsSchemeLength)
		{
			if (!string.IsNullOrEmpty(uriString) && UriSchemes != null) {
				for (int i = 0; i < UriSchemes.Length; i++) {
					if (checkOnFullScheme) {
						if (uriString.StartsWith(UriSchemes[i] + Uri.SchemeDelimiter)) {
							startsSchemeLength = UriSchemes[i].Length;
							return true;
						}
					} else {
						if (uriString.StartsWith(UriSchemes[i])) {
							startsSchemeLength = UriSchemes[i].Length;
							return true;
						}
					}
				}
			}
			startsSchemeLength = 0;
			return false;
		}

		/// <summary>
		/// Trims and turns backslashes into forward slashes: " C:\a\b " becomes "C:/a/b".
		/// </summary>
		public static string StandardFilterPath(string p)
		{
			if (!string.IsNullOrEmpty(p)) {
				p = p.Trim();
				p = p.Replace(@"\", "/");
			}
			return p;
		}
	}
}
namespace AlbeRex.Extensions
{
	public static class charExtension
	{
	
		/// <summary>
		/// Maps '-' to -1 and a digit to its value; any other character gives 0, the same as '0'.
		/// </summary>
		public static int ParseNumberToInt(this char c)
		{
			if (c == '-') return -1;
			else if (c >= '0' && c <= '9') return c - '0';
			else return 0;
		}

	}
}
namespace AlbeRex.Extensions
{
	public static class doubleExtension
	{	
		
		public static string ToPercentageString(this double d)
		{
			return MathUtils.ConvertPercentageStyle(d, 0);
		}

		public static string ToPercentageString(this double d, int rounding)
		{
			return MathUtils.ConvertPercentageStyle(d, rounding);
		}

		public static string ToDoublePercentStyle(this double d)
		{
			return MathUtils.ConvertPercentageStyle(d, 0);
		}

		public static string ToDoublePercentStyle(this double d, int rounding)
		{
			return MathUtils.ConvertPercentageStyle(d, rounding);
		}

	}
}
namespace AlbeRex.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public static class EnumExtension
	{
		/// <summary>
		/// A flag test that unboxes both values to int: with Read = 1 and Write = 2, (Read |
		/// Write).Has(Write) computes (3 &amp; 2) == 2 and is true. A zero value always passes. An
		/// enum whose underlying type is not int fails to unbox and gives false.
		/// </summary>
		public static bool Has<T>(this Enum type, T value)
		{
			try {
				return (((int)(object)type & (int)(object)value) == (int)(object)value);
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Compares the int values for exact equality; a failed unbox gives false.
		/// </summary>
		public static bool Is<T>(this Enum type, T value)
		{
			try {
				return (int)(object)type == (int)(object)value;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// ORs the int values and casts the result back to T, so Read.Add(Write) gives 3. The boxed
		/// int unboxes to T when T is int or an int-based enum; otherwise the failure is rethrown
		/// as ArgumentException naming T.
		/// </summary>
		public static T Add<T>(this Enum type, T value)
		{
			try {
				return (T)(object)((int)(object)type | (int)(object)value);
			} catch (Exception e) {
				throw new ArgumentException(string.Format("Could not append value from enumerated type '{0}'.", typeof(T).Name), e);
			}
		}

		/// <summary>
		/// Clears the bits of value: (Read | Write).Remove(Write) is 3 &amp; ~2 = 1, which is Read.
		/// </summary>
		public static T Remove<T>(this Enum type, T value)
		{
			try {
				return (T)(object)((int)(object)type & ~(int)(object)value);
			} catch (Exception e) {
				throw new ArgumentException(string.Format("Could not remove value from enumerated type '{0}'.", typeof(T).Name), e);
			}
		}
	}

}
namespace AlbeRex.Extensions
{
	public static class floatExtension
	{
		/// <summary>
		/// Forwards to MathUtils.ConvertPercentageStyle, with rounding 0 when none is given.
		/// </summary>
		public static string ToFloatPercentStyle(this float f)
		{
			return MathUtils.ConvertPercentageStyle(f, 0);
		}

		public static string ToFloatPercentStyle(this float f, int rounding)
		{
			return MathUtils.ConvertPercentageStyle(f, rounding);
		}
	}
}
