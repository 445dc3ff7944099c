// Stand-in for Unity's engine objects (not the real engine): Object with Unity's null rules, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

		// Deferred to the end of the frame, as in Unity.
		public static void Destroy(Object obj) { Engine.DestroyLater(obj); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active scene objects only, as in Unity.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.sObjects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && !c.mDestroyed)
						found.Add(c);
			}
			return found.ToArray();
		}

		static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a component can be cloned here. Unity's Instantiate also copies
			// other objects such as materials and textures, and throws only when the original is
			// null.
			if (!src)
				throw new ArgumentException("Instantiate: the object to clone is null or not a GameObject/Component");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, (Component)pair.Value, map);
			copy.transform.mLocalPosition = src.transform.position;
			copy.transform.mLocalRotation = src.transform.rotation;
			Engine.SetInScene(copy, true);
			Engine.Refresh(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, mActiveSelf = src.mActiveSelf };
			Transform t = go.transform, st = src.transform;
			map[src] = go;
			map[st] = t;
			t.mLocalPosition = st.mLocalPosition;
			t.mLocalRotation = st.mLocalRotation;
			t.mLocalScale = st.mLocalScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = go;
				if (c is Behaviour b)
					((Behaviour)n).mEnabled = b.mEnabled;
				go.mComponents.Add(n);
				map[c] = n;
			}
			foreach (Transform child in st.mChildren)
			{
				Transform ct = CopyTree(child.gameObject, map).transform;
				ct.mParent = t;
				t.mChildren.Add(ct);
			}
			return go;
		}

		// Game scripts: public and [SerializeField] fields; stand-in components (this assembly): all their state.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool all = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!all && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField))))
						continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		// References into the cloned hierarchy point at the clones; arrays and lists are copied.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a)
			{
				if (a.Rank != 1 || !typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					return a.Clone();
				Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(Remap(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					r.Add(Remap(e, map));
				return r;
			}
			// Any other value, such as an instance of a plain class or a dictionary, is shared by
			// reference with the clone. Unity's serialization copies [Serializable] class
			// instances by value and does not copy fields whose types it cannot serialize.
			return v;
		}
	}
}
