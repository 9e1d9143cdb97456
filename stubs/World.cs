// Stand-in for the Unity engine (not the real engine): the object registry, activation,
// messages, coroutines, cloning and destruction behind the engine types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class World {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static int frame;

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		internal static Component Attach(GameObject go, Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			return c;
		}

		// ---- activation ----
		internal static void SetActive(GameObject go, bool value) {
			if (go.activeSelfFlag == value) return;
			bool before = go.activeInHierarchy;
			go.activeSelfFlag = value;
			ActivationChanged(go, before);
		}

		internal static void ActivationChanged(GameObject go, bool before) {
			bool after = go.activeInHierarchy;
			if (before == after) return;
			if (after) Activate(go); else Deactivate(go);
		}

		static void Activate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (!go.activeInHierarchy) return;
				if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
			}
		}

		static void Deactivate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb) { Sleep(mb); StopRoutines(mb); }
			}
			foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
		}

		internal static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (!mb.onEnabled && mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) {
				mb.onEnabled = true;
				Call(mb, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour mb) {
			if (mb.onEnabled) {
				mb.onEnabled = false;
				Call(mb, "OnDisable", null);
			}
		}

		internal static void SetEnabled(MonoBehaviour mb, bool value) {
			mb.enabledFlag = value;
			if (value) {
				if (mb.awoken && mb.gameObject.activeInHierarchy) Wake(mb);
			} else {
				Sleep(mb);
			}
		}

		// ---- messages ----
		static MethodInfo FindMethod(Type type, string name, bool withArgument) {
			string key = type.FullName + ":" + name + ":" + withArgument;
			if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				MethodInfo bare = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name) continue;
					int count = m.GetParameters().Length;
					if (count == (withArgument ? 1 : 0)) { found = m; break; }
					if (count == 0) bare = m;
				}
				if (found == null && bare != null) found = bare;
			}
			methodCache[key] = found;
			return found;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name, false) != null; }

		/// <summary>Calls a message on a behaviour; an exception is logged and the frame goes on.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object argument) {
			MethodInfo m = FindMethod(mb.GetType(), name, argument != null);
			if (m == null) return false;
			try {
				m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { argument });
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + " in " + mb.GetType().Name + "." + name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		internal static bool Send(MonoBehaviour mb, string name, object argument) { return Call(mb, name, argument); }

		/// <summary>Sends a physics message to every behaviour of an active object.</summary>
		internal static void Broadcast(GameObject go, string name, object argument) {
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name, argument);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner) {
			foreach (Coroutine c in routines) if (c.owner == (object)owner) c.done = true;
		}

		static void Step(Coroutine c) {
			c.lastStepFrame = frame;
			c.waitFor = null;
			c.waitUntil = 0f;
			try {
				while (c.stack.Count > 0) {
					IEnumerator top = c.stack.Peek();
					if (!top.MoveNext()) { c.stack.Pop(); continue; }
					object current = top.Current;
					if (current is WaitForSeconds w) { c.waitUntil = Time.time + w.seconds; return; }
					if (current is IEnumerator inner) { c.stack.Push(inner); continue; }
					if (current is Coroutine other) { c.waitFor = other; return; }
					// Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
					// only waits for the next frame here, unlike Unity, which resumes those at the
					// end of the frame or after the physics step.
					c.waitUntil = Time.time;
					return;
				}
			} catch (Exception e) {
				Debug.LogError(e.GetType().Name + " in coroutine of " + c.owner.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
			c.done = true;
		}

		internal static void RunRoutines() {
			foreach (Coroutine c in routines.ToArray()) {
				if (c.done || c.lastStepFrame == frame) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.waitFor != null && !c.waitFor.done) continue;
				if (Time.time < c.waitUntil) continue;
				Step(c);
			}
			routines.RemoveAll(c => c.done);
		}

		// ---- destruction ----
		internal static void Destroy(Object obj, float delay) {
			if (obj == null) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void ProcessDestroys() {
			List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
			destroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) Deactivate(go);
				CallOnDestroy(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				MarkDestroyed(go);
			} else if (obj is Component c) {
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb) {
					Sleep(mb);
					StopRoutines(mb);
					if (mb.awoken) Call(mb, "OnDestroy", null);
					behaviours.Remove(mb);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				obj.destroyed = true;
			}
		}

		static void CallOnDestroy(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { StopRoutines(mb); Call(mb, "OnDestroy", null); }
			}
			foreach (Transform child in go.transform.children.ToArray()) CallOnDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
			foreach (Component c in go.components) {
				c.destroyed = true;
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		// ---- cloning ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map) {
				if (pair.Key is Component from && !(from is Transform)) {
					CopyFields(from, (Component)pair.Value, map);
					if (from is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
				}
			}
			clone.transform.position = position ?? source.transform.position;
			clone.transform.rotation = rotation ?? source.transform.rotation;
			clone.transform.localScale = source.transform.localScale;
			clone.activeSelfFlag = source.activeSelfFlag;
			ActivationChanged(clone, false);
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map) {
			GameObject clone = new GameObject(source.name);
			clone.activeSelfFlag = false;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				map[c] = Attach(clone, c.GetType());
			}
			foreach (Transform child in source.transform.children) {
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.activeSelfFlag = child.gameObject.activeSelfFlag;
				childClone.transform.parent = clone.transform;
				childClone.transform.localPosition = child.localPosition;
				childClone.transform.localRotation = child.localRotation;
				childClone.transform.localScale = child.localScale;
			}
			return clone;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Every instance field is copied, private and non-serialized ones included,
					// unlike Unity's Instantiate, which copies only serialized fields and leaves
					// the rest at their defaults. Nested references more than four levels deep are
					// shared with the original rather than copied.
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth) {
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Delegate) return null;
			if (value is Object) return map.TryGetValue(value, out object mapped) ? mapped : value;
			if (depth > 4) return value;
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type type = value.GetType();
			if (value is IList list && type.IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (type.IsSerializable && !(value is IEnumerable)) {
				object copy = Activator.CreateInstance(type, true);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}
			return value;
		}
	}
}
