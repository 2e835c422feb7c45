// Stand-in for Unity's built-in components and rendering settings (UnityEngine): cameras,
// animation, audio, lights, renderers, meshes, colliders, the character controller and physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// The vertical view is fixed at 60 degrees, Unity's default field of view; this stub has
		/// no fieldOfView to change it.
		/// </summary>
		const float gHalfFov = 30f;

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in Engine.all.ToArray())
					if (go.activeInHierarchy) foreach (Component c in go.comps) if (c is Camera cam && cam.enabled) list.Add(cam);
				return list.ToArray();
			}
		}

		static float Focal() { return Screen.height / 2f / (float)Math.Tan(gHalfFov * Math.PI / 180); }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Apply(transform.rotation.Inverse(), p - transform.position);
			float f = Focal();
			return new Vector3(Screen.width / 2f + v.x / v.z * f, Screen.height / 2f + v.y / v.z * f, v.z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 v = new Vector3(s.x - Screen.width / 2f, s.y - Screen.height / 2f, Focal());
			return new Ray(transform.position, Quaternion.Apply(transform.rotation, v));
		}
	}

	public class AnimationState
	{
		public float speed { internal get; set; } = 1;
		public float normalizedTime { get; set; }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> pStates = new Dictionary<string, AnimationState>();
		internal string playing;

		public AnimationState this[string n]
		{
			get
			{
				// An unknown clip name makes a new state here, while Unity's Animation returns
				// null for it.
				if (!pStates.TryGetValue(n, out AnimationState s)) pStates[n] = s = new AnimationState();
				return s;
			}
		}

		/// <summary>
		/// Switches at once with no blend, unlike Unity, which fades over a period (0.3 seconds by
		/// default).
		/// </summary>
		public void CrossFade(string n) { playing = n; }

		internal void Tick(float dt)
		{
			if (playing != null) this[playing].normalizedTime += dt * this[playing].speed;
		}

		internal override void AfterClone() { pStates = new Dictionary<string, AnimationState>(); playing = null; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { internal get; set; }
		public float pitch { internal get; set; }
		/// <summary>
		/// Only logs the clip's name; no sound is played.
		/// </summary>
		public void Play() { Engine.output("sound: " + (clip == null ? "none" : clip.name)); }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1;
		public Color color { internal get; set; }
	}

	public class Material : Object
	{
		internal Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material Copy() { Material m = new Material(); m.pName = pName; m.props = new Dictionary<string, object>(props); return m; }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return props.TryGetValue(n, out object c) ? (Color)c : new Color(1, 1, 1, 1); }
		public void SetFloat(string n, float f) { props[n] = f; }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public void SetTextureOffset(string n, Vector2 v) { props[n + "_offset"] = v; }
		public void SetTextureScale(string n, Vector2 v) { props[n + "_scale"] = v; }
	}

	public class Renderer : Component
	{
		Material pMaterial;
		bool pOwn;
		public bool enabled { internal get; set; } = true;
		public Material material
		{
			get
			{
				if (!pOwn) { pMaterial = pMaterial == null ? new Material() : pMaterial.Copy(); pOwn = true; }
				return pMaterial;
			}
			set { pMaterial = value; pOwn = true; }
		}
		public bool castShadows { internal get; set; }
		public bool receiveShadows { internal get; set; }
		internal override void AfterClone() { pOwn = false; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		Vector3[] pVerts = new Vector3[0];
		internal Vector3 min, max;
		public Vector3[] vertices
		{
			internal get { return pVerts; }
			set
			{
				pVerts = value;
				min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				max = min * -1;
				foreach (Vector3 v in pVerts)
				{
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
			}
		}
		public int[] triangles { internal get; set; } = new int[0];
		public Vector2[] uv { internal get; set; } = new Vector2[0];
		public Color[] colors { internal get; set; }
		public Vector4[] tangents { internal get; set; }
		/// <summary>
		/// RecalculateNormals and Optimize do nothing here, while Unity computes normals from the
		/// triangles and reorders the mesh data.
		/// </summary>
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { internal get; set; }
	}

	public class Collider : Component
	{
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool smoothSphereCollisions { internal get; set; }
	}

	public enum CollisionFlags { }

	public class CharacterController : Collider
	{
		// The height of the object's pivot above the controller's feet.
		internal float feet = 1;
		public bool isGrounded { get; internal set; }

		/// <summary>
		/// Here the object is only lifted onto the ground found straight below the target by
		/// raycast, and the result is always empty flags; Unity sweeps a capsule, so walls and
		/// other colliders also stop it.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			isGrounded = false;
			RaycastHit hit;
			if (Physics.Raycast(new Vector3(p.x, 10000, p.z), Vector3.down, out hit, 20000) && p.y - feet <= hit.point.y)
			{
				p.y = hit.point.y + feet;
				isGrounded = true;
			}
			transform.position = p;
			return default(CollisionFlags);
		}
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
		{
			return Raycast(new Ray(origin, direction), out hit, distance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.MaxValue); }

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float best = distance;
			foreach (GameObject go in Engine.all.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.comps)
					if (c is MeshCollider mc && mc.sharedMesh != null) Test(mc, ray, ref best, ref hit);
			}
			return hit.collider != null;
		}

		// Ray against the collider's triangles, in the collider's own space.
		static void Test(MeshCollider mc, Ray ray, ref float best, ref RaycastHit hit)
		{
			Transform t = mc.transform;
			Quaternion inv = t.rotation.Inverse();
			Vector3 s = t.lossyScale;
			Vector3 o = Quaternion.Apply(inv, ray.origin - t.position), d = Quaternion.Apply(inv, ray.direction);
			o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
			d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			Mesh m = mc.sharedMesh;
			if (!HitsBox(o, d, m.min, m.max)) return;
			int[] tr = m.triangles;
			Vector3[] v = m.vertices;
			for (int i = 0; i + 2 < tr.Length; i += 3)
			{
				Vector3 a = v[tr[i]], e1 = v[tr[i + 1]] - a, e2 = v[tr[i + 2]] - a;
				Vector3 pv = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, pv);
				if (Math.Abs(det) < 1e-9f) continue;
				Vector3 tv = o - a;
				float u = Vector3.Dot(tv, pv) / det;
				if (u < 0 || u > 1) continue;
				Vector3 qv = Vector3.Cross(tv, e1);
				float w = Vector3.Dot(d, qv) / det;
				if (w < 0 || u + w > 1) continue;
				float k = Vector3.Dot(e2, qv) / det;
				if (k < 0) continue;
				Vector3 local = o + d * k;
				Vector3 world = t.position + Quaternion.Apply(t.rotation, Vector3.Scale(s, local));
				float dist = (world - ray.origin).magnitude;
				if (dist > best) continue;
				best = dist;
				Vector2 uv = new Vector2(0, 0);
				if (m.uv.Length == v.Length)
				{
					Vector2 ua = m.uv[tr[i]], ub = m.uv[tr[i + 1]], uc = m.uv[tr[i + 2]];
					uv = new Vector2(ua.x + (ub.x - ua.x) * u + (uc.x - ua.x) * w, ua.y + (ub.y - ua.y) * u + (uc.y - ua.y) * w);
				}
				hit = new RaycastHit { collider = mc, point = world, distance = dist, transform = t, textureCoord = uv };
			}
		}

		static bool HitsBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
		{
			float lo = float.MinValue, hi = float.MaxValue;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f) { if (os[i] < mins[i] - 0.01f || os[i] > maxs[i] + 0.01f) return false; continue; }
				float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
				lo = Math.Max(lo, Math.Min(a, b));
				hi = Math.Min(hi, Math.Max(a, b));
			}
			return hi >= lo - 0.01f && hi >= 0;
		}
	}

	public class Texture2D : Texture
	{
		internal Color[] pix;
		public int width { get; private set; }
		public int height { get; private set; }

		internal Texture2D(string n, int w, int h)
		{
			pName = n; width = w; height = h;
			pix = new Color[w * h];
		}

		static int Wrap(int i, int n) { i %= n; return i < 0 ? i + n : i; }
		public Color GetPixel(int x, int y) { return pix[Wrap(y, height) * width + Wrap(x, width)]; }
		internal void SetPixel(int x, int y, Color c) { pix[Wrap(y, height) * width + Wrap(x, width)] = c; }

		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]);
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pix[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] head = new byte[13];
			Big(head, 0, (uint)width); Big(head, 4, (uint)height);
			head[8] = 8; head[9] = 6;
			Chunk(png, "IHDR", head);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Big(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 12];
			Big(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xffffffff;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			Big(b, data.Length + 8, ~crc);
			s.Write(b);
		}
	}

	public static class Shader
	{
		public static int globalMaximumLOD { internal get; set; }
	}

	public enum QualityLevel { Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { internal get; set; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { internal get; set; }
		public static Color fogColor { internal get; set; }
		public static bool fog { internal get; set; }
		public static Material skybox { get; internal set; } = new Material();
	}

	public static class Gizmos
	{
		public static Color color { internal get; set; }
		/// <summary>
		/// Draws nothing here; in Unity it shows the sphere in the Scene view.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
