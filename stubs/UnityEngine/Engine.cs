// Engine stand-in: the frame loop, lifecycle calls, messages by reflection, coroutines, Destroy, Instantiate
// and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public class AsyncOperation : YieldInstruction {}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal object waitFor;
		internal float resumeAt;
		internal int frame;
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string pendingLevel;

		// ---- reflection ----
		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
			methods[(type, name)] = m;
			return m;
		}

		static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
				args = new object[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
			try
			{
				if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return true;
		}

		// ---- messages ----
		internal static void Send(GameObject go, string name, object arg, SendMessageOptions options)
		{
			Deliver(new[] { go }, "SendMessage", go, name, arg, options);
		}
		internal static void Broadcast(GameObject go, string name, object arg, SendMessageOptions options)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all, true);
			Deliver(all, "BroadcastMessage", go, name, arg, options);
		}
		internal static void Upwards(GameObject go, string name, object arg, SendMessageOptions options)
		{
			List<GameObject> all = new List<GameObject>();
			for (Transform t = go.transform; t != null; t = t.parent) all.Add(t.go);
			Deliver(all, "SendMessageUpwards", go, name, arg, options);
		}

		// Calls the method on every script of the active targets, disabled ones too.
		static void Deliver(IEnumerable<GameObject> targets, string kind, GameObject go, string name, object arg, SendMessageOptions options)
		{
			bool found = false;
			foreach (GameObject o in targets)
				if (o.activeInHierarchy)
					foreach (Component c in o.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed) found |= Call(mb, name, arg);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(kind + " " + name + " has no receiver! (" + go.name + ")");
		}

		// The object and its descendants (only the active-self ones below it when activeOnly).
		static void Subtree(GameObject go, List<GameObject> list, bool activeOnly)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children)
				if (!activeOnly || t.go.activeSelf) Subtree(t.go, list, activeOnly);
		}

		// ---- lifecycle ----
		internal static void Awaken(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (!mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake", null);
				}
				if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable", null);
			}
			else if (!(c is Behaviour b) || b.enabled) c.EngineEnable();
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all, true);
			foreach (GameObject o in all)
				foreach (Component c in o.components.ToArray())
				{
					if (c.destroyed || o.activeInHierarchy != active) continue;
					if (active) Awaken(c);
					else Disable(c);
				}
		}

		static void Disable(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
				StopCoroutines(mb);
			}
			else if (!(c is Behaviour b) || b.enabled) c.EngineDisable();
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b is MonoBehaviour mb)
			{
				if (mb.awoken) Call(mb, enabled ? "OnEnable" : "OnDisable", null);
			}
			else if (enabled) b.EngineEnable();
			else b.EngineDisable();
		}

		// ---- the frame ----
		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			StartPass();
			Physics.Step(Time.deltaTime);
			StartPass();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Live(mb)) Call(mb, "Update", null);
			RunCoroutines(false);
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (!(c is MonoBehaviour) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) c.EngineUpdate();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Live(mb)) Call(mb, "LateUpdate", null);
			RunCoroutines(true);
			EndOfFrame();
		}

		// Start runs before any of a behaviour's updates, the physics step and its contacts included
		static void StartPass()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && Live(mb))
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb && mb.enabled) list.Add(mb);
			return list;
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
				if (p.Value <= Time.time)
				{
					pendingDestroy.Remove(p);
					DestroyNow(p.Key);
				}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (Advance(co)) coroutines.Add(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)owner) co.done = true;
			coroutines.RemoveAll(co => co.done);
		}

		// Runs the routine to its next yield; false when it has ended.
		static bool Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex); more = false; }
			if (!more) { co.done = true; return false; }
			object cur = co.routine.Current;
			co.frame = Time.frameCount;
			co.waitFor = null;
			co.endOfFrame = cur is WaitForEndOfFrame;
			if (cur is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
			else if (cur is IEnumerator nested) co.waitFor = StartCoroutine(co.owner, nested);
			else co.waitFor = cur;
			if (!(cur is WaitForSeconds)) co.resumeAt = 0;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (co.endOfFrame != endOfFrame || (!endOfFrame && co.frame == Time.frameCount)) continue;
				if (co.resumeAt > Time.time) continue;
				if (co.waitFor is Coroutine c && !c.done) continue;
				// Any other yielded value, an AsyncOperation included, lets the coroutine resume
				// on the next frame. Unity instead waits until an AsyncOperation has finished.
				if (co.waitFor is WWW www && !www.isDone) continue;
				if (!Advance(co)) co.done = true;
			}
			coroutines.RemoveAll(co => co.done);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t)
		{
			pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				List<GameObject> all = new List<GameObject>();
				if (go.activeInHierarchy)
				{
					Subtree(go, all, true);
					foreach (GameObject g in all)
						foreach (Component c in g.components.ToArray()) Disable(c);
					all.Clear();
				}
				Subtree(go, all, false);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
				go.transform.Detach();
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					objects.Remove(g);
				}
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c.go.activeInHierarchy) Disable(c);
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Transform)) o.destroyed = true;
		}

		// ---- instantiate ----
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Unity also clones other assets, such as materials or ScriptableObjects, but this
			// stub throws an ArgumentException for anything that is neither a GameObject nor a
			// Component.
			if (src == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, null, map);
			clone.name = src.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if (clone.activeSelf) ActivationChanged(clone, true);
			return map[original];
		}

		// Clones the hierarchy without running anything; references inside it are remapped.
		internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(src, parent, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				Serializer.CopyFields(p.Key, p.Value, map);
				p.Value.OnCloned(p.Key);
			}
			return root;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
			Transform st = src.transform;
			go.transform.SetLocal(parent, st.localPosition, st.localRotation, st.localScale);
			map[src] = go;
			map[st] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
				go.components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform ch in st.children) CloneObject(ch.go, go.transform, map, pairs);
			return go;
		}

		// ---- levels ----
		internal static void LoadLevelNow(string name)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.dontDestroy && !go.destroyed) DestroyNow(go);
			// The old root objects are destroyed before the scene file is looked up, so a missing
			// file leaves the world empty. Unity keeps the current scene when a level can't be
			// found.
			string file = Host.SceneFile(name);
			if (!System.IO.File.Exists(file))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no scene file " + file);
				return;
			}
			Application.loadedLevelName = name;
			foreach (GameObject root in Serializer.LoadScene(file))
				if (root.activeSelf) ActivationChanged(root, true);
			// OnLevelWasLoaded always receives 0 here, where Unity passes the loaded level's build
			// index.
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed && Method(mb.GetType(), "OnLevelWasLoaded") != null) Call(mb, "OnLevelWasLoaded", 0);
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
		}
	}
}
