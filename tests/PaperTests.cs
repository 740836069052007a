using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One class, so the tests run one at a time on the engine's one scene. The sheet from Scene.Build
// is 4 × 3 units at the origin: x -2..2, y -1.5..1.5.
public class PaperTests {
	// One frame with the button held at a world point, or up, read through GameController.
	private static void Frame(float x, float y, bool held = true) {
		// The camera's orthographicSize of 5 over Screen.height 600 gives 60 pixels per world
		// unit, with the screen centre at the origin, so world (1, 1.3) becomes pixel (460, 378).
		Host.SetMouse(held, new Vector3(Screen.width / 2f + x * 60f, Screen.height / 2f + y * 60f));
		Host.Frame();
	}

	private static int Vertices(Paper p) => p.GetComponent<MeshFilter>().sharedMesh.vertices.Length;
	private static Rigidbody2D Body(Paper p) => p.GetComponent<Rigidbody2D>();
	private static BoxCollider2D Box(Paper p) => p.GetComponent<BoxCollider2D>();
	/// <summary>
	/// FindObjectsOfType walks the scene in creation order, so every assertion on the order of
	/// halves depends on which half was made first; objects moved out with RegisterAsset are not in
	/// the scene and never count.
	/// </summary>
	private static Paper[] Halves(Paper sheet) => Object.FindObjectsOfType<Paper>().Where(p => p != sheet).ToArray();

	[Fact]
	public void StartLaysOutTheSheet() {
		Paper sheet = Scene.Build();
		Assert.Equal(new Vector3(4f, 3f), sheet.size);
		// Size and UVs are set before the next frame, and that frame runs this copy's Start, so
		// the mesh checked below is laid out from these values and not from the sprite.
		Paper p = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Paper")).GetComponent<Paper>();
		p.sprite = sheet.sprite;
		p.size = new Vector3(2f, 1f);
		p.uv0 = new Vector2(0.25f, 0.5f);
		p.uv1 = new Vector2(0.75f, 1f);
		Frame(0f, 0f, false);

		Mesh mesh = p.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(8, mesh.vertices.Length);
		// A size of 2 × 1 gives vertices centred on the object, from -1 to 1 in x and -0.5 to 0.5
		// in y.
		Assert.Equal((-1f, 1f, -0.5f, 0.5f), (mesh.vertices.Min(v => v.x), mesh.vertices.Max(v => v.x), mesh.vertices.Min(v => v.y), mesh.vertices.Max(v => v.y)));
		Assert.Equal((0.25f, 0.75f, 0.5f, 1f), (mesh.uv.Min(v => v.x), mesh.uv.Max(v => v.x), mesh.uv.Min(v => v.y), mesh.uv.Max(v => v.y)));
		Assert.Equal(new Vector2(2f, 1f), Box(p).size);
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		p.GetComponent<MeshRenderer>().GetPropertyBlock(block);
		Assert.Same(sheet.sprite.texture, block.GetTexture("_MainTex"));
	}

	[Fact]
	public void PointerOnTheTopEdgeTearsFromTheNearerCorner() {
		Paper sheet = Scene.Build();
		// With the button up this frame only runs Start, which gives the sheet its uncut 8
		// vertices.
		Frame(1f, 1.3f, false);
		Assert.Equal(8, Vertices(sheet));
		Mesh mesh = sheet.GetComponent<MeshFilter>().sharedMesh;

		// Top right: 4 - 3 + 1.5 = 2.5 cut; particles at x 1 and 2.5.
		Frame(1f, 1.3f);
		Assert.Equal(16, Vertices(sheet));
		Assert.Equal(1.5f, Box(sheet).size.x, 3);
		Assert.Equal(-1.25f, Box(sheet).offset.x, 3);
		Assert.Equal(2, Scene.Particles());

		// The top right corner keeps its priority on the left side: 4 - 1 + 1.5.
		Frame(-1f, 1.3f);
		Assert.Equal(-2.25f, Box(sheet).offset.x, 3);
		// Each cut rebuilds the sheet's one mesh.
		Assert.Same(mesh, sheet.GetComponent<MeshFilter>().sharedMesh);
	}

	[Fact]
	public void BottomEdgeTearsWithoutParticles() {
		Paper sheet = Scene.Build();
		Frame(-1f, -1.3f);
		Assert.Equal(16, Vertices(sheet));
		// The tear starts from the other side than in the top-edge case, so the offset has the
		// opposite sign, and no particles are made on this edge.
		Assert.Equal(1.25f, Box(sheet).offset.x, 3);
		Assert.Equal(0, Scene.Particles());
	}

