// Stand-in for Unity's player loop (not the real engine): the scene, script life cycle, coroutines and frame stepping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		static bool sInEndOfFrame;

		// Kits clear their static state here (MessageKit, ZestKit, TrashMan...).
		public static event Action onReset;
		// Once per Step, after Update and LateUpdate, before coroutines.
		public static event Action onFrame;
		// false: an exception in a script is logged and the frame goes on, as in Unity; true: it propagates (tests).
		public static bool throwExceptions;

		public static void Step(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour b in sBehaviours.ToArray())
					if (b.mLive && !b.mStarted && !b.mDestroyed)
					{
						any = b.mStarted = true;
						if (Send(b, "Start") is IEnumerator e)
							StartCoroutine(b, e);
					}
			}
			// Each step calls only Update and LateUpdate on started scripts. Unity's frame also
			// calls FixedUpdate and OnGUI, and no step here runs either of them.
			RunScripts("Update");
			RunScripts("LateUpdate");
			onFrame?.Invoke();
			// Coroutines resume here, after LateUpdate and onFrame. In Unity, a coroutine that
			// yielded null, a nested routine or another coroutine resumes after Update and before
			// LateUpdate.
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.mDone && !c.mEndOfFrame && Time.frameCount >= c.mWaitFrame && (c.mWaitFor == null || c.mWaitFor.mDone))
					Advance(c);
			sInEndOfFrame = true;
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.mDone && c.mEndOfFrame && Time.frameCount >= c.mWaitFrame)
					Advance(c);
			sInEndOfFrame = false;
			sCoroutines.RemoveAll(c => c.mDone);
			while (sDestroyQueue.Count > 0)
			{
				Object[] queue = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (Object o in queue)
					DestroyNow(o);
			}
			sObjects.RemoveAll(g => g.mDestroyed || !g.mInScene);
			sBehaviours.RemoveAll(b => b.mDestroyed);
			SceneManagement.SceneManager.RunPending();
			Input.EndFrame();
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
				if (b.mLive && !b.mDestroyed)
				{
					MethodInfo m = Lookup(b.GetType(), "OnApplicationPause");
					if (m != null)
						Call(b, m, new object[] { paused });
				}
		}

		// Ends the scene (OnDisable/OnDestroy for all), clears time, input, pending loads, then raises onReset.
		public static void Reset()
		{
			EndScene();
			sDestroyQueue.Clear();
			SceneManagement.SceneManager.sPending = null;
			Time.frameCount = 0;
			Time.time = Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			Resources.ClearCache();
			onReset?.Invoke();
		}

		internal static void EndScene()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (go.transform.mParent == null)
					Kill(go);
			sObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
		}

		static void RunScripts(string method)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
				if (b.mLive && b.mStarted && !b.mDestroyed)
					Send(b, method);
		}

		internal static void SetInScene(GameObject go, bool inScene)
		{
			go.mInScene = inScene;
			if (inScene)
				sObjects.Add(go);
			foreach (Transform child in go.transform.mChildren)
				SetInScene(child.gameObject, inScene);
		}

		// Brings every script under go in line with its state: Awake once active, then OnEnable / OnDisable.
		internal static void Refresh(GameObject go, bool children = true)
		{
			if (go.mDestroyed)
				return;
			List<Component> list = go.mComponents;
			for (int i = 0; i < list.Count; i++)
			{
				if (!(list[i] is MonoBehaviour b) || b.mDestroyed)
					continue;
				if (!go.activeInHierarchy)
					StopCoroutines(b);
				else if (!b.mAwoken)
				{
					b.mAwoken = true;
					sBehaviours.Add(b);
					Send(b, "Awake");
				}
				bool live = go.activeInHierarchy && b.mEnabled && !b.mDestroyed;
				if (live && !b.mLive)
				{
					b.mLive = true;
					Send(b, "OnEnable");
				}
				else if (!live && b.mLive)
				{
					b.mLive = false;
					Send(b, "OnDisable");
				}
			}
			if (children)
				foreach (Transform child in go.transform.mChildren.ToArray())
					Refresh(child.gameObject);
		}

		internal static void DestroyLater(Object o)
		{
			if (o)
				sDestroyQueue.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (!o)
				return;
			if (o is GameObject go)
			{
				go.transform.mParent?.mChildren.Remove(go.transform);
				go.transform.mParent = null;
				Kill(go);
			}
			else if (o is Transform t)
				Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
			else if (o is Component c)
			{
				KillScripts(c.mGameObject, c);
				c.mGameObject.mComponents.Remove(c);
			}
			else
				o.mDestroyed = true;
		}

		// OnDisable for the whole tree, then OnDestroy for the scripts that woke.
		static void Kill(GameObject go)
		{
			if (go.mInScene)
			{
				go.mInScene = false;
				Refresh(go);
			}
			KillScripts(go, null);
			go.mDestroyed = true;
			foreach (Transform child in go.transform.mChildren.ToArray())
				Kill(child.gameObject);
		}

		static void KillScripts(GameObject go, Component only)
		{
			foreach (Component c in go.mComponents.ToArray())
			{
				if (only != null && !ReferenceEquals(c, only) || c.mDestroyed)
					continue;
				if (c is MonoBehaviour b)
				{
					StopCoroutines(b);
					if (b.mLive)
					{
						b.mLive = false;
						Send(b, "OnDisable");
					}
					if (b.mAwoken)
						Send(b, "OnDestroy");
				}
				c.mDestroyed = true;
			}
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { mOwner = owner, mRoutine = routine };
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in sCoroutines)
				if (c.mOwner == (object)owner)
					c.mDone = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				more = false;
				Report(e);
			}
			if (!more || c.mDone)
			{
				c.mDone = true;
				foreach (Coroutine waiting in sCoroutines.ToArray())
					if (waiting.mWaitFor == c && !waiting.mDone)
						Advance(waiting);
				return;
			}
			object y = c.mRoutine.Current;
			c.mWaitFrame = Time.frameCount + 1;
			c.mWaitFor = null;
			c.mEndOfFrame = y is WaitForEndOfFrame;
			if (c.mEndOfFrame)
				c.mWaitFrame = Time.frameCount + (sInEndOfFrame ? 1 : 0);
			else if (y is Coroutine other)
				c.mWaitFor = other;
			else if (y is IEnumerator nested)
				c.mWaitFor = StartCoroutine(c.mOwner, nested);
			if (c.mWaitFor != null)
				c.mWaitFrame = 0;
		}

		// Reflection: script methods by name, any visibility, searched up to MonoBehaviour.
		static MethodInfo Lookup(Type type, string name)
		{
			if (!sMethods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && (m == null || mi.GetParameters().Length < m.GetParameters().Length))
							m = mi;
				sMethods[(type, name)] = m;
			}
			return m;
		}

		internal static MethodInfo FindReceiver(Type type, string name, object value)
		{
			MethodInfo m = Lookup(type, name);
			if (m == null || m.GetParameters().Length == 0)
				return m;
			ParameterInfo[] ps = m.GetParameters();
			return ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)) ? m : null;
		}

		static object Send(MonoBehaviour b, string name)
		{
			MethodInfo m = Lookup(b.GetType(), name);
			return m == null || m.GetParameters().Length > 0 ? null : Call(b, m, null);
		}

		internal static object Call(Component target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		static void Report(Exception e)
		{
			if (throwExceptions)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
			Debug.LogException(e);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal int mWaitFrame;
		internal Coroutine mWaitFor;
		internal bool mEndOfFrame, mDone;

		internal Coroutine() { }
	}

	public sealed class WaitForEndOfFrame
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
		internal static string sPending;

		// The host registers a builder per scene; LoadScene runs it at the end of the frame.
		public static void Register(string name, Action builder) { sBuilders[name] = builder; }

		public static void LoadScene(string sceneName)
		{
			if (!sBuilders.ContainsKey(sceneName))
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			else
				sPending = sceneName;
		}

		internal static void RunPending()
		{
			if (sPending == null)
				return;
			string name = sPending;
			sPending = null;
			// EndScene destroys every root object before the builder runs, with nothing spared.
			// Unity's single-mode LoadScene keeps objects marked with DontDestroyOnLoad.
			Engine.EndScene();
			sBuilders[name]();
		}
	}
}
