// Stand-in for the Unity engine (UnityEngine.dll): not the engine, only the members the game's
// scripts call, so that they build and run outside Unity. The math types compute as the engine
// does (angles in degrees, float precision, the engine's tolerances), since the puzzle rests on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float from, float to, float t) { return from + (to - from) * Clamp01(t); }
		public static float Exp(float f) { return (float)Math.Exp(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}

		// Equal within a relative tolerance of one millionth, or eight times the smallest float near zero.
		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

		public Vector2 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

		// Unsigned angle in degrees, 0..180.
		public static float Angle(Vector2 from, Vector2 to)
		{
			return Mathf.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1E-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other) { return other is Vector2 && x.Equals(((Vector2)other).x) && y.Equals(((Vector2)other).y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? this / length : zero;
			}
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { return from + (to - from) * Mathf.Clamp01(t); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static float Angle(Vector3 from, Vector3 to)
		{
			return Mathf.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1E-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other) { return other is Vector3 && x.Equals(((Vector3)other).x) && y.Equals(((Vector3)other).y) && z.Equals(((Vector3)other).z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Turn of angle degrees about axis; a zero axis gives no turn.
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 unit = axis.normalized;
			if (unit == Vector3.zero) {
				return identity;
			}
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = Mathf.Sin(half);
			return new Quaternion(unit.x * s, unit.y * s, unit.z * s, Mathf.Cos(half));
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(u x v) + 2u x (u x v), u being the vector part.
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		// Turns z degrees about z, then x about x, then y about y, as the engine does.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// The shortest turn that takes the direction from to the direction to.
		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 axis = Vector3.Cross(from, to);
			float angle = Vector3.Angle(from, to);
			if (axis.sqrMagnitude < 1E-12f) {
				if (angle < 90f) {
					return identity;
				}
				axis = Vector3.Cross(from, Vector3.right);
				if (axis.sqrMagnitude < 1E-12f) {
					axis = Vector3.Cross(from, Vector3.up);
				}
			}
			return AngleAxis(angle, axis);
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Angles of the rotation matrix R = Ry * Rx * Rz, each in [0, 360).
				float r02 = 2f * (x * z + w * y), r22 = 1f - 2f * (x * x + y * y);
				float r10 = 2f * (x * y + w * z), r11 = 1f - 2f * (x * x + z * z);
				float r12 = 2f * (y * z - w * x);
				float ex = Mathf.Asin(Mathf.Clamp(-r12, -1f, 1f));
				float ey, ez;
				if (Mathf.Abs(r12) < 0.99999f) {
					ey = Mathf.Atan2(r02, r22);
					ez = Mathf.Atan2(r10, r11);
				}
				else {
					float r00 = 1f - 2f * (y * y + z * z), r20 = 2f * (x * z - w * y);
					ey = Mathf.Atan2(-r20, r00);
					ez = 0f;
				}
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
			set { this = Euler(value); }
		}

		static float Degrees(float radians)
		{
			float degrees = radians * Mathf.Rad2Deg % 360f;
			return degrees < 0f ? degrees + 360f : degrees;
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion)) {
				return false;
			}
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

		// Tolerant, like the engine: channels closer than about 1e-5 in all count as equal.
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 1E-10f;
		}

		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		// Exact, channel by channel.
		public override bool Equals(object other)
		{
			if (!(other is Color)) {
				return false;
			}
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}

		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }

		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + _direction * distance; }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { LayerMask mask; mask.value = value; return mask; }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		// min inclusive, max exclusive.
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
		/// <summary>
		/// NextDouble stays below 1, so this never returns max itself; Unity's float Range can
		/// return max as well.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	// ---- Objects, components and the frame loop ----

	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) {
				return true;
			}
			// Two different destroyed objects compare equal here; Unity compares their instance
			// ids, so only the same object, or a destroyed object against null, compares equal.
			if (!Alive(a) && !Alive(b)) {
				return true;
			}
			return false;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Clone takes its source as a GameObject or a Component, so a Material or another asset
		/// throws an InvalidCastException here, while Unity's Instantiate copies any Object.
		/// </summary>
		public static Object Instantiate(Object original) { return Scene.Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Scene.Clone(original, null);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Scene.DestroyLater(obj, t); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Scene.DestroyNow(obj); }

		// Kept across Application.LoadLevel with all its children; assets need nothing.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component) {
				go = ((Component)target).gameObject;
			}
			if (go != null) {
				go.transform.root.gameObject.keptOnLoad = true;
			}
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		// The components of this type on active objects.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			// Only components of active scene objects are gathered, so asking for GameObject finds
			// nothing here, whereas Unity returns the active GameObjects.
			foreach (GameObject go in Scene.objects) {
				if (go.activeInHierarchy) {
					found.AddRange(go.components.FindAll(delegate(Component c) { return type.IsInstanceOfType(c); }).ToArray());
				}
			}
			return found.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool activeState;
		internal bool keptOnLoad;
		internal bool asset;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add(t);
			Scene.objects.Add(this);
			activeState = true;
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return !asset && activeSelf_ && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			activeSelf_ = value;
			Scene.RefreshActive(this);
		}

		public void SetActiveRecursively(bool state)
		{
			activeSelf_ = state;
			foreach (Transform child in transform) {
				child.gameObject.SetActiveRecursively(state);
			}
			Scene.RefreshActive(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.requiredType) == null) {
					AddComponent(required.requiredType);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) {
				Scene.Activate(c);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					found.Add((T)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform) {
				child.gameObject.CollectInChildren(found, includeInactive);
			}
		}

		public static GameObject Find(string name)
		{
			// The name is matched whole against each scene object; Unity reads a name containing
			// '/' as a path down the hierarchy.
			return Scene.objects.Find(delegate(GameObject go) { return go.name == name && go.activeInHierarchy; });
		}

		public static GameObject FindWithTag(string tag)
		{
			// An unknown tag simply matches nothing here, and any string may be put in the tag
			// field; Unity throws for a tag that is not defined in its tag list, both here and
			// when one is assigned.
			return Scene.objects.Find(delegate(GameObject go) { return go.tag == tag && go.activeInHierarchy; });
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Scene.objects.FindAll(delegate(GameObject go) { return go.tag == tag && go.activeInHierarchy; }).ToArray();
		}

		// Calls the named method on every MonoBehaviour of this object that has it.
		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			// A method that no script has is passed over silently, and an inactive object still
			// gets the message; Unity's default options require a receiver and log an error when
			// none has the method, and Unity sends nothing to an inactive object.
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) {
					Scene.Call((MonoBehaviour)c, methodName, value);
				}
			}
		}
	}

	public class Component : Object
	{
		internal GameObject gameObject_;

		public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
		public Transform transform { get { return gameObject_.transform; } }
		public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
		public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

		public Renderer renderer { get { return gameObject_.renderer; } }
		public Collider collider { get { return gameObject_.collider; } }
		public Camera camera { get { return gameObject_.camera; } }
		public AudioSource audio { get { return gameObject_.audio; } }
		public ParticleSystem particleSystem { get { return gameObject_.particleSystem; } }

		public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject_.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject_.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject_.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject_.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { gameObject_.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject_.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		// A MonoBehaviour gets OnEnable / OnDisable when this changes on an active object.
		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (enabled_ == value) {
					return;
				}
				enabled_ = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				if (behaviour != null && behaviour.awoken && gameObject.activeInHierarchy) {
					Scene.Call(behaviour, value ? "OnEnable" : "OnDisable", null);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public void Invoke(string methodName, float time) { Scene.invokes.Add(new Scene.Invocation(this, methodName, Time.time + time, -1f)); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scene.invokes.Add(new Scene.Invocation(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke() { Scene.invokes.RemoveAll(delegate(Scene.Invocation i) { return i.owner == (object)this; }); }

		public void CancelInvoke(string methodName)
		{
			Scene.invokes.RemoveAll(delegate(Scene.Invocation i) { return i.owner == (object)this && i.method == methodName; });
		}

		public bool IsInvoking(string methodName)
		{
			return Scene.invokes.Exists(delegate(Scene.Invocation i) { return i.owner == (object)this && i.method == methodName; });
		}

		/// <summary>
		/// The routine starts and takes its first step even when the object is inactive; Unity
		/// refuses and logs an error for a coroutine started on an inactive object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Scene.Start(this, routine); }

		public Coroutine StartCoroutine(string methodName)
		{
			// Only a method with no parameters is looked up, and a name that is not found ends in
			// a NullReferenceException here; Unity logs that the coroutine couldn't be started.
			return Scene.Start(this, (IEnumerator)Scene.Find(GetType(), methodName, 0).Invoke(this, null));
		}

		public void StopCoroutine(string methodName)
		{
			// Scene.Start names every coroutine from its routine's type, so this also stops
			// coroutines started with an IEnumerator; Unity's string form stops only coroutines
			// started by that name.
			foreach (Coroutine c in Scene.coroutines) {
				if (c.owner == (object)this && c.methodName == methodName) {
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Scene.coroutines) {
				if (c.owner == (object)this) {
					c.done = true;
				}
			}
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal bool atEndOfFrame;
		internal float resumeAt;
		internal object waitingFor;
		internal int steppedInFrame = -1;
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parent_; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if (parent_ != null) {
					parent_.children.Remove(this);
				}
				parent_ = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				Scene.RefreshActive(gameObject);
			}
		}

		public Transform root { get { return parent_ == null ? this : parent_.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Only direct children whose name matches whole are found; Unity's Find also follows a
		/// path such as "a/b" down the hierarchy.
		/// </summary>
		public Transform Find(string name) { return children.Find(delegate(Transform t) { return t.name == name; }); }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent_ == null ? inParent : parent_.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parent_ == null ? point : parent_.InverseTransformPoint(point);
			Vector3 p = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		// The older form: a turn about an axis through the object's own position.
		public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle, axis) * rotation; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}
	}

	// What the engine does between the scripts: activation messages, Start, Update, Invoke,
	// coroutines, destruction and level loads. EngineHost drives it.
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static string levelToLoad;
		internal static int frame;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float due;
			internal float repeat;

			internal Invocation(MonoBehaviour owner, string method, float due, float repeat)
			{
				this.owner = owner;
				this.method = method;
				this.due = due;
				this.repeat = repeat;
			}
		}

		// A method of the script's class or its bases, of any access, with this many parameters or fewer.
		internal static MethodInfo Find(Type type, string name, int arguments)
		{
			string key = type.FullName + ":" + name + ":" + arguments;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= arguments) {
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		// Sends a message: the method runs if the script has it; one returning IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour behaviour, string name, object argument)
		{
			MethodInfo m = Find(behaviour.GetType(), name, 1);
			if (m == null) {
				return;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { argument } : null;
			object result;
			try {
				result = m.Invoke(behaviour, args);
			}
			catch (TargetInvocationException e) {
				// The script's exception leaves through EngineHost.Frame and the rest of that
				// frame is skipped, frame count included; Unity logs an exception thrown by a
				// message and carries on with the other scripts.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator) {
				Start(behaviour, (IEnumerator)result);
			}
		}

		internal static void Activate(Component c)
		{
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour == null || c.destroyed) {
				return;
			}
			if (!behaviour.awoken) {
				behaviour.awoken = true;
				Call(behaviour, "Awake", null);
			}
			if (behaviour.enabled && !c.destroyed && c.gameObject.activeInHierarchy) {
				Call(behaviour, "OnEnable", null);
			}
		}

		// Sends Awake/OnEnable or OnDisable to the scripts of every object below go whose state changed.
		internal static void RefreshActive(GameObject go)
		{
			bool now = go.activeInHierarchy && !go.destroyed;
			if (now != go.activeState) {
				go.activeState = now;
				foreach (Component c in go.components.ToArray()) {
					if (now) {
						Activate(c);
					}
					else if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && ((MonoBehaviour)c).enabled) {
						Call((MonoBehaviour)c, "OnDisable", null);
					}
				}
				if (!now) {
					coroutines.ForEach(delegate(Coroutine r) { if (r.owner.gameObject == go) r.done = true; });
				}
			}
			foreach (Transform child in go.transform) {
				RefreshActive(child.gameObject);
			}
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = routine.GetType().Name;
			int start = c.methodName.IndexOf('<');
			int end = c.methodName.IndexOf('>');
			if (start >= 0 && end > start) {
				c.methodName = c.methodName.Substring(start + 1, end - start - 1);
			}
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.steppedInFrame = frame;
			c.waitingFor = null;
			c.atEndOfFrame = false;
			c.resumeAt = 0f;
			if (!c.routine.MoveNext()) {
				c.done = true;
				return;
			}
			object current = c.routine.Current;
			if (current is WaitForSeconds) {
				c.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
			}
			else if (current is WaitForEndOfFrame) {
				c.atEndOfFrame = true;
			}
			else {
				c.waitingFor = current;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitingFor is Coroutine) {
				return ((Coroutine)c.waitingFor).done;
			}
			if (c.waitingFor is WWW) {
				return ((WWW)c.waitingFor).isDone;
			}
			return Time.time >= c.resumeAt;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.owner.destroyed || c.atEndOfFrame != endOfFrame || c.steppedInFrame == frame && !endOfFrame) {
					continue;
				}
				if (Ready(c)) {
					Step(c);
				}
			}
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done || c.owner.destroyed; });
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> running = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go.components) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.enabled && b.awoken && !b.destroyed) {
						running.Add(b);
					}
				}
			}
			return running;
		}

		// Only to scripts whose Start has run: one made during this frame's Start calls waits for the next frame.
		static void Send(string message)
		{
			foreach (MonoBehaviour b in Running()) {
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					Call(b, message, null);
				}
			}
		}

		internal static void Frame()
		{
			foreach (MonoBehaviour b in Running()) {
				if (!b.started && !b.destroyed) {
					b.started = true;
					Call(b, "Start", null);
				}
			}
			// FixedUpdate runs exactly once per frame here, with Time.deltaTime at the frame time;
			// Unity runs it on its fixed time step, zero or more times a frame, with deltaTime at
			// that step.
			Send("FixedUpdate");
			Send("Update");
			foreach (Invocation i in invokes.ToArray()) {
				if (i.due > Time.time || !invokes.Contains(i)) {
					continue;
				}
				if (i.repeat > 0f) {
					i.due += i.repeat;
				}
				else {
					invokes.Remove(i);
				}
				if (i.owner.destroyed) {
					continue;
				}
				if (Find(i.owner.GetType(), i.method, 1) == null) {
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				}
				Call(i.owner, i.method, null);
			}
			RunCoroutines(false);
			Send("LateUpdate");
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> pending in destroyQueue.ToArray()) {
				if (pending.Value <= Time.time) {
					destroyQueue.Remove(pending);
					DestroyNow(pending.Key);
				}
			}
			if (levelToLoad != null) {
				string level = levelToLoad;
				levelToLoad = null;
				LoadLevel(level);
			}
			frame++;
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if (!ReferenceEquals(obj, null)) {
				destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c != null && !(c is Transform)) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken) {
						if (b.enabled && c.gameObject.activeInHierarchy) {
							Call(b, "OnDisable", null);
						}
						Call(b, "OnDestroy", null);
					}
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					invokes.RemoveAll(delegate(Invocation i) { return i.owner == (object)c; });
				}
				else if (c is Transform) {
					// Destroying a Transform destroys its whole GameObject here; Unity refuses to
					// destroy a Transform and logs an error.
					DestroyNow(c.gameObject);
				}
				return;
			}
			foreach (Transform child in go.transform) {
				DestroyNow(child.gameObject);
			}
			bool wasActive = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) {
					if (wasActive && b.enabled) {
						Call(b, "OnDisable", null);
					}
					Call(b, "OnDestroy", null);
				}
				c.destroyed = true;
			}
			invokes.RemoveAll(delegate(Invocation i) { return i.owner.gameObject == go; });
			go.destroyed = true;
			if (go.transform.parent_ != null) {
				go.transform.parent_.children.Remove(go.transform);
				go.transform.parent_ = null;
			}
			objects.Remove(go);
		}

		internal static void LoadLevel(string level)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (go.transform.parent_ == null && !go.keptOnLoad) {
					DestroyNow(go);
				}
			}
			destroyQueue.RemoveAll(delegate(KeyValuePair<Object, float> pending) { return pending.Key.destroyed; });
			List<MonoBehaviour> survivors = Running();
			Application.loadedLevelName = level;
			Time.levelLoadTime = Time.time;
			int index = new List<string>(EngineHost.scenes.Keys).IndexOf(level);
			Action build;
			// A level not registered in EngineHost.scenes still clears the scene here and reports
			// index -1 to OnLevelWasLoaded; Unity logs an error and loads nothing for a level that
			// is not in the build.
			if (EngineHost.scenes.TryGetValue(level, out build)) {
				build();
			}
			foreach (MonoBehaviour b in survivors) {
				if (!b.destroyed) {
					Call(b, "OnLevelWasLoaded", index);
				}
			}
		}

		internal static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Running()) {
				Call(b, "OnApplicationPause", paused);
			}
		}

		// A copy of a hierarchy, references inside it pointing at the copies, as the engine's Instantiate.
		internal static Object Clone(Object original, Transform parent)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, copies);
			foreach (KeyValuePair<Object, Object> pair in copies) {
				if (pair.Value is Component && !(pair.Value is Transform)) {
					Relink((Component)pair.Value, copies);
				}
			}
			copy.transform.localPosition = source.transform.position;
			copy.transform.localRotation = source.transform.rotation;
			copy.name = source.name + "(Clone)";
			RefreshActive(copy);
			return original is GameObject ? (Object)copy : copies[original];
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelf_ = source.activeSelf_;
			copy.activeState = false;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				// Built-in components are copied member by member, so reference fields such as
				// LineRenderer.positions stay shared between the original and the copy; Unity
				// gives the copy its own data.
				Component duplicate = c is MonoBehaviour ? CopyScript((MonoBehaviour)c) : (Component)c.ShallowCopy();
				duplicate.gameObject = copy;
				copy.components.Add(duplicate);
				copies[c] = duplicate;
			}
			foreach (Transform child in source.transform) {
				GameObject childCopy = CopyObject(child.gameObject, copies);
				childCopy.transform.parent_ = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		// A new instance of the script with its serialized fields (public or [SerializeField]) copied.
		static MonoBehaviour CopyScript(MonoBehaviour source)
		{
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(source.GetType(), true);
			copy.enabled_ = source.enabled_;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					if (serialized && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
						// Values are copied as they stand, so a serializable class, an array, or a
						// field Unity would not serialize (a dictionary, say) is the same instance
						// in both scripts; Relink rebuilds only generic lists. Unity deep-copies
						// serialized data and leaves unserialized fields as the new script starts
						// them.
						f.SetValue(copy, f.GetValue(source));
					}
				}
			}
			return copy;
		}

		static void Relink(Component copy, Dictionary<Object, Object> copies)
		{
			for (Type t = copy.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.DeclaringType.Assembly == typeof(Object).Assembly && f.FieldType.IsValueType) {
						continue;
					}
					object value = f.GetValue(copy);
					Object target = value as Object;
					if (value is Material) {
						f.SetValue(copy, ((Material)value).ShallowCopy());
					}
					else if (!ReferenceEquals(target, null) && copies.ContainsKey(target)) {
						f.SetValue(copy, copies[target]);
					}
					else if (value is IList && f.FieldType.IsGenericType) {
						IList list = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object item in (IList)value) {
							Object o = item as Object;
							list.Add(!ReferenceEquals(o, null) && copies.ContainsKey(o) ? copies[o] : item);
						}
						f.SetValue(copy, list);
					}
				}
			}
		}

	}

	// ---- Engine services ----

	public static class EngineHost
	{
		// The stand-in's own controls, for the program that plays the engine's part (a test or the example).
		public static float frameTime = 1f / 60f;
		// Scene name -> what creates its objects when Application.LoadLevel loads it.
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested;

		// One frame: time moves on, keys pressed or released since the last frame take effect, scripts run.
		public static void Frame()
		{
			Time.Advance(frameTime);
			Input.Latch();
			Scene.Frame();
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time + frameTime / 2f < end) {
				Frame();
			}
		}

		public static void KeyDown(KeyCode key) { Input.pending[key] = true; }
		public static void KeyUp(KeyCode key) { Input.pending[key] = false; }

		// Down for one frame, then up for the next.
		public static void PressKey(KeyCode key)
		{
			KeyDown(key);
			Frame();
			KeyUp(key);
			Frame();
		}

		public static void Pause(bool paused) { Scene.Pause(paused); }

		// Types into the keyboard opened last; done closes it as the keyboard's Done key does.
		public static void Type(string text, bool done)
		{
			TouchScreenKeyboard.last.text = text;
			TouchScreenKeyboard.last.done = done;
			TouchScreenKeyboard.last.active = !done;
		}

		// Turns an object made inactive, with its children, into a prefab asset: out of the scene and
		// never woken; Instantiate makes active scene copies of it.
		public static GameObject Prefab(GameObject root)
		{
			MarkAsset(root);
			root.activeSelf_ = true;
			return root;
		}

		static void MarkAsset(GameObject go)
		{
			go.asset = true;
			Scene.objects.Remove(go);
			foreach (Transform child in go.transform) {
				MarkAsset(child.gameObject);
			}
		}

		// A fresh engine, as after a quit: the objects go (a script's exception is logged), time is 0,
		// the screen and device are the defaults. PlayerPrefs and files stay.
		public static void Reset()
		{
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (go.transform.parent == null) {
					try {
						Scene.DestroyNow(go);
					}
					catch (Exception e) {
						Debug.LogError(e);
					}
				}
			}
			Scene.objects.Clear();
			Scene.invokes.Clear();
			Scene.coroutines.Clear();
			Scene.destroyQueue.Clear();
			Scene.levelToLoad = null;
			scenes.Clear();
			openedUrls.Clear();
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.SetResolution(320, 480, true);
			Application.loadedLevelName = string.Empty;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.systemLanguage = SystemLanguage.English;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Time
	{
		static double now;
		internal static float levelLoadTime;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		/// <summary>
		/// Simulated time, the same as Time.time; Unity's realtimeSinceStartup is wall-clock time
		/// since the player started.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			now += dt;
			deltaTime = dt;
			frameCount++;
		}

		internal static void Reset()
		{
			now = 0;
			deltaTime = 0f;
			frameCount = 0;
			levelLoadTime = 0f;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 320;
		public static int height { get; private set; } = 480;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { English, Russian, German, French, Spanish, Italian, Japanese, Chinese, Unknown }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// Settable by the host; read by the scripts.
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-persistent-data");
		public static int targetFrameRate = -1;
		public static string loadedLevelName = string.Empty;

		// The level is loaded at the end of the frame: every object not kept by DontDestroyOnLoad goes,
		// the scene's objects are made, and the kept scripts get OnLevelWasLoaded.
		public static void LoadLevel(string name) { Scene.levelToLoad = name; }

		/// <summary>
		/// The URL is only recorded in EngineHost.openedUrls; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.openedUrls.Add(url); }
		/// <summary>
		/// Only the host's flag is set: frames go on and no OnApplicationQuit is sent, while Unity
		/// quits the player.
		/// </summary>
		public static void Quit() { EngineHost.quitRequested = true; }
	}

	/// <summary>
	/// These members number from 0 in order, so their integer values differ from Unity's, where
	/// Backspace is 8, Return 13, Escape 27 and Space 32.
	/// </summary>
	public enum KeyCode { None, Backspace, Return, Escape, Space, Menu }

	public static class Input
	{
		internal static readonly Dictionary<KeyCode, bool> pending = new Dictionary<KeyCode, bool>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		internal static void Latch()
		{
			down.Clear();
			up.Clear();
			foreach (KeyValuePair<KeyCode, bool> change in pending) {
				if (change.Value && held.Add(change.Key)) {
					down.Add(change.Key);
				}
				else if (!change.Value && held.Remove(change.Key)) {
					up.Add(change.Key);
				}
			}
			pending.Clear();
		}

		internal static void Reset()
		{
			pending.Clear();
			held.Clear();
			down.Clear();
			up.Clear();
		}
	}

	// Kept in memory for the life of the process.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed prefix plus the machine name, and deviceModel is fixed text; Unity reports
		/// values of the actual device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "stand-in-" + Environment.MachineName; } }
		public static string deviceModel { get { return "stand-in"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// Empty, as nothing is drawn; Unity draws these lines in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	// Editor drawing: nothing to draw here.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	// Assets shipped in a Resources folder beside the program; a path names a file without its extension.
	public static class Resources
	{
		public static string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

		/// <summary>
		/// Without a type, this asks for a TextAsset; Unity's one-argument form loads an asset of
		/// any type.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string directory = Path.GetDirectoryName(Path.Combine(folder, path));
			if (!Directory.Exists(directory)) {
				return null;
			}
			foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*")) {
				// Only text assets are made, so asking for Texture2D, AudioClip or any type a
				// TextAsset can't be assigned to gives null here, where Unity would load that
				// asset.
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) {
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return data; } }
		public string text { get { return new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	// AddComponent adds the required component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type requiredType;
		public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
	}

	// ---- Components ----

	public class Material : Object
	{
		public Color color = Color.white;
		internal new Material ShallowCopy() { return (Material)base.ShallowCopy(); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material material_;

		/// <summary>
		/// material and sharedMaterial are the same object here; Unity's material getter first
		/// gives the renderer its own copy of the shared material, so changes to it don't reach
		/// other renderers.
		/// </summary>
		public Material material { get { return material_ ?? (material_ = new Material()); } set { material_ = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public float characterSize = 1f;
	}

	// Keeps the beam it would draw: its points, colours and widths.
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[0];
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Distance along the ray to the box, found in the box's own space; false when it misses.
		internal bool Hit(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1E-9f) {
					if (o[i] < lo[i] || o[i] > hi[i]) {
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			// A ray that starts inside the box hits it at distance 0 here; Unity's Raycast doesn't
			// detect a collider that the ray starts inside.
			if (far < Mathf.Max(near, 0f)) {
				return false;
			}
			Vector3 point = transform.TransformPoint(origin + direction * Mathf.Max(near, 0f));
			distance = Vector3.Distance(ray.origin, point);
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		// The nearest enabled box collider of an active object on a layer of the mask, within distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Scene.objects) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) {
					continue;
				}
				// Only BoxCollider is tested, so other collider types are never hit here, unlike
				// Unity's Raycast, which hits any collider.
				foreach (BoxCollider box in go.GetComponents<BoxCollider>()) {
					float d;
					if (box.enabled && box.Hit(ray, out d) && d <= distance && (!found || d < hitInfo.distance)) {
						found = true;
						hitInfo.collider = box;
						hitInfo.distance = d;
						hitInfo.point = ray.GetPoint(d);
					}
				}
			}
			return found;
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float depth;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = Color.black;

		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }

		// The enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Scene.objects) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled && go.tag == "MainCamera" && go.activeInHierarchy) {
						return c;
					}
				}
				return null;
			}
		}

		// World units per screen pixel at distance z in front of the camera.
		float UnitsPerPixel(float z)
		{
			float halfHeight = orthographic ? orthographicSize : z * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return 2f * halfHeight / Screen.height;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = UnitsPerPixel(position.z);
			Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * unit, (position.y - Screen.height * 0.5f) * unit, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float unit = UnitsPerPixel(local.z);
			return new Vector3(local.x / unit + Screen.width * 0.5f, local.y / unit + Screen.height * 0.5f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic) {
				return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			}
			// The ray starts at the camera's position; Unity's perspective ray starts on the near
			// clip plane, so distances here are longer by the way to that plane.
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	// Plays nothing aloud: it keeps the state a player would have (clip, volume, position in the clip).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool playing;
		float startedAt;
		float pausedAt = -1f;
		public AudioClip lastOneShot;

		public float time
		{
			get
			{
				if (!playing || clip == null) {
					return 0f;
				}
				float t = (pausedAt >= 0f ? pausedAt : Time.time) - startedAt;
				return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
			}
		}

		public bool isPlaying { get { return playing && clip != null && pausedAt < 0f && (loop || Time.time - startedAt < clip.length); } }

		public void Play()
		{
			if (pausedAt >= 0f && playing) {
				startedAt += Time.time - pausedAt;
			}
			else {
				startedAt = Time.time;
			}
			pausedAt = -1f;
			playing = true;
		}

		public void Pause()
		{
			if (playing && pausedAt < 0f) {
				pausedAt = Time.time;
			}
		}

		public void Stop()
		{
			playing = false;
			pausedAt = -1f;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored and the clip is only recorded; Unity plays it alongside whatever
		/// the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
	}

	public class ParticleSystem : Component
	{
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play and Stop only set isPlaying on this system; Unity's forms act on child particle
		/// systems too by default.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	// Pixels kept in memory (row 0 at the bottom, as in the engine); PNG through the BigGustave package.
	public class Texture2D : Object
	{
		Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
			this.format = format;
		}

		void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		/// <summary>
		/// miplevel is ignored, as no mipmaps are kept.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return (Color[])pixels.Clone(); }
		public Color[] GetPixels() { return GetPixels(0); }
		public void SetPixels(Color[] colors, int miplevel) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		/// <summary>
		/// Coordinates outside the texture clamp to the edge here, for GetPixelBilinear too; Unity
		/// follows the texture's wrap mode, which is Repeat by default.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Math.Min(Math.Max(y, 0), height - 1) * width + Math.Min(Math.Max(x, 0), width - 1)]; }
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public void Apply() { }

		// u, v in 0..1 across the texture, blending the four nearest pixels.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * width - 0.5f, y = v * height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		// Nothing is rendered here, so the screen read is the cleared black screen.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height && destY + y < height; y++) {
				for (int x = 0; x < (int)source.width && destX + x < width; x++) {
					pixels[(destY + y) * width + destX + x] = Color.black;
				}
			}
		}

		public bool LoadImage(byte[] data)
		{
			BigGustave.Png png;
			try {
				// Only PNG data decodes here; Unity's LoadImage takes JPG data as well.
				png = BigGustave.Png.Open(data, (BigGustave.IChunkVisitor)null);
			}
			catch (Exception) {
				return false;
			}
			Resize(png.Width, png.Height);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					BigGustave.Pixel p = png.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			BigGustave.PngBuilder builder = BigGustave.PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = pixels[y * width + x];
					builder.SetPixel(new BigGustave.Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, height - 1 - y);
				}
			}
			return builder.Save(new BigGustave.PngBuilder.SaveOptions());
		}

		static byte Byte(float channel) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f); }
	}

	// A GET over HTTP, done for real in the background; a coroutine that yields it resumes when it is done.
	public class WWW
	{
		volatile bool done;
		byte[] data = new byte[0];
		string failure;

		public WWW(string url)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(delegate {
				try {
					using (System.Net.WebClient client = new System.Net.WebClient()) {
						data = client.DownloadData(url);
					}
				}
				catch (Exception e) {
					failure = e.Message;
				}
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				// When the data is no image, the 2 by 2 texture stays all clear here; Unity gives
				// a small question-mark image.
				t.LoadImage(data);
				return t;
			}
		}
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: the host types into the last one opened (EngineHost.Type).
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard last;
		public string text;
		public bool done;
		public bool active = true;
		public bool wasCanceled;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			// Nothing is shown, and every argument but text is ignored.
			last = new TouchScreenKeyboard();
			last.text = text;
			return last;
		}
	}
}
