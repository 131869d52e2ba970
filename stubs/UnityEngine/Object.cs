// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform). Unity does not run here: the host builds the scene and drives the frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object counts as null, as in Unity.
		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		static object Live (Object o) { return o ? o : null; }
		public static bool operator == (Object a, Object b) { return ReferenceEquals (Live (a), Live (b)); }
		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static void Destroy (Object o)
		{
			// Destruction takes effect at once and sends no OnDestroy, whereas Unity destroys the
			// object at the end of the current frame.
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = o as Component;
				if (c != null) c.gameObject.components.Remove (c);
				o.destroyed = true;
				return;
			}
			go.transform.parent = null;
			go.Kill ();
		}

		// Copies a GameObject with its children and components (public fields, as Unity serializes them);
		// references inside the copied hierarchy point at the copy. The copy's Awake runs at once.
		public static Object Instantiate (Object original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			// Only a GameObject can be copied here, because any other Object fails this cast,
			// whereas Unity's Instantiate accepts any Object.
			GameObject copy = Copy ((GameObject)original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				foreach (FieldInfo field in pair.Key.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
					object value = field.GetValue (pair.Key);
					Object mapped;
					if (value is Object && map.TryGetValue ((Object)value, out mapped)) value = mapped;
					field.SetValue (pair.Value, value);
				}
			}
			Host.Wake (copy);
			return copy;
		}

		static GameObject Copy (GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The copy keeps the source's name unchanged, whereas Unity appends (Clone) to it.
			GameObject copy = new GameObject (source.name);
			copy.tag = source.tag;
			copy.active = source.active;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			// Rotation (eulerAngles) is not copied, whereas Unity copies it with the position and
			// scale.
			copy.transform.localScale = source.transform.localScale;
			map [source] = copy;
			map [source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component clone = (Component)Activator.CreateInstance (c.GetType ());
				copy.Attach (clone);
				map [c] = clone;
			}
			foreach (Transform child in source.transform.children) Copy (child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool active = true;

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = new Transform ();
			Attach (transform);
			Host.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive (bool value)
		{
			// No OnEnable or OnDisable is sent here, unlike Unity.
			active = value;
			Host.Wake (this);
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public T GetComponent<T> () where T : Component { return (T)GetComponent (typeof(T)); }
		public Component GetComponent (Type type) { return components.Find (c => type.IsInstanceOfType (c)); }
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }

		public Component AddComponent (Type type)
		{
			Component c = (Component)Activator.CreateInstance (type);
			Attach (c);
			Host.Wake (this);
			return c;
		}

		internal void Attach (Component c)
		{
			c.gameObject = this;
			components.Add (c);
		}

		public void SendMessage (string method, object value = null)
		{
			foreach (Component c in components.ToArray ()) Host.Call (c, method, value);
		}

		internal void Kill ()
		{
			destroyed = true;
			Host.objects.Remove (this);
			foreach (Component c in components) c.destroyed = true;
			foreach (Transform child in transform.children) child.gameObject.Kill ();
		}

		public static GameObject FindGameObjectWithTag (string tag)
		{
			GameObject[] found = FindGameObjectsWithTag (tag);
			return found.Length > 0 ? found [0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			// A tag that no object uses gives an empty array here, whereas Unity throws for a tag
			// that is not defined.
			return Host.objects.FindAll (o => o.tag == tag && o.activeInHierarchy).ToArray ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken, started;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine (IEnumerator routine) { Host.Start (this, routine, false); }
		public void Invoke (string method, float time) { Host.Start (this, Later (method, time), true); }

		IEnumerator Later (string method, float time)
		{
			yield return new WaitForSeconds (time);
			Host.Call (this, method, null);
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 eulerAngles;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove (this);
				parentTransform = value;
				if (value != null) value.children.Add (this);
			}
		}

		// No rotation or scale is applied to children: the world position is the sum of local ones.
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }
		public Transform FindChild (string childName) { return children.Find (c => c.gameObject.name == childName); }
		/// <summary>
		/// The angles are only added axis by axis here, whereas Unity composes each rotation with
		/// the one already applied.
		/// </summary>
		public void Rotate (float x, float y, float z) { eulerAngles += new Vector3 (x, y, z); }
	}
}
