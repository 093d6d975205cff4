// Engine stand-in: serialized fields. Builds prefabs and scenes from the JSON resource format (README.md) and
// copies serialized fields when a hierarchy is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// ---- instantiate: Unity copies public and [SerializeField] fields of scripts; engine components keep all ----
		internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All))
					if (engine || Serialized(f)) f.SetValue(dst, Clone(f.GetValue(src), map));
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Jagged arrays, multidimensional arrays and lists of arrays or lists pass this check
			// and get copied, unlike Unity, which does not serialize nested container types.
			if (t.IsArray) return SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsSerializable;
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static object Clone(object v, Dictionary<Object, Object> map)
		{
			// A null field of a [Serializable] class type stays null on the copy here, unlike
			// Unity, whose serializer has no null for such classes and gives the copy a fresh
			// instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Clone(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Clone(e, map));
				return n;
			}
			if (t.IsValueType || !t.IsSerializable || t.Assembly == typeof(Object).Assembly) return v;
			object copy = RuntimeHelpers.GetUninitializedObject(t);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(All))
					f.SetValue(copy, f.IsNotSerialized ? f.GetValue(v) : Clone(f.GetValue(v), map));
			return copy;
		}

		// ---- loading ----
		sealed class Context
		{
			public readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
			public readonly List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
		}

		internal static GameObject LoadPrefab(string file, bool asset)
		{
			using (JsonDocument doc = Parse(file))
				return Build(doc.RootElement, asset);
		}

		internal static List<GameObject> LoadScene(string file)
		{
			List<GameObject> roots = new List<GameObject>();
			using (JsonDocument doc = Parse(file))
				foreach (JsonElement e in doc.RootElement.GetProperty("roots").EnumerateArray())
				{
					if (e.TryGetProperty("prefab", out JsonElement p))
					{
						GameObject asset = (GameObject)Resources.Load(Res(p.GetString()), typeof(GameObject));
						GameObject go = Engine.CloneTree(asset, null, new Dictionary<Object, Object>());
						if (e.TryGetProperty("name", out JsonElement n)) go.name = n.GetString();
						roots.Add(go);
					}
					else roots.Add(Build(e, false));
				}
			return roots;
		}

		static JsonDocument Parse(string file)
		{
			return JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		}

		static string Res(string s) { return s.StartsWith("res:") ? s.Substring(4) : s; }

		static GameObject Build(JsonElement e, bool asset)
		{
			Context ctx = new Context();
			GameObject root = BuildObject(e, null, "", asset, ctx);
			foreach (KeyValuePair<Component, JsonElement> p in ctx.pending)
			{
				Fill(p.Key, p.Value, ctx);
				p.Key.OnLoaded();
			}
			return root;
		}

		static GameObject BuildObject(JsonElement e, Transform parent, string path, bool asset, Context ctx)
		{
			GameObject go = new GameObject(Str(e, "name", "GameObject"), asset);
			go.tag = Str(e, "tag", "Untagged");
			string layer = Str(e, "layer", "Default");
			go.layer = Array.IndexOf(LayerMask.layerNames, layer);
			if (go.layer < 0) throw new FormatException("unknown layer " + layer);
			if (e.TryGetProperty("active", out JsonElement a)) go.activeSelfFlag = a.GetBoolean();
			Vector3 pos = e.TryGetProperty("pos", out JsonElement p) ? (Vector3)Convert(p, typeof(Vector3), ctx) : Vector3.zero;
			Quaternion rot = e.TryGetProperty("rot", out JsonElement r) ? (Quaternion)Convert(r, typeof(Quaternion), ctx) : Quaternion.identity;
			Vector3 scl = e.TryGetProperty("scale", out JsonElement s) ? (Vector3)Convert(s, typeof(Vector3), ctx) : Vector3.one;
			go.transform.SetLocal(parent, pos, rot, scl);
			ctx.paths[path] = go;
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement c in comps.EnumerateArray())
				{
					Component comp = (Component)Activator.CreateInstance(FindType(c.GetProperty("type").GetString()), true);
					comp.go = go;
					go.components.Add(comp);
					ctx.pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement c in children.EnumerateArray())
				{
					string name = Str(c, "name", "GameObject");
					BuildObject(c, go.transform, path.Length == 0 ? name : path + "/" + name, asset, ctx);
				}
			return go;
		}

		static string Str(JsonElement e, string key, string def)
		{
			return e.TryGetProperty(key, out JsonElement v) ? v.GetString() : def;
		}

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			LoadReferences();
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
				if (t != null) break;
			}
			if (t == null) throw new FormatException("unknown component type " + name);
			return types[name] = t;
		}

		// The game's scripts may not be loaded yet: load what the running program references (as Unity loads the
		// script assemblies before the first scene).
		static bool referencesLoaded;
		static void LoadReferences()
		{
			if (referencesLoaded) return;
			referencesLoaded = true;
			Queue<Assembly> todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			HashSet<string> seen = new HashSet<string>();
			while (todo.Count > 0)
				foreach (AssemblyName n in todo.Dequeue().GetReferencedAssemblies())
					if (!n.Name.StartsWith("System") && !n.Name.StartsWith("Microsoft") && seen.Add(n.Name))
						try { todo.Enqueue(Assembly.Load(n)); }
						catch (IOException) {}
		}

		static void Fill(object target, JsonElement e, Context ctx)
		{
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type") continue;
				MemberInfo m = Member(target.GetType(), p.Name);
				if (m is FieldInfo f) f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
				else if (m is PropertyInfo pi) pi.SetValue(target, Convert(p.Value, pi.PropertyType, ctx));
				else throw new FormatException(target.GetType().Name + " has no member " + p.Name);
			}
		}

		static MemberInfo Member(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(name, All);
				if (p != null && p.CanWrite) return p;
			}
			return null;
		}

		static float F(JsonElement a, int i) { return i < a.GetArrayLength() ? a[i].GetSingle() : 0f; }

		static object Convert(JsonElement v, Type t, Context ctx)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt32());
				long bits = 0;
				foreach (string part in v.GetString().Split('|'))
					bits |= System.Convert.ToInt64(Enum.Parse(t, part.Trim()));
				return Enum.ToObject(t, bits);
			}
			if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
			if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
			if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (t == typeof(Quaternion))
				return v.GetArrayLength() == 4 ? new Quaternion(F(v, 0), F(v, 1), F(v, 2), F(v, 3)) : Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
			if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
			if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
			if (t == typeof(LayerMask))
			{
				if (v.ValueKind == JsonValueKind.Number) return (LayerMask)v.GetInt32();
				int mask = 0;
				foreach (JsonElement n in v.EnumerateArray()) mask |= 1 << LayerMask.NameToLayer(n.GetString());
				return (LayerMask)mask;
			}
			if (v.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, ctx);
			if (t.IsArray)
			{
				Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Convert(e, t.GetElementType(), ctx), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, t.GetGenericArguments()[0], ctx));
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object o = Activator.CreateInstance(t, true);
				Fill(o, v, ctx);
				return o;
			}
			throw new FormatException("cannot read " + v.GetRawText() + " as " + t.Name);
		}

		static object Reference(string s, Type t, Context ctx)
		{
			GameObject go = null;
			if (s.StartsWith("@"))
			{
				string path = s.Substring(1).TrimStart('/');
				if (!ctx.paths.TryGetValue(path, out go)) throw new FormatException("no object at " + s);
			}
			else if (s.StartsWith("res:"))
			{
				if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
					return Resources.Load(Res(s), t) ?? throw new FormatException("no resource " + s);
				go = (GameObject)Resources.Load(Res(s), typeof(GameObject));
				if (go == null) throw new FormatException("no resource " + s);
			}
			else
			{
				// An asset the game only shows or plays (sprite, material, clip): a blank placeholder of that name.
				Object placeholder = (Object)Activator.CreateInstance(t, true);
				placeholder.name = s;
				return placeholder;
			}
			if (t == typeof(GameObject) || t == typeof(Object)) return go;
			Component c = go.GetComponent(t);
			if (c == null) throw new FormatException(s + " has no " + t.Name);
			return c;
		}

		internal static object LoadAsset(string file, Type t)
		{
			using (JsonDocument doc = Parse(file))
			{
				Object o = (Object)Convert(doc.RootElement, t, new Context());
				if (o.name.Length == 0) o.name = Path.GetFileNameWithoutExtension(file);
				return o;
			}
		}
	}
}
