// Plays one sheet of paper in the stand-in engine: builds the scene that the engine would load,
// then runs one frame for each argument and prints the sheets that are left.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scene {
	// Names the Floor layer, makes the camera, the GameController with its Player and the prefabs,
	// and returns one sheet at the origin sized from a blank 400 × 300 px sprite.
	public static Paper Build() {
		Host.Reset();
		Host.NameLayer(8, "Floor");
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
		GameObject controller = new GameObject("GameController");
		controller.AddComponent<GameController>().player = controller.AddComponent<Player>();

		GameObject paper = new GameObject("Paper");
		paper.AddComponent<MeshFilter>();
		paper.AddComponent<MeshRenderer>();
		paper.AddComponent<BoxCollider2D>();
		paper.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		paper.AddComponent<UnityEngine.Rendering.SortingGroup>();
		paper.AddComponent<Paper>();
		Host.RegisterAsset("Prefabs/Paper", paper);
		// Placeholder for the particle effect.
		Host.RegisterAsset("Prefabs/CutParticle", new GameObject("CutParticle"));

		Paper sheet = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Paper")).GetComponent<Paper>();
		sheet.sprite = Sprite.Create(new Texture2D(400, 300), new Rect(0f, 0f, 400f, 300f), new Vector2(0.5f, 0.5f));
		// The editor calls a context menu item through its attribute.
		typeof(Paper).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
			.First(m => m.GetCustomAttribute<ContextMenu>()?.menuItem.StartsWith("InitAutoSize") == true)
			.Invoke(sheet, null);
		return sheet;
	}

	public static int Particles() => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "CutParticle(Clone)");
}

public static class Program {
	// Left to right across the middle of the sheet, which spans 280..520 × 210..390 px.
	private static readonly string[] Drag = { "250,280", "300,280", "350,280", "400,280", "450,280", "500,280", "550,280" };

	public static int Main(string[] args) {
		List<Vector3?> frames = new List<Vector3?>();
		foreach (string arg in args.Length > 0 ? args : Drag) {
			string[] xy = arg.Split(',');
			if (arg == "-") {
				frames.Add(null);
			} else if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) {
				frames.Add(new Vector3(x, y));
			} else {
				Console.Error.WriteLine($"not a frame: '{arg}'; each argument is x,y (pixels, button held) or - (button up)");
				return 2;
			}
		}

		Scene.Build();
		foreach (Vector3? frame in frames.Concat(Enumerable.Repeat<Vector3?>(null, 3))) {
			Host.SetMouse(frame.HasValue, frame ?? Input.mousePosition);
			Host.Frame();
		}
		foreach (Paper p in Object.FindObjectsOfType<Paper>()) {
			Console.WriteLine($"Paper at {p.transform.position} size {p.size} cut {(p.cutEnable ? "enabled" : "disabled")} "
				+ $"{p.GetComponent<Rigidbody2D>().bodyType} {p.GetComponent<MeshFilter>().sharedMesh.vertices.Length} vertices");
		}
		Console.WriteLine($"cut particles: {Scene.Particles()}");
		return 0;
	}
}
