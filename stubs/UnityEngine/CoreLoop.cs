// Stand-in for the Unity engine's player loop: awakening, enabling, Start, Update, LateUpdate,
// FixedUpdate, coroutines, Invoke, Destroy at the end of the frame and scene loading, one frame
// each time the host calls EngineLoop.Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static int buildDepth;
		static readonly List<GameObject> builtObjects = new List<GameObject>();
		static float fixedAccumulator;
		static string pendingLevel;

		/// <summary>Seconds one frame lasts.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Builds the scene of that name (the host's scene registry).</summary>
		public static Action<string> SceneLoader;

		/// <summary>Exceptions thrown by scripts' callbacks, which Unity logs and goes on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return scene.Where(g => !g.destroyed && !g.isPrefab).ToList();
		}

		internal static void Register(GameObject go)
		{
			scene.Add(go);
			if (buildDepth > 0)
			{
				builtObjects.Add(go);
			}
			else
			{
				go.awakened = true;
			}
		}

		/// <summary>
		/// Objects made between BeginBuild and EndBuild are awoken together at EndBuild, after their
		/// inspector values are set, as when a scene or a prefab is loaded.
		/// </summary>
		public static void BeginBuild()
		{
			buildDepth++;
		}

		public static void EndBuild()
		{
			if (--buildDepth > 0)
			{
				return;
			}
			List<GameObject> built = builtObjects.ToList();
			builtObjects.Clear();
			foreach (GameObject go in built)
			{
				go.awakened = true;
			}
			Awaken(built);
		}

		/// <summary>Marks the object as a prefab: an asset that is never in the scene and only copied.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (GameObject g in go.transform.HierarchyObjects())
			{
				g.isPrefab = true;
			}
			return go;
		}

		internal static void Awaken(IEnumerable<GameObject> objects)
		{
			List<GameObject> active = objects.Where(g => g.activeInHierarchy && g.awakened).ToList();
			foreach (GameObject go in active)
			{
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (!mb.awoken && !mb.destroyed && go.activeInHierarchy)
					{
						mb.awoken = true;
						Messages.Callback(mb, "Awake");
						if (mb.enabledFlag && !mb.destroyed && go.activeInHierarchy && !mb.enableCalled)
						{
							mb.enableCalled = true;
							Messages.Callback(mb, "OnEnable");
						}
					}
				}
			}
			foreach (GameObject go in active)
			{
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.awoken && mb.enabledFlag && !mb.enableCalled && !mb.destroyed && go.activeInHierarchy)
					{
						mb.enableCalled = true;
						Messages.Callback(mb, "OnEnable");
					}
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour && c.gameObject.awakened && c.gameObject.activeInHierarchy)
			{
				Awaken(new[] { c.gameObject });
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy || !b.gameObject.awakened)
			{
				return;
			}
			if (b.enabledFlag)
			{
				if (!mb.awoken)
				{
					Awaken(new[] { b.gameObject });
				}
				else if (!mb.enableCalled)
				{
					mb.enableCalled = true;
					Messages.Callback(mb, "OnEnable");
				}
			}
			else if (mb.enableCalled)
			{
				mb.enableCalled = false;
				Messages.Callback(mb, "OnDisable");
			}
		}

		internal static void ActivationChanged(Transform root, List<GameObject> activeBefore)
		{
			List<GameObject> now = root.HierarchyObjects().ToList();
			foreach (GameObject go in now.Where(g => activeBefore.Contains(g) && !g.activeInHierarchy))
			{
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					Coroutines.Stop(mb, c => true);
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Messages.Callback(mb, "OnDisable");
					}
				}
			}
			Awaken(now.Where(g => !activeBefore.Contains(g)));
		}

		internal static void Guard(MonoBehaviour target, Action action)
		{
			try
			{
				action();
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			obj.destroyQueued = true;
			destroyQueue.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				List<GameObject> all = go.transform.HierarchyObjects().ToList();
				foreach (GameObject g in all)
				{
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					{
						Coroutines.Stop(mb, c => true);
						Invokes.Cancel(mb, null);
						if (mb.enableCalled)
						{
							mb.enableCalled = false;
							Messages.Callback(mb, "OnDisable");
						}
					}
				}
				foreach (GameObject g in all)
				{
					foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
					{
						if (mb.awoken)
						{
							Messages.Callback(mb, "OnDestroy");
						}
					}
				}
				if (go.transform.parent != null)
				{
					go.transform.parent.children.Remove(go.transform);
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components)
					{
						c.destroyed = true;
					}
					g.destroyed = true;
					scene.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(mb, x => true);
					Invokes.Cancel(mb, null);
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Messages.Callback(mb, "OnDisable");
					}
					if (mb.awoken)
					{
						Messages.Callback(mb, "OnDestroy");
					}
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		/// <summary>Destroys the scene (all but DontDestroyOnLoad objects) and builds the named one.</summary>
		public static void Load(string name)
		{
			foreach (GameObject go in scene.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.isPrefab && !g.destroyed).ToList())
			{
				DestroyNow(go);
			}
			scene.RemoveAll(g => g.isPrefab);
			destroyQueue.Clear();
			Application.loadedLevelName = name;
			if (SceneLoader != null)
			{
				SceneLoader(name);
			}
		}

		/// <summary>Forgets every object, pending call and input: a fresh engine (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene.Where(g => g.transform.parent == null && !g.isPrefab && !g.destroyed).ToList())
			{
				DestroyNow(go);
			}
			foreach (GameObject go in scene.ToList())
			{
				go.destroyed = true;
			}
			scene.Clear();
			destroyQueue.Clear();
			builtObjects.Clear();
			buildDepth = 0;
			pendingLevel = null;
			Coroutines.Clear();
			Invokes.Clear();
			Exceptions.Clear();
			Input.Clear();
			Time.Reset();
			fixedAccumulator = 0f;
			Application.loadedLevelName = "";
		}

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Messages.Callback(mb, "Start");
				}
			}
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.started && Runs(mb))
					{
						Messages.Callback(mb, "FixedUpdate");
					}
				}
				Physics.Step(Time.fixedDeltaTime);
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.started && Runs(mb))
				{
					Messages.Callback(mb, "Update");
				}
			}
			Invokes.Run();
			Coroutines.Run(false);
			Animation.Step(Time.deltaTime);
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && Runs(mb))
				{
					Messages.Callback(mb, "LateUpdate");
				}
			}
			Coroutines.Run(true);
			foreach (var entry in destroyQueue.Where(d => d.time <= Time.time).ToList())
			{
				destroyQueue.Remove(entry);
				DestroyNow(entry.obj);
			}
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level);
			}
		}

		/// <summary>Sends OnApplicationPause(paused) to every running script.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.gameObject.activeInHierarchy)
				{
					Messages.Callback(mb, "OnApplicationPause", paused);
				}
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabledFlag && mb.awoken && mb.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			return scene.Where(g => !g.destroyed && !g.isPrefab).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}
	}

	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Anything that is neither a GameObject nor a component comes back as the very
				// same object unless it implements ICloneableAsset. Unity's Instantiate instead
				// makes a new copy of the asset.
				return original is ICloneableAsset asset ? asset.CloneAsset() : original;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			EngineLoop.BeginBuild();
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component from && !(from is Transform))
					{
						CopyFields(from, pair.Value, map, !IsScript(from.GetType()));
					}
				}
				if (position.HasValue)
				{
					copy.transform.position = position.Value;
					copy.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				EngineLoop.EndBuild();
			}
			return original is Component c ? (Object)map[c] : copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfFlag = source.activeSelfFlag;
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(go);
				go.components.Add(n);
				if (c is Behaviour b)
				{
					((Behaviour)n).enabledFlag = b.enabledFlag;
				}
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static bool IsScript(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm != typeof(Object).Assembly.GetName().Name && asm != "Plugins";
		}

		// Scripts keep what Unity serializes (public or [SerializeField] fields); engine and
		// plug-in stand-ins keep all their state.
		static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !allFields)
					{
						continue;
					}
					if (!allFields && !Serialized(f))
					{
						continue;
					}
					if (t == typeof(MonoBehaviour) || (t == typeof(Behaviour) && f.Name != "enabledFlag"))
					{
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map, allFields));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsStatic)
			{
				return false;
			}
			if (typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool allFields)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
			{
				return value;
			}
			if (map.TryGetValue(value, out object mapped))
			{
				return mapped;
			}
			if (value is Object || value is Delegate || value is Type)
			{
				return value;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array result = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					result.SetValue(CopyValue(array.GetValue(i), map, allFields), i);
				}
				return result;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, allFields));
				}
				return list;
			}
			if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				if (!type.IsValueType)
				{
					map[value] = copy;
				}
				bool changed = false;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsStatic || (!type.IsValueType && !allFields && !Serialized(f)))
					{
						continue;
					}
					object v = f.GetValue(value);
					object c = CopyValue(v, map, allFields);
					if (!ReferenceEquals(v, c) || !type.IsValueType)
					{
						f.SetValue(copy, c);
						changed = true;
					}
				}
				if (type.IsValueType && !changed)
				{
					return value;
				}
				return copy;
			}
			return allFields ? value : null;
		}
	}

	/// <summary>An asset (a material, a mesh) that Instantiate copies.</summary>
	public interface ICloneableAsset
	{
		Object CloneAsset();
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeTime;
		internal bool atEndOfFrame;
		internal Coroutine waitingFor;
		internal bool finished;
		internal int startFrame;
	}

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			// When the owner's GameObject is inactive, this stub silently returns a coroutine
			// already marked finished. Unity instead logs an error that the coroutine couldn't be
			// started because the game object is inactive.
			if (routine == null || !owner.gameObject.activeInHierarchy)
			{
				c.finished = true;
				return c;
			}
			c.stack.Push(routine);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in running.Where(c => c.owner == owner && which(c)).ToList())
			{
				c.finished = true;
				running.Remove(c);
			}
		}

		internal static void Clear()
		{
			running.Clear();
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToList())
			{
				if (c.finished || c.atEndOfFrame != endOfFrame)
				{
					continue;
				}
				if (!endOfFrame && c.startFrame == Time.frameCount)
				{
					continue;
				}
				if (c.waitingFor != null && !c.waitingFor.finished)
				{
					continue;
				}
				if (Time.time < c.resumeTime)
				{
					continue;
				}
				Advance(c);
			}
		}

		static void Advance(Coroutine c)
		{
			c.waitingFor = null;
			c.atEndOfFrame = false;
			c.resumeTime = 0f;
			c.startFrame = Time.frameCount;
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more = false;
				EngineLoop.Guard(c.owner, () => more = top.MoveNext());
				if (c.finished)
				{
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is WaitForSeconds w)
				{
					c.resumeTime = Time.time + w.seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					c.atEndOfFrame = true;
					return;
				}
				if (y is Coroutine other)
				{
					if (!other.finished)
					{
						c.waitingFor = other;
						return;
					}
					continue;
				}
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				return;
			}
			c.finished = true;
			running.Remove(c);
		}
	}

	static class Invokes
	{
		class Call
		{
			internal MonoBehaviour target;
			internal string method;
			internal float time;
			internal float repeat;
		}

		static readonly List<Call> calls = new List<Call>();

		internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
		{
			calls.Add(new Call { target = target, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void Cancel(MonoBehaviour target, string method)
		{
			calls.RemoveAll(c => c.target == target && (method == null || c.method == method));
		}

		internal static void Clear()
		{
			calls.Clear();
		}

		internal static void Run()
		{
			foreach (Call c in calls.Where(c => c.time <= Time.time).OrderBy(c => c.time).ToList())
			{
				if (!calls.Contains(c))
				{
					continue;
				}
				if (c.repeat > 0f)
				{
					c.time += c.repeat;
				}
				else
				{
					calls.Remove(c);
				}
				if (!c.target)
				{
					calls.Remove(c);
					continue;
				}
				MethodInfo m = Messages.Find(c.target.GetType(), c.method, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + c.target.GetType().Name + "." + c.method + " couldn't be called.");
					continue;
				}
				EngineLoop.Guard(c.target, () => m.Invoke(c.target, null));
			}
		}
	}
}
