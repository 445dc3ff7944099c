// Stand-in for Unity's GameObject (not the real engine): components, activation, messages, prefabs kept outside the scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true, mInScene;
		Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			mTransform = new Transform { mGameObject = this };
			mComponents.Add(mTransform);
			if (inScene)
				Engine.SetInScene(this, true);
		}

		// A template outside the scene: nothing in it wakes until Instantiate clones it into the scene.
		// Make its children with CreatePrefab too and parent them under it.
		public static GameObject CreatePrefab(string name) { return new GameObject(name, false); }

		public bool isPrefab { get { return !mInScene && !mDestroyed; } }
		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return mInScene && mActiveSelf && (mTransform.mParent is null || mTransform.mParent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			mActiveSelf = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			Engine.Refresh(this, false);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, includeInactive, true);
			return found.ToArray();
		}

		// The object called on is always searched; its children only when active, unless includeInactive.
		void Collect<T>(List<T> found, bool includeInactive, bool self = false)
		{
			if (!self && !includeInactive && !(mInScene ? activeInHierarchy : ActiveInTree()))
				return;
			foreach (Component c in mComponents)
				if (c is T t && !c.mDestroyed)
					found.Add(t);
			foreach (Transform child in mTransform.mChildren)
				child.gameObject.Collect(found, includeInactive);
		}

		bool ActiveInTree() { return mActiveSelf && (mTransform.mParent is null || mTransform.mParent.gameObject.ActiveInTree()); }

		// Calls the method of that name on every script of this object, public or not; inactive objects get nothing.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.mDestroyed)
					continue;
				MethodInfo m = Engine.FindReceiver(c.GetType(), methodName, value);
				if (m == null)
					continue;
				received = true;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.sObjects)
				if (go.name == name && go.activeInHierarchy && !go.mDestroyed)
					return go;
			return null;
		}
	}
}