	[Fact]
	public void MiddleBandSplitsIntoTwoHalves() {
		Paper sheet = Scene.Build();
		GameObject upper = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Paper"));
		// Registering the instance moves it out of the scene, so it serves only as a prefab and is
		// not counted as a half; its name already ends in (Clone), which is how the half made from
		// it is told apart.
		Host.RegisterAsset("Upper", upper);
		sheet.preferedPrefabUpper = upper;
		Frame(-1f, -0.5f);

		Paper[] halves = Halves(sheet);
		Assert.Equal(new[] { "Paper(Clone)", "Paper(Clone)(Clone)" }, halves.Select(p => p.gameObject.name));
		// Cut at y -0.5: 1 below it, 2 above, centred at -1 and 0.5; UVs split at a third.
		Assert.Equal(new[] { -1f, 0.5f }, halves.Select(p => p.transform.position.y));
		Assert.Equal(new[] { 1f, 2f }, halves.Select(p => p.size.y));
		Assert.Equal(new[] { 1f / 3f, 1f }, halves.Select(p => p.uv1.y));
		Assert.Equal(new[] { 0f, 1f / 3f }, halves.Select(p => p.uv0.y));
		// The lower half tears from its top left: 2.5 long, particles at x -3.5 and -2.
		Assert.Equal(2, Scene.Particles());
		Assert.False(sheet.GetComponent<MeshRenderer>().enabled);
		Assert.False(sheet.GetComponent<Collider2D>().enabled);

		// A lower half that refuses the cut: only it comes from its prefab, and the cut length is
		// the shorter of the two halves.
		sheet = Scene.Build();
		GameObject lower = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Paper"));
		// Level 2 is above the player's cutLevel of 1.
		lower.GetComponent<Paper>().cutLevel = 2;
		Host.RegisterAsset("Lower", lower);
		sheet.preferedPrefabLower = lower;
		Assert.Equal(0f, sheet.Cut(new Vector3(-1f, -0.5f), 3f));
		// The lower half, made first, now comes from the Lower prefab, so the names swap relative
		// to the first part.
		Assert.Equal(new[] { "Paper(Clone)(Clone)", "Paper(Clone)" }, Halves(sheet).Select(p => p.gameObject.name));
	}

	[Fact]
	public void CutThroughDropsTheUpperHalf() {
		Paper sheet = Scene.Build();
		// The drop object starts as a child of the sheet with its collider off and a kinematic
		// body; the last assertions check that the cut-through detaches it, enables its collider
		// and makes it dynamic.
		GameObject drop = new GameObject("Drop");
		drop.AddComponent<BoxCollider2D>().enabled = false;
		drop.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		drop.transform.parent = sheet.transform;
		sheet.dropGo = drop;
		sheet.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 3;

		Frame(-1f, -0.5f);
		// After the first frame the cut has only started: both halves exist and stay kinematic.
		Assert.All(Halves(sheet), p => Assert.Equal(RigidbodyType2D.Kinematic, Body(p).bodyType));
		Frame(1f, -0.5f);

		Paper[] halves = Halves(sheet);
		// The stub's == treats a destroyed object as null, so this checks that the cut-through
		// destroyed the original sheet.
		Assert.True(sheet == null);
		Assert.Equal(new[] { RigidbodyType2D.Kinematic, RigidbodyType2D.Dynamic }, halves.Select(p => Body(p).bodyType));
		// One more than the sheet's sortingOrder of 3.
		Assert.Equal(4, halves[1].GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder);
		Assert.Equal(new[] { true, false }, halves.Select(p => p.cutEnable));
		Assert.True(drop != null && drop.transform.parent == null && drop.GetComponent<Collider2D>().enabled);
		Assert.Equal(RigidbodyType2D.Dynamic, drop.GetComponent<Rigidbody2D>().bodyType);
	}

	// Each half as body type, collider enabled, pushed.
	[Theory]
	[InlineData("isUpperFix", 2, "Dynamic False True|Kinematic False False")]
	[InlineData("dropAll", 2, "Dynamic False True|Dynamic False True")]
	[InlineData("dontReduceCollider", 2, "Kinematic True False|Dynamic True True")]
	[InlineData("DontAddForce", 2, "Kinematic False False|Dynamic False False")]
	[InlineData("alwaysCutThrough", 1, "Kinematic False False|Dynamic False True")]
	public void CutThroughOptions(string option, int frames, string expected) {
		Paper sheet = Scene.Build();
		// Each option is a public bool field on Paper, set by name through reflection; a misspelt
		// name makes GetField return null and the call throw.
		typeof(Paper).GetField(option).SetValue(sheet, true);
		Frame(-1f, -0.5f);
		// alwaysCutThrough finishes the cut in the first frame; the other options need the pointer
		// to cross to x 1.
		if (frames == 2) {Frame(1f, -0.5f);}
		Assert.True(sheet == null);
		Assert.Equal(expected, string.Join("|", Halves(sheet).Select(p =>
			$"{Body(p).bodyType} {p.GetComponent<Collider2D>().enabled} {Body(p).velocity.x != 0f || Body(p).velocity.y != 0f}")));
	}

