// Stand-in for the Unity engine (namespace UnityEngine): objects, transforms, the behaviour and coroutine
// loop, math, physics and the camera. Only what src/ and stubs/Player.cs call; look and sound are blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			var Source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var Copy = Source.Clone();
			Copy.transform.position = position;
			Copy.transform.rotation = rotation;
			if (original is GameObject) return (T)(Object)Copy;
			return (T)(Object)Copy.GetComponent(original.GetType());
		}

		// The host's part: a new scene, as at a fresh launch.
		public static void ResetScene () {
			GameObject.All.Clear();
			MonoBehaviour.All.Clear();
			MonoBehaviour.Routines.Clear();
			Collider.All.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Input.touches = new Touch[0];
		}
	}

	public class GameObject : Object {
		public static List<GameObject> All = new List<GameObject>();
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		public List<Component> Components = new List<Component>();
		bool Active = true;

		public GameObject (string name = "GameObject") {
			this.name = name;
			All.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeSelf { get { return Active; } }
		public bool activeInHierarchy { get { return Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { Active = value; }

		public T AddComponent<T> () where T : Component, new() { return (T)Attach(new T()); }

		Component Attach (Component TheComponent) {
			TheComponent.gameObject = this;
			Components.Add(TheComponent);
			if (TheComponent is Collider) Collider.All.Add((Collider)TheComponent);
			var Behaviour = TheComponent as MonoBehaviour;
			if (Behaviour != null) {
				MonoBehaviour.All.Add(Behaviour);
				// Awake runs as soon as a behaviour is added, even on an inactive object; Unity
				// waits until the object is active.
				Behaviour.Call("Awake");
			}
			return TheComponent;
		}

		/// <summary>
		/// Matches the name only; Unity also reads a name containing a slash as a path through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find (string name) { return All.FirstOrDefault(Each => Each.name == name && Each.activeInHierarchy); }
		public T GetComponent<T> () where T : class { return Components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent (Type type) { return Components.FirstOrDefault(type.IsInstanceOfType); }

		// A copy with its children and components, as Object.Instantiate makes it.
		internal GameObject Clone () {
			// The copy keeps the original name; Unity's Instantiate adds (Clone) to the top
			// object's name.
			var Copy = new GameObject(name) { tag = tag, layer = layer, Active = Active };
			Copy.Components.Clear();
			foreach (var TheComponent in Components) {
				var Part = (Component)TheComponent.Copy();
				if (Part is Transform) {
					Copy.transform = (Transform)Part;
					Copy.transform.Children = new List<Transform>();
					Copy.transform.SetParent(null);
				}
				Copy.Attach(Part);
			}
			foreach (Transform Child in transform) Child.gameObject.Clone().transform.parent = Copy.transform;
			return Copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent (Type type) { return gameObject.GetComponent(type); }
		internal object Copy () { return MemberwiseClone(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> Children = new List<Transform>();
		Transform Parent;

		internal void SetParent (Transform value) { Parent = value; }
		public Transform parent {
			get { return Parent; }
			// Keeps the local position, so the world position moves with the new parent; Unity's
			// parent setter keeps the world position, rotation and scale.
			set {
				if (Parent != null) Parent.Children.Remove(this);
				Parent = value;
				if (value != null) value.Children.Add(this);
			}
		}
		public Vector3 position {
			get { return Parent == null ? localPosition : Parent.rotation * Vector3.Scale(Parent.lossyScale, localPosition) + Parent.position; }
			set {
				if (Parent == null) localPosition = value;
				else {
					var Local = Quaternion.Inverse(Parent.rotation) * (value - Parent.position);
					var Scale = Parent.lossyScale;
					localPosition = new Vector3(Local.x / Scale.x, Local.y / Scale.y, Local.z / Scale.z);
				}
			}
		}
		public Quaternion rotation {
			get { return Parent == null ? localRotation : Parent.rotation * localRotation; }
			set { localRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return Parent == null ? localScale : Vector3.Scale(Parent.lossyScale, localScale); } }

		public Transform Find (string path) {
			var Found = this;
			foreach (var Name in path.Split('/')) {
				Found = Found.Children.FirstOrDefault(Child => Child.gameObject.name == Name);
				if (Found == null) return null;
			}
			return Found;
		}

		public void LookAt (Vector3 target) { rotation = Quaternion.LookRotation(target - position); }
		public IEnumerator GetEnumerator () { return Children.ToList().GetEnumerator(); }
	}

	// The behaviour life: Awake when added, Start before the first Update, Update each frame, then coroutines.
	public class MonoBehaviour : Behaviour {
		public static List<MonoBehaviour> All = new List<MonoBehaviour>();
		internal static List<Routine> Routines = new List<Routine>();
		bool Started;

		internal class Routine {
			public MonoBehaviour Owner;
			public string Name;
			public IEnumerator Body;
			public int Frame;
			public float Until;
			public bool Done;
		}

		internal object Call (string method) {
			var Method = GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
			if (Method == null) return null;
			return Method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		public void StartCoroutine (IEnumerator routine) { Run(routine, null); }
		public void StartCoroutine (string method) { Run((IEnumerator)Call(method), method); }

		void Run (IEnumerator routine, string method) {
			var TheRoutine = new Routine { Owner = this, Name = method, Body = routine };
			Routines.Add(TheRoutine);
			Step(TheRoutine);
		}

		public void StopCoroutine (string method) {
			foreach (var TheRoutine in Routines) if (TheRoutine.Owner == this && TheRoutine.Name == method) TheRoutine.Done = true;
		}

		public void StopAllCoroutines () {
			foreach (var TheRoutine in Routines) if (TheRoutine.Owner == this) TheRoutine.Done = true;
		}

		static void Step (Routine TheRoutine) {
			if (!TheRoutine.Body.MoveNext()) TheRoutine.Done = true;
			if (TheRoutine.Done) return;
			TheRoutine.Frame = Time.frameCount;
			var Seconds = TheRoutine.Body.Current as WaitForSeconds;
			var Request = TheRoutine.Body.Current as WWW;
			TheRoutine.Until = Seconds != null ? Time.time + Seconds.Seconds - 0.0001f : Request != null ? Request.DoneAt : 0;
		}

		// One frame of the player loop, run by the host.
		public static void Frame () {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			// Start runs for enabled behaviours even on inactive objects, unlike Unity, which
			// waits until the object is active.
			foreach (var Behaviour in All.ToArray()) if (!Behaviour.Started && Behaviour.enabled) {
				Behaviour.Started = true;
				var Routine = Behaviour.Call("Start") as IEnumerator;
				if (Routine != null) Behaviour.StartCoroutine(Routine);
			}
			foreach (var Behaviour in All.ToArray()) if (Behaviour.enabled && Behaviour.gameObject.activeInHierarchy) Behaviour.Call("Update");
			// Coroutines keep running when their object is deactivated; Unity stops them on
			// deactivation.
			foreach (var TheRoutine in Routines.ToArray())
				if (!TheRoutine.Done && TheRoutine.Frame < Time.frameCount && Time.time >= TheRoutine.Until) Step(TheRoutine);
			Routines.RemoveAll(TheRoutine => TheRoutine.Done);
		}
	}

	public class WaitForSeconds {
		internal float Seconds;
		public WaitForSeconds (float seconds) { Seconds = seconds; }
	}

	public static class Time {
		public static float time;
		/// <summary>
		/// Every frame is a fixed 1/30 second; in Unity deltaTime is the measured time since the
		/// last frame.
		/// </summary>
		public static float deltaTime = 1 / 30f;
		public static int frameCount;
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static float Distance (Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		/// <summary>
		/// A zero vector gives NaN components here; Unity returns a zero vector for a vector too
		/// short to normalize.
		/// </summary>
		public Vector3 normalized { get { return this / magnitude; } }
		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion Axis (float degrees, float ax, float ay, float az) {
			double Half = degrees * Math.PI / 360;
			float S = (float)Math.Sin(Half);
			return new Quaternion(ax * S, ay * S, az * S, (float)Math.Cos(Half));
		}
		// Unity's order: about z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) { return Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1); }
		public static Quaternion Euler (Vector3 angles) { return Euler(angles.x, angles.y, angles.z); }

		public Vector3 eulerAngles {
			get {
				double Sin = Math.Clamp(2 * (w * x - y * z), -1, 1);
				double X = Math.Asin(Sin);
				double Y = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				double Z = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Wrap(X), Wrap(Y), Wrap(Z));
			}
		}
		static float Wrap (double radians) {
			var Degrees = (float)(radians * 180 / Math.PI);
			// Rounded to four decimals, which Unity does not do.
			Degrees = (float)Math.Round(Degrees, 4);
			return Degrees < 0 ? Degrees + 360 : Degrees;
		}

		public static Quaternion LookRotation (Vector3 forward) {
			var F = forward.normalized;
			return Euler((float)(-Math.Asin(F.y) * 180 / Math.PI), (float)(Math.Atan2(F.x, F.z) * 180 / Math.PI), 0);
		}
		public static Quaternion Inverse (Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp(t, 0, 1);
			if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			var Q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			var Length = (float)Math.Sqrt(Q.x * Q.x + Q.y * Q.y + Q.z * Q.z + Q.w * Q.w);
			return new Quaternion(Q.x / Length, Q.y / Length, Q.z / Length, Q.w / Length);
		}
		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var U = new Vector3(q.x, q.y, q.z);
			var T = Cross(U, v) * 2;
			return v + T * q.w + Cross(U, T);
		}
		static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color Lerp (Color x, Color y, float t) {
			t = Mathf.Clamp(t, 0, 1);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains (Vector3 point) { return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height; }
	}

	public static class Mathf {
		public static float Clamp (float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static int Clamp (int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
		public static float SmoothStep (float from, float to, float t) {
			t = Clamp(t, 0, 1);
			t = -2 * t * t * t + 3 * t * t;
			return to * t + from * (1 - t);
		}
		public static float Sin (float f) { return (float)Math.Sin(f); }
		public static float Pow (float f, float p) { return (float)Math.Pow(f, p); }
		public static int Abs (int value) { return Math.Abs(value); }
		public static int FloorToInt (float f) { return (int)Math.Floor(f); }
		public static float Round (float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
	}

	public static class Random {
		static System.Random Source = new System.Random();
		public static int seed { set { Source = new System.Random(value); } }
		public static int Range (int min, int max) { return max <= min ? min : Source.Next(min, max); }
		/// <summary>
		/// Max is never returned here; Unity's float Range includes max.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)Source.NextDouble() * (max - min); }
		public static Vector3 onUnitSphere {
			get {
				float Z = Range(-1f, 1f);
				double Angle = Range(0f, (float)(2 * Math.PI));
				float R = (float)Math.Sqrt(1 - Z * Z);
				return new Vector3(R * (float)Math.Cos(Angle), R * (float)Math.Sin(Angle), Z);
			}
		}
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// Each collider is a box around its object's position, sized by its scale.
	public class Collider : Behaviour {
		public static List<Collider> All = new List<Collider>();
	}

	public static class Physics {
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(new Ray(origin, direction), out hit, float.PositiveInfinity); }
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			float Nearest = maxDistance;
			foreach (var TheCollider in Collider.All) {
				// Boxes stay aligned to the world axes, ignoring rotation, and every layer counts.
				// Unity tests each collider's own shape and by default skips the Ignore Raycast
				// layer.
				if (!TheCollider.enabled || !TheCollider.gameObject.activeInHierarchy) continue;
				var Centre = TheCollider.transform.position;
				var Size = TheCollider.transform.lossyScale;
				float Near = float.NegativeInfinity, Far = float.PositiveInfinity;
				float[] O = { ray.origin.x - Centre.x, ray.origin.y - Centre.y, ray.origin.z - Centre.z };
				float[] D = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] Half = { Math.Abs(Size.x) / 2, Math.Abs(Size.y) / 2, Math.Abs(Size.z) / 2 };
				for (int i = 0; i < 3 && Near <= Far; i++) {
					if (D[i] == 0) {
						if (Math.Abs(O[i]) > Half[i]) Near = float.PositiveInfinity;
						continue;
					}
					float A = (-Half[i] - O[i]) / D[i], B = (Half[i] - O[i]) / D[i];
					Near = Math.Max(Near, Math.Min(A, B));
					Far = Math.Min(Far, Math.Max(A, B));
				}
				if (Near <= Far && Near >= 0 && Near < Nearest) {
					Nearest = Near;
					hit.collider = TheCollider;
					hit.point = ray.origin + ray.direction * Near;
				}
			}
			return hit.collider != null;
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float orthographicSize = 5;

		float Focal { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		public Ray ScreenPointToRay (Vector3 point) {
			var Local = new Vector3(point.x - Screen.width / 2f, point.y - Screen.height / 2f, Focal);
			// The ray starts at the camera's position; Unity starts it on the near clip plane.
			return new Ray(transform.position, transform.rotation * Local);
		}
		public Vector3 WorldToScreenPoint (Vector3 point) {
			var Local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
			return new Vector3(Screen.width / 2f + Local.x / Local.z * Focal, Screen.height / 2f + Local.y / Local.z * Focal, Local.z);
		}
	}

	// Look and sound: blank placeholders.
	public class Texture : Object {}
	public class Texture2D : Texture {}
	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find (string name) { return new Shader { name = name }; }
	}
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		/// <summary>
		/// Both setters drop the value, where Unity sets the shader property.
		/// </summary>
		public void SetFloat (string name, float value) {}
		public void SetColor (string name, Color value) {}
	}
	public class Renderer : Behaviour {
		public Material sharedMaterial = new Material();
	}
	public class TextMesh : Component {
		public string text = "";
	}
	public class Light : Behaviour {}
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
	}
	public class AudioClip : Object {}
	public class AudioSource : Behaviour {
		public AudioClip clip;
		/// <summary>
		/// Both play nothing, where Unity plays the clip.
		/// </summary>
		public void Play () {}
		public void PlayOneShot (AudioClip clip, float volume) {}
	}

	// GUI elements stand at a viewport position; pixelInset is their rectangle in pixels from there.
	public class GUIElement : Behaviour {
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		public bool HitTest (Vector3 screenPosition) {
			var Corner = transform.position;
			var Area = new Rect(Corner.x * Screen.width + pixelInset.x, Corner.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			return enabled && gameObject.activeInHierarchy && Area.Contains(screenPosition);
		}
	}
	public class GUIText : GUIElement {
		public string text = "";
		public Material material = new Material();
	}
	public class GUITexture : GUIElement {
		public Texture texture;
	}
}
