// Stand-in for the Unity engine, not the real library: only the members that this project calls,
// with plain behaviour and no physics or rendering. Frames, assets, layers and the pointer are set
// by StandIn.Host.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

#pragma warning disable 660, 661
namespace UnityEngine {
	public class Object {
		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		private static Object Live(Object o) => o is null || o.gone ? null : o;
		internal virtual bool gone => false;

		/// <summary>
		/// Only a GameObject can be queued here, and it is removed at the end of the current
		/// Host.Frame; Unity's Destroy also takes a component or an asset.
		/// </summary>
		public static void Destroy(GameObject obj) => Host.doomed.Add(obj);

		public static GameObject Instantiate(GameObject original) {
			GameObject copy = Copy(original, null);
			copy.name += "(Clone)";
			foreach (MonoBehaviour m in copy.GetComponentsInChildren<MonoBehaviour>()) {
				Host.Call(m, "Awake");
			}
			return copy;
		}

		private static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy = new GameObject(original.name) { layer = original.layer };
			Transform from = original.transform, to = copy.transform;
			to.localPosition = from.localPosition;
			to.localScale = from.localScale;
			to.rotation = from.rotation;
			to.Attach(parent);
			// The copy has its own Transform, which is always the first component.
			foreach (Component c in original.components.Skip(1)) {
				// MemberwiseClone copies every field, private ones included, and shares any
				// referenced list or object with the original; Unity's Instantiate copies
				// serialized fields only.
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour m) {m.started = false;}
				copy.components.Add(clone);
			}
			foreach (Transform child in from.children) {
				Copy(child.gameObject, to);
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Host.objects.SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object {
		public string name;
		public int layer;
		public Transform transform { get; }
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		internal override bool gone => destroyed;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			Host.Call(c as MonoBehaviour, "Awake");
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>() {
			return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		/// <summary>
		/// A method that no script has is skipped silently here, while Unity's SendMessage by
		/// default logs an error when nothing receives it.
		/// </summary>
		public void SendMessage(string methodName, object value) {
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) {
				Host.Call(m, methodName, value);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal override bool gone => gameObject.destroyed;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component {
		/// <summary>
		/// Host.Frame ignores this flag and still calls Update, unlike Unity, which skips Update
		/// for a disabled script.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 world = position;
				Attach(value);
				position = world;
			}
		}

		internal void Attach(Transform parent) {
			parentTransform?.children.Remove(this);
			parentTransform = parent;
			parent?.children.Add(this);
		}

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 p) {
			// Rotation plays no part here, unlike Unity, where TransformPoint also rotates the
			// point.
			Vector3 local = localPosition + new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parent == null ? local : parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 d = (parent == null ? p : parent.InverseTransformPoint(p)) - localPosition;
			return new Vector3(d.x / localScale.x, d.y / localScale.y, d.z / localScale.z);
		}
	}

	public struct Quaternion {
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
		public static Vector2 right => new Vector2(1f, 0f);
		public static Vector2 left => new Vector2(-1f, 0f);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z = 0f) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
	}

	public static class Random {
		private static readonly System.Random random = new System.Random();
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time {
		/// <summary>
		/// Fixed at 1/60 s, where Unity measures each frame's real time.
		/// </summary>
		public static float deltaTime => 1f / 60f;
	}

	public static class Screen {
		public static int width => 800;
		public static int height => 600;
	}

	public static class Input {
		internal static bool held;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton(int button) => button == 0 && held;
	}

	public static class Resources {
		public static T Load<T>(string path) where T : Object => Host.assets.GetValueOrDefault(path) as T;
	}

	public struct LayerMask {
		public static int NameToLayer(string layerName) => Host.layers.GetValueOrDefault(layerName, -1);
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute {
		public readonly string menuItem;
		public ContextMenu(string itemName) {
			menuItem = itemName;
		}
	}

	// An orthographic camera: Screen.height pixels span twice orthographicSize world units.
	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		/// <summary>
		/// The first Camera in the scene, whatever its tag, unlike Unity, which returns a camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = 2f * orthographicSize / Screen.height;
			return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
		}
	}

	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect textureRect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, textureRect = rect };
		}
	}

	public class Material : Object {
	}

	public class PhysicsMaterial2D : Object {
	}

	public class MaterialPropertyBlock {
		internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public void SetTexture(string name, Texture value) => textures[name] = value;
		public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
	}

	public class Mesh : Object {
		public Vector3[] vertices { get; private set; } = new Vector3[0];
		public Vector2[] uv { get; private set; } = new Vector2[0];
		public int[] triangles { get; private set; } = new int[0];
		public void Clear() {
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
		public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
		public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
		public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Renderer : Behaviour {
		public Material sharedMaterial;
		private MaterialPropertyBlock block = new MaterialPropertyBlock();
		public void SetPropertyBlock(MaterialPropertyBlock properties) => block.textures = new Dictionary<string, Texture>(properties.textures);
		public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.textures = new Dictionary<string, Texture>(block.textures);
	}

	public class MeshRenderer : Renderer {
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);
	}

	public enum RigidbodyType2D {
		Dynamic, Kinematic, Static
	}

	// Keeps what is set on it; forces only change the kept velocity, as over one frame at mass 1.
	public class Rigidbody2D : Component {
		public RigidbodyType2D bodyType;
		public float angularDrag;
		public Vector2 velocity;
		/// <summary>
		/// Velocity changes whatever the bodyType is, and mass is ignored; in Unity a kinematic
		/// body takes no force.
		/// </summary>
		public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
		public void AddForceAtPosition(Vector2 force, Vector2 position) => AddForce(force);
	}

	public class HingeJoint2D : Behaviour {
		public Rigidbody2D connectedBody;
		public bool autoConfigureConnectedAnchor;
		public bool enableCollision;
		public Vector2 anchor;
	}

	public class Collision2D {
		public Collider2D collider;
	}
}

namespace UnityEngine.Rendering {
	public class SortingGroup : Behaviour {
		public int sortingOrder;
	}
}