	[Fact]
	public void JointHingesTheHalvesWithinACutLength() {
		Paper sheet = Scene.Build();
		sheet.useJoint = true;
		// At x -3 the cut is 0.5, short of 4 - 3.
		Frame(-3f, -0.5f);
		Frame(-3f, -0.5f);
		Paper[] halves = Halves(sheet);
		Assert.Null(halves[0].GetComponent<HingeJoint2D>());

		Frame(-1f, -0.5f);
		// The joint sits on the first half and connects to the body of the second, which falls
		// dynamically.
		HingeJoint2D joint = halves[0].GetComponent<HingeJoint2D>();
		Assert.Same(Body(halves[1]), joint.connectedBody);
		Assert.Equal(new Vector2(2f, 0.5f), joint.anchor);
		Assert.Equal(RigidbodyType2D.Dynamic, Body(halves[1]).bodyType);
		Assert.Equal(7f, Body(halves[1]).angularDrag);
		Assert.True(Body(halves[1]).velocity.x > 0f);
		Assert.True(sheet == null);
	}

	[Fact]
	public void RefusedCutSquashesAndStretches() {
		Paper sheet = Scene.Build();
		// Below the sheet's starting cutLevel of 1, so every cut attempt is refused.
		GameController.Instance.player.cutLevel = 0;
		Frame(-1f, 1.3f);
		float maxX = 0f, maxY = 0f;
		// Sixty frames at the stub's fixed 1/60 s make one second, long enough for the squash
		// tweens to finish back at scale 1.
		for (int i = 0; i < 60; i++) {
			Frame(-1f, 1.3f, false);
			maxX = Mathf.Max(maxX, sheet.transform.localScale.x);
			maxY = Mathf.Max(maxY, sheet.transform.localScale.y);
		}
		Assert.Equal(8, Vertices(sheet));
		// The peaks are the tweens' end values, reached exactly because the stub tween clamps its
		// progress to 1.
		Assert.Equal((1.3f, 1.5f), (maxX, maxY));
		Assert.Equal(new Vector3(1f, 1f, 1f), sheet.transform.localScale);

		sheet = Scene.Build();
		// needBall refuses the cut until GameController.littleBallOk is set, as the later frames
		// show.
		sheet.needBall = true;
		Frame(-1f, 1.3f);
		Assert.Equal(8, Vertices(sheet));
		Assert.True(sheet.transform.localScale.y > 1f);
		GameController.Instance.littleBallOk = true;
		Frame(-1f, 1.3f);
		Assert.Equal(16, Vertices(sheet));
	}

	[Fact]
	public void CutsOutsideTheLimitsOrDisabledAreIgnored() {
		Paper sheet = Scene.Build();
		sheet.cutLimitUp = new GameObject("Up").transform;
		// The limit transforms have no parent, so their local positions are world positions: cuts
		// count only between y -1.4 and 1.4.
		sheet.cutLimitUp.localPosition = new Vector3(0f, 1.4f);
		sheet.cutLimitDown = new GameObject("Down").transform;
		sheet.cutLimitDown.localPosition = new Vector3(0f, -1.4f);
		// y 1.45 is still on the sheet but above the upper limit, so nothing is cut.
		Frame(-1f, 1.45f);
		Assert.Equal(8, Vertices(sheet));
		Frame(-1f, 1.3f);
		Assert.Equal(16, Vertices(sheet));

		sheet = Scene.Build();
		sheet.cutEnable = false;
		Frame(-1f, 1.3f);
		Assert.Equal(8, Vertices(sheet));
	}

	[Fact]
	public void FallenSheetIsDestroyedAndFloorFreezes() {
		Paper sheet = Scene.Build();
		// At y -101 the sheet is destroyed during the next frame.
		sheet.transform.position = new Vector3(0f, -101f);
		Frame(0f, 0f, false);
		Assert.True(sheet == null);

		sheet = Scene.Build();
		sheet.hitFloorFreeze = true;
		GameObject wall = new GameObject("Wall");
		// The wall starts on layer 0, so the first collision leaves the body kinematic; once its
		// layer is Floor (8 in Scene.Build) the same collision makes the sheet Static.
		Collision2D hit = new Collision2D { collider = wall.AddComponent<BoxCollider2D>() };
		// SendMessage calls OnCollisionEnter2D at once, outside any frame.
		sheet.gameObject.SendMessage("OnCollisionEnter2D", hit);
		Assert.Equal(RigidbodyType2D.Kinematic, Body(sheet).bodyType);
		wall.layer = LayerMask.NameToLayer("Floor");
		sheet.gameObject.SendMessage("OnCollisionEnter2D", hit);
		Assert.Equal(RigidbodyType2D.Static, Body(sheet).bodyType);
	}
}
