// Stand-in for Unity's object model (UnityEngine): objects, components, game objects, transforms.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal string pName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return pName; }
		internal virtual void SetName(string n) { pName = n; }
		internal Object CloneRaw() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject go = Engine.CloneTree(src, map, null);
			go.name = src.name + "(Clone)";
			go.transform.position = position;
			go.transform.rotation = rotation;
			foreach (Object o in map.Values)
			{
				if (o is Component c && !(o is Transform)) Engine.FixReferences(c, map);
			}
			return original is GameObject ? go : map[original];
		}

		public static void Destroy(Object o) { if (!(o is null)) Engine.doomed.Add(o); }
		public static void DestroyImmediate(Object o) { Engine.Kill(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			go.keep = true;
		}

		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.all.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.comps)
					if (t.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			Object[] arr = (Object[])Array.CreateInstance(t, found.Count);
			found.CopyTo(arr);
			return arr;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool started;
		public Transform transform { get { return go.tr; } }
		public GameObject gameObject { get { return go; } }
		public Renderer renderer { get { return go.Get<Renderer>(); } }
		public Camera camera { get { return go.Get<Camera>(); } }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		internal override string GetName() { return go.name; }
		internal override void SetName(string n) { go.name = n; }
		internal virtual void AfterClone() { }
	}

	public class Behaviour : Component
	{
		internal bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void InvokeRepeating(string method, float time, float rate)
		{
			Engine.invokes.Add(new Engine.Invoke { who = this, method = method, next = Time.time + time, rate = rate });
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool activeSelf = true;
		internal bool keep;

		public GameObject() : this("New Game Object") { }

		internal GameObject(string n)
		{
			pName = n;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			Engine.all.Add(this);
		}

		public Transform transform { get { return tr; } }
		public Collider collider { get { return Get<Collider>(); } }
		public bool active { internal get { return activeSelf; } set { activeSelf = value; } }
		internal bool activeInHierarchy { get { return activeSelf && !destroyed && (tr.par == null || tr.par.go.activeInHierarchy); } }

		internal T Get<T>() where T : Component
		{
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return Get<T>(); }
		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T)); }
		public Component AddComponent(string type) { return Add(Engine.FindType(type)); }

		internal Component Add(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			Engine.SerializerDefaults(c);
			comps.Add(c);
			return c;
		}
	}

	public class Transform : Component
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = new Vector3(1, 1, 1);
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();

		internal Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }

		public Vector3 position
		{
			get { return par == null ? lp : par.position + Quaternion.Apply(par.rotation, Vector3.Scale(par.lossyScale, lp)); }
			set
			{
				if (par == null) { lp = value; return; }
				Vector3 s = par.lossyScale, v = Quaternion.Apply(par.rotation.Inverse(), value - par.position);
				lp = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get { return par == null ? lr : Quaternion.Mul(par.rotation, lr); }
			set { lr = par == null ? value : Quaternion.Mul(par.rotation.Inverse(), value); }
		}
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localPosition { internal get { return lp; } set { lp = value; } }
		public Quaternion localRotation { internal get { return lr; } set { lr = value; } }
		public Transform parent
		{
			get { return par; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (par != null) par.kids.Remove(this);
				par = value;
				if (par != null) par.kids.Add(this);
				position = p;
				rotation = r;
			}
		}
		public Vector3 forward { get { return Quaternion.Apply(rotation, Vector3.forward); } }
		public Vector3 up { get { return Quaternion.Apply(rotation, Vector3.up); } }
		public Vector3 right { get { return Quaternion.Apply(rotation, Vector3.right); } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int i) { return kids[i]; }
		public Transform FindChild(string n)
		{
			foreach (Transform k in kids) if (k.go.name == n) return k;
			return null;
		}
		public void Rotate(Vector3 euler, Space space) { lr = Quaternion.Mul(lr, Quaternion.Euler(euler)); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
	}
}
