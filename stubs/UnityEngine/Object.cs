// Stand-in for the Unity engine (host program; plain stand-in): the object model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; } = string.Empty;

		private static bool IsNull(Object o) => (object)o == null || o.destroyed;

		public static implicit operator bool(Object o) => !IsNull(o);

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsNull(this));

		public override int GetHashCode() => base.GetHashCode();

		public override string ToString() => name + " (" + GetType().Name + ")";

		/// <summary>
		/// Destroys at once (Unity waits for the end of the frame): OnDisable, OnDestroy, then the object reads as null.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				Host.DestroyGameObject(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				Host.DestroyComponent(c, true);
			}
			else if (!(obj is Component))
			{
				obj.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Host.objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (go is T found)
				{
					return found;
				}
				foreach (Component c in go.components)
				{
					if (c is T t)
					{
						return t;
					}
				}
			}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		/// <summary>
		/// Clones the hierarchy of a GameObject (or of a component's GameObject) under parent, root named "X(Clone)".
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (IsNull(source))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			root.transform.Attach(parent);
			Host.SyncTree(root);
			return (T)map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, source.transform.GetType());
			clone.activeSelf = source.activeSelf;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.position = source.transform.position;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					clone.Attach(copy);
					map[c] = copy;
					if (c is Behaviour b)
					{
						((Behaviour)copy).enabledFlag = b.enabledFlag;
					}
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, map).transform.Attach(clone.transform);
			}
			return clone;
		}

		/// <summary>
		/// Copies the fields a component type declares below MonoBehaviour; [NonSerialized] fields and
		/// plain objects the new instance made itself are left as constructed.
		/// </summary>
		private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t.Assembly != typeof(Object).Assembly || !(t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					object value = f.GetValue(from);
					bool plain = value != null && !f.FieldType.IsValueType && !(value is string) && !(value is Object) && !(value is Delegate) && !(value is IList) && !(value is UI.InputField.OnChangeEvent);
					if (!plain || f.GetValue(to) == null)
					{
						f.SetValue(to, Repoint(value, map));
					}
				}
			}
		}

		private static object Repoint(object value, Dictionary<object, object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out object clone) ? clone : o;
			}
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
				{
					Delegate moved = part.Target != null && map.TryGetValue(part.Target, out object target) ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part;
					result = Delegate.Combine(result, moved);
				}
				return result;
			}
			if (value is UI.InputField.OnChangeEvent e)
			{
				UI.InputField.OnChangeEvent copy = new UI.InputField.OnChangeEvent();
				foreach (Action<string> listener in e.listeners)
				{
					copy.AddListener((Action<string>)Repoint(listener, map));
				}
				return copy;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Repoint(copy.GetValue(i), map), i);
				}
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(Repoint(item, map));
				}
				return copy;
			}
			return value;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;

		public GameObject(string name) : this(name, typeof(Transform))
		{
		}

		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			activeSelf = true;
			Attach((Transform)Activator.CreateInstance(transformType, true));
			Host.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];

		public GameObject gameObject => this;

		public bool activeSelf { get; internal set; }

		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelf != value)
			{
				activeSelf = value;
				Host.SyncTree(this);
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
			{
				// Only the object's own name is compared in this stub, unlike Unity, where a name
				// containing '/' is followed as a path through the hierarchy.
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>
		/// Adding a RectTransform replaces the Transform, as in Unity.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			if (c is Transform t)
			{
				Transform old = transform;
				t.gameObject = this;
				t.position = old.position;
				t.children.AddRange(old.children);
				foreach (Transform child in t.children)
				{
					child.parent = t;
				}
				components[0] = t;
				t.parent = old.parent;
				if (old.parent != null)
				{
					old.parent.children[old.parent.children.IndexOf(old)] = t;
				}
				return t;
			}
			Attach(c);
			Host.Sync(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (c is T t)
				{
					found.Add(t);
				}
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag != value)
				{
					enabledFlag = value;
					Host.Sync(this);
				}
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get; internal set;
		}

		public Vector3 position { get; set; }

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>
		/// Only direct children whose name matches exactly are searched in this stub, unlike Unity,
		/// where a name containing '/' is followed as a path down the hierarchy.
		/// </summary>
		public Transform Find(string name) => children.Find(c => c.name == name);

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>
		/// Runs Awake/OnEnable or OnDisable when the move changes whether the object is active in the hierarchy.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			// worldPositionStays is ignored and position is left as it was, unlike Unity, where
			// false keeps the local position, so the world position moves with the new parent.
			Attach(parent);
			Host.SyncTree(gameObject);
		}

		internal void Attach(Transform newParent)
		{
			for (Transform p = newParent; p != null; p = p.parent)
			{
				if (p == this)
				{
					throw new InvalidOperationException("Cannot parent " + name + " under its own child");
				}
			}
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}

		public void SetAsLastSibling()
		{
			if (parent != null)
			{
				parent.children.Remove(this);
				parent.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int frame;
		internal double resumeAt;
		internal Coroutine waitFor;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool live;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				throw new InvalidOperationException("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Host.coroutines.Add(c);
			Host.Advance(c);
			return c;
		}

		public void StopAllCoroutines() => Host.coroutines.ForEach(c => c.done |= c.owner == this);

		public void Invoke(string methodName, float time)
		{
			if (Host.FindMethod(GetType(), methodName) == null)
			{
				throw new MissingMethodException("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
			}
			Host.invokes.Add(new Host.PendingInvoke { owner = this, method = methodName, due = Host.now + time, frame = Time.frameCount });
		}

		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

		public void CancelInvoke() => Host.invokes.RemoveAll(i => i.owner == this);
	}
}
