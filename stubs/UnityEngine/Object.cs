// Stand-in for the Unity engine (UnityEngine): the object tree, components, messages and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name; }

		// Copies what Unity serializes: a fresh instance of each component, then its public fields.
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneTree(map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
			EngineHost.Awaken(clone);
			return original is GameObject ? clone : map[original];
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(from);
					if (Serialized(f.FieldType))
						f.SetValue(to, Remap(value, map));
					else if (value != null && f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1 && Serialized(f.FieldType.GetElementType()))
					{
						var array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
						f.SetValue(to, array);
					}
					else if (value is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
						&& Serialized(f.FieldType.GetGenericArguments()[0]))
					{
						var copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object item in list) copy.Add(Remap(item, map));
						f.SetValue(to, copy);
					}
				}
		}

		static bool Serialized(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
		}

		// Takes effect at the end of the frame, as in Unity.
		public static void Destroy(Object obj) { EngineHost.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.Root().gameObject.keepOnLoad = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool isPrefab;
		readonly Transform transformComponent;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.go = this;
			components.Add(transformComponent);
			EngineHost.roots.Add(this);
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get { return activeSelfFlag && !isPrefab && (transform.parent == null ? EngineHost.roots.Contains(this) : transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfFlag = value;
			if (wasActive && !activeInHierarchy) EngineHost.Deactivated(this);
			if (!wasActive && activeInHierarchy) EngineHost.Awaken(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !EngineHost.building && activeInHierarchy)
			{
				mb.awoken = true;
				EngineHost.Call(mb, "Awake", null);
				EngineHost.Call(mb, "OnEnable", null);
			}
			return c;
		}

		// An engine component that the object does not carry stands for missing art: it is added blank.
		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			// Unlike Unity, whose GetComponent returns null for a missing component and adds
			// nothing.
			return Blank<T>(this);
		}

		internal static T Blank<T>(GameObject where)
		{
			Type type = typeof(T);
			if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
			if (type == typeof(Renderer)) type = typeof(MeshRenderer);
			if (type.Namespace != "UnityEngine" || typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract) return default(T);
			return (T)(object)where.AddComponent(type);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components)
					if (c is T found) return found;
			// Same blank fallback as GetComponent, where Unity gives null.
			return Blank<T>(this);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			foreach (GameObject go in transform.Walk())
				if (go.activeInHierarchy) list.AddRange(go.components.OfType<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			// A component with no receiver for the message is silently skipped; Unity's
			// SendMessage logs an error by default when nothing receives it.
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
				EngineHost.Call(mb, methodName, value);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var clone = new GameObject(name) { activeSelfFlag = activeSelfFlag };
			map[this] = clone;
			map[transform] = clone.transform;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localScale = transform.localScale;
			clone.transform.rotationZ = transform.rotationZ;
			foreach (Component c in components)
				if (!(c is Transform))
				{
					var copy = (Component)Activator.CreateInstance(c.GetType());
					copy.go = clone;
					clone.components.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in transform.children.ToList())
			{
				GameObject childClone = child.gameObject.CloneTree(map);
				childClone.transform.SetParentLocal(clone.transform);
			}
			return clone;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public override string name { get { return go.name; } set { go.name = value; } }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Renderer renderer { get { return go.renderer; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return new Coroutine { done = true };
			}
			return EngineHost.StartRoutine(this, routine);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal float rotationZ;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// World position is the parents' positions added up, ignoring their rotation and
			// scale, which Unity applies to localPosition.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Setting the parent keeps the world position.
		public Transform parent
		{
			get { return parentTransform; }
			set { Vector3 world = position; SetParentLocal(value); position = world; }
		}

		internal void SetParentLocal(Transform value)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			else EngineHost.roots.Remove(gameObject);
			parentTransform = value;
			if (value != null) value.children.Add(this);
			else EngineHost.roots.Add(gameObject);
		}

		public int childCount { get { return children.Count; } }

		// A child that the scene does not hold is a blank placeholder, added on first use.
		public Transform GetChild(int index)
		{
			// Unity throws for an index past childCount instead of adding children.
			while (children.Count <= index)
			{
				var blank = new GameObject("Blank");
				blank.transform.SetParentLocal(this);
			}
			return children[index];
		}

		/// <summary>
		/// Only the z angle is kept and x and y of eulerAngles are ignored, where Unity rotates
		/// about all three axes.
		/// </summary>
		public void Rotate(Vector3 eulerAngles) { rotationZ = ((rotationZ + eulerAngles.z) % 360 + 360) % 360; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		internal Transform Root() { return parentTransform == null ? this : parentTransform.Root(); }

		internal IEnumerable<GameObject> Walk()
		{
			yield return gameObject;
			foreach (Transform child in children.ToList())
				foreach (GameObject go in child.Walk()) yield return go;
		}
	}
}
