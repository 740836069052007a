// Stand-in for the host side of the Unity engine, not the real engine: what the engine and editor
// do around the scripts, reduced to running one frame, registering an asset under a Resources path,
// setting the mouse and naming a layer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn {
	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<GameObject> doomed = new List<GameObject>();
		internal static Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
		internal static Dictionary<string, int> layers = new Dictionary<string, int>();
		internal static event Action tick;

		// Empties the scene and the host's tables, as loading a new scene would.
		public static void Reset() {
			objects.Clear();
			doomed.Clear();
			assets.Clear();
			layers.Clear();
			tick = null;
			SetMouse(false, new Vector3());
		}

		// Start for scripts that have not started, Update for all, tweens, then the frame's destroys.
		public static void Frame() {
			List<MonoBehaviour> live = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour m in live.Where(m => !m.started)) {
				m.started = true;
				Call(m, "Start");
			}
			foreach (MonoBehaviour m in live) {
				Call(m, "Update");
			}
			tick?.Invoke();
			foreach (GameObject g in doomed) {
				Kill(g);
			}
			doomed.Clear();
		}

		private static void Kill(GameObject g) {
			g.transform.Attach(null);
			foreach (Transform t in g.GetComponentsInChildren<Transform>()) {
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
		}

		// An asset is kept out of the scene: it never starts or updates.
		public static void RegisterAsset(string path, GameObject asset) {
			foreach (Transform t in asset.GetComponentsInChildren<Transform>()) {
				objects.Remove(t.gameObject);
			}
			assets[path] = asset;
		}

		public static void SetMouse(bool held, Vector3 position) {
			Input.held = held;
			Input.mousePosition = position;
		}

		public static void NameLayer(int layer, string name) => layers[name] = layer;

		internal static void Call(MonoBehaviour m, string name, params object[] args) {
			m?.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, args);
		}
	}
}
