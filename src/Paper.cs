/*
 * Draws a sprite as a mesh that can be notched from its top or bottom edge and split across its
 * height into two child pieces. Each frame a piece with no parent reads the controller's cut flag
 * and position and calls Cut. Cut either forwards the cut to existing children, notches an edge,
 * or, in the middle band, spawns two halves sized by the cut height, with the texture UVs divided
 * between them. Notch depths live in cuts and cutsParallel keyed by CutPos, and BuildMesh redraws
 * the mesh from them. When a child's notch reaches the full width, the parent releases or hinges
 * the children and destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

public class Paper : MonoBehaviour {
	public Sprite sprite;
	/// <summary>
	/// CutWidth is the height of the strip a notch removes from an edge. CutLength (3 units) is the
	/// blade length Update passes to every cut.
	/// </summary>
	private const float CutWidth = 0.2f;
	private const float CutLength = CutWidth * 15f;

	/// <summary>
	/// Both maps are keyed by the notched corner. cuts holds the notch length so far, clamped to
	/// size.x. cutsParallel holds the random x where the slanted part of the notch starts.
	/// </summary>
	private Dictionary<CutPos, float> cuts;
	private Dictionary<CutPos, float> cutsParallel;
	/// <summary>
	/// Empty until this piece splits, then holds two entries: index 0 is the lower half and index 1
	/// the upper.
	/// </summary>
	private List<Paper> childPaper;
	private Paper parentPaper;

	public bool cutEnable = true;
	/// <summary>
	/// Set false on both children in joint mode so a hinged half never splits again.
	/// </summary>
	private bool separatable = true;
	private bool inited;

	/// <summary>
	/// When set, the mesh edge beyond the notch is moved by 0.1 units, which shows a notch that has
	/// run past the full width.
	/// </summary>
	private bool topSeparated;
	private bool bottomSeparated;

	public bool useJoint = false;
	public bool isUpperFix = false;

	public float fixedDirection;
	public GameObject preferedPrefab;
	public GameObject preferedPrefabUpper;
	public GameObject preferedPrefabLower;
	public bool setJointX;
	public float jointX;

	public bool dropAll = false;

	public bool dontReduceCollider = false;

	public bool hitFloorFreeze = false;

	public GameObject dropGo;

	public bool DontAddForce;

	public Transform cutLimitUp;
	public Transform cutLimitDown;

	public bool alwaysCutThrough;

	/// <summary>
	/// World y of the split. Later cuts are pinned to it when cut limits are set, so the blade
	/// stays on the existing slit.
	/// </summary>
	private float lastCutY;

	public bool needBall;

	public enum CutPos {
		TopLeft, TopRight, BottomLeft, BottomRight
	}

	/// <summary>
	/// dropGo's collider stays off until ProcessCutThrough frees it.
	/// </summary>
	void Awake() {
		cuts = new Dictionary<CutPos, float>();
		cutsParallel = new Dictionary<CutPos, float>();
		childPaper = new List<Paper>();
		if (dropGo != null) {
			dropGo.GetComponent<Collider2D>().enabled = false;
		}
	}

	/// <summary>
	/// Children are Init'ed by their parent right after Instantiate, before their Start. inited is
	/// then already true, so the parent's size and UVs are not overwritten by the field defaults.
	/// </summary>
	void Start() {
		if (!inited) {
			Init(size, uv0, uv1);
			inited = true;
		}
	}

	[ContextMenu("Init")]
	void Init() {
		Init(size, uv0, uv1);
	}
	[ContextMenu("InitAutoSize %g")]
	void InitAutoSize() {
		// Converts the sprite's texture rect from pixels to units at 100 pixels per unit.
		size = new Vector3(sprite.textureRect.width / 100f, sprite.textureRect.height / 100f);
		Init(size, uv0, uv1);
	}

	/// <summary>
	/// Resets all notch and child state, so calling it again clears existing cuts. Every
	/// BoxCollider2D is resized to the full piece before the mesh is rebuilt.
	/// </summary>
	public void Init(Vector3 size, Vector2 uv0, Vector2 uv1, bool topSeparated = true, bool bottomSeparated = true) {
		cuts = new Dictionary<CutPos, float>();
		cutsParallel = new Dictionary<CutPos, float>();
		childPaper = new List<Paper>();
		
		{
			// The property block sets this renderer's texture while the material stays shared with
			// the other pieces.
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetTexture("_MainTex", sprite.texture);
			this.GetComponent<MeshRenderer>().SetPropertyBlock(block);
		}

		inited = true;
		this.size = size;
		this.uv0 = uv0;
		this.uv1 = uv1;
		this.topSeparated = topSeparated;
		this.bottomSeparated = bottomSeparated;
		BoxCollider2D[] colliders = GetComponentsInChildren<BoxCollider2D>();
		foreach (BoxCollider2D c in colliders) {
			c.size = new Vector2(size.x, size.y);
		}
		BuildMesh();
	}

	/// <summary>
	/// Frees dropGo and detaches both children so their own Update starts cutting. In non-joint
	/// mode, dropAll drops both children; otherwise isUpperFix drops only child 0 and its absence
	/// drops only child 1. A dropped child turns dynamic, is pushed randomly unless DontAddForce is
	/// set, draws one sorting step above this piece and can no longer be cut.
	/// </summary>
	private void ProcessCutThrough() {
		// 下に落ちる処理(切る場合のみ)
		if (dropGo!=null && dropGo.transform.parent!=null) {
			dropGo.transform.parent = null;
			dropGo.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			dropGo.GetComponent<Collider2D>().enabled = true;
		}

		foreach (Paper p in childPaper) {
			p.parentPaper = null;
		}
		
		if (useJoint==false) {
			for (int i = 0; i < 2; i++){
				if (!dropAll){
					if (isUpperFix && i==1) {continue;}
					if (!isUpperFix && i==0) {continue;}
				}
				Paper p = childPaper[i];
				if (p != null && p.gameObject != null){
					if (dontReduceCollider==false) {
						p.GetComponent<Collider2D> ().enabled = false;
					}
					p.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
					if (DontAddForce==false){
						p.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(0f, 100f)));
						p.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(0f, 100f)), p.transform.TransformPoint(new Vector3(UnityEngine.Random.Range(-p.size.x / 2f, p.size.x / 2f), UnityEngine.Random.Range(-p.size.y / 2f, p.size.y / 2f))));
					}
					p.GetComponent<UnityEngine.Rendering.SortingGroup> ().sortingOrder = GetComponent<UnityEngine.Rendering.SortingGroup> ().sortingOrder + 1;

					p.cutEnable = false;
				}
			}
		} else {
			ProcessJoint();
		}

		
		
		Destroy(this.gameObject);
	}

	/// <summary>
	/// The child that is not held turns dynamic: child 0 when isUpperFix is set, else child 1. A
	/// hinge on child 0's top edge links it to child 1. The anchor sits on the right when
	/// fixedDirection is -1, or when it is 0 and child 0 has a TopLeft notch; otherwise it sits on
	/// the left. A 5000 push toward the anchor side then swings the free half.
	/// </summary>
	private void ProcessJoint() {
		if (isUpperFix) {
			childPaper[0].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			childPaper[0].GetComponent<Rigidbody2D>().angularDrag = 7f;
		} else {
			childPaper[1].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
			childPaper[1].GetComponent<Rigidbody2D>().angularDrag = 7f;
		}

		HingeJoint2D joint = childPaper[0].gameObject.AddComponent<HingeJoint2D>();
		joint.connectedBody = childPaper[1].GetComponent<Rigidbody2D>();
		joint.autoConfigureConnectedAnchor = true;
		joint.enableCollision = true;
		// && binds tighter than ||, so this reads (TopLeft notch and fixedDirection 0) or
		// fixedDirection -1.
		if (childPaper[0].cuts.ContainsKey(CutPos.TopLeft) && fixedDirection==0 || fixedDirection == -1) {
			float anchorX = childPaper[0].size.x / 2f;
			if (setJointX) {
				// jointX is a fraction of the width measured from the centre, so 0.25 on width 4
				// puts the anchor at x = 1.
				anchorX = childPaper[0].size.x*jointX;
			}
			joint.anchor = new Vector2(anchorX, childPaper[0].size.y / 2f);
			childPaper[isUpperFix ? 0 : 1].GetComponent<Rigidbody2D>().AddForce(Vector2.right * 5000f);
		} else {
			float anchorX = -childPaper[0].size.x / 2f;
			if (setJointX) {
				anchorX = childPaper[0].size.x*jointX;
			}
			joint.anchor = new Vector2(anchorX, childPaper[0].size.y / 2f);
			childPaper[isUpperFix ? 0 : 1].GetComponent<Rigidbody2D>().AddForce(Vector2.left * 5000);
		}

		childPaper[0].cutEnable = false;
		childPaper[1].cutEnable = false;
		
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Returns the cut length, which can exceed size.x. Outside the band between cutLimitDown and
	/// cutLimitUp in local y, the cut is ignored.
	/// </summary>
	public float Cut(Vector3 pos, float length) {
		if (cutLimitUp!=null && cutLimitDown!=null) {
			{
				// 範囲外ならスルー
				Vector3 localPos = transform.InverseTransformPoint(pos);
				if (localPos.y<cutLimitDown.localPosition.y || localPos.y>cutLimitUp.localPosition.y) {
					return 0f;
				}
				// 上がってくる時にズレるのを防止するために
				if (childPaper.Count>0) {
					pos.y = lastCutY;
				}
			}
		}
		
		if (cutEnable==false) {return 0f;}
		
		addLength = 0f;
		// A split piece only routes cuts. It takes the smallest length either child reports. A
		// child returns its unclamped request, so ret >= size.x means both slits reached the far
		// edge. In joint mode the hinge forms earlier: with width 5, ret 2.5 already passes 5 - 3.
		if (childPaper.Count>0) {
			float ret = size.x;
			bool cutThrough = false;
			foreach (Paper p in childPaper) {
				if (p!=null && p.gameObject!=null) {
					ret = Mathf.Min(ret, p.Cut(pos, length));
				}
			}
			// もし子の切れた長さが親より長い＝終端まで切れてたら
			if (ret >= size.x){
				cutThrough = true;
			}

			if (cutThrough) {
				ProcessCutThrough();
			} else if (useJoint && ret >= size.x - CutLength){
				ProcessJoint();
			}

			return ret;
		}
	
		Vector3 cutPos = transform.InverseTransformPoint(pos);
		float realLength = 0;

		// Moves the origin from the centre to the bottom-left corner, so cutPos runs from 0 to
		// size.x and 0 to size.y. A margin of 1.5 horizontally and 0.4 vertically still counts as
		// a hit.
		cutPos += size / 2f;
		if (cutPos.x < -1.5f || cutPos.x > size.x + 1.5f) {return 0f;}
		if (cutPos.y < -0.4f || cutPos.y > size.y + 0.4f) {return 0f;}

		// A piece above the player's cut level, or one needing the ball while it is unavailable,
		// cuts nothing and plays a squash-and-stretch tween.
		if (cutLevel>GameController.Instance.player.cutLevel
		||(needBall&&GameController.Instance.littleBallOk==false)) {
			transform.DOScale(new Vector3(1f, 1.5f, 1f), 0.3f)
			.OnComplete(()=> {
				transform.DOScale(new Vector3(1.3f, 0.8f, 1f), 0.3f).OnComplete(()=> {
					transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f);
				});
			});
			

			return 0;
		}

		// A cut within 0.4 of the top edge notches the top. A cut within 0.4 of the bottom, or any
		// cut on a piece 0.8 tall or less, notches the bottom. Once an edge has a notch it keeps
		// extending from the same side; otherwise the side is the half holding x. A left notch
		// reaches x plus half the blade: x 1 with blade 3 gives 2.5.
		if (cutPos.y > -0.4f && cutPos.y < size.y + 0.4f) {
			if (cutPos.y > size.y - 0.4f) {
				if (cuts.ContainsKey(CutPos.TopLeft)) {
					realLength = Cut(CutPos.TopLeft, cutPos.x + length / 2f);
				} else if (cuts.ContainsKey(CutPos.TopRight)) {
					realLength = Cut(CutPos.TopRight, size.x - cutPos.x + length / 2f);
				} else {
					if (cutPos.x < size.x / 2f) {
						realLength = Cut(CutPos.TopLeft, cutPos.x + length / 2f);
					} else if (cutPos.x >= size.x / 2f) {
						realLength = Cut(CutPos.TopRight, size.x - cutPos.x + length / 2f);
					}
				}
			} else if (cutPos.y < 0.4f || size.y <= 0.8f) {
				if (cuts.ContainsKey(CutPos.BottomLeft)) {
					realLength = Cut(CutPos.BottomLeft, cutPos.x + length / 2f);
				} else if (cuts.ContainsKey(CutPos.BottomRight)) {
					realLength = Cut(CutPos.BottomRight, size.x - cutPos.x + length / 2f);
				} else {
					if (cutPos.x < size.x / 2f) {
						realLength = Cut(CutPos.BottomLeft, cutPos.x + length / 2f);
					} else if (cutPos.x >= size.x / 2f) {
						realLength = Cut(CutPos.BottomRight, size.x - cutPos.x + length / 2f);
					}
				}
			} else if (
				fixedDirection>=0     && cutPos.x > size.x / 2f
				||fixedDirection<=0 && cutPos.x < size.x / 2f) {
				if (separatable) {
					GameObject prefab;
					if (preferedPrefab!=null) {
						prefab = preferedPrefab;
					} else {
						prefab = Resources.Load<GameObject>("Prefabs/Paper");
					}

					lastCutY = pos.y;

					for (int i = 0; i<2; i++) {
						GameObject halfPrefab = prefab;
						if (i==0 && preferedPrefabLower!=null) {
							halfPrefab = preferedPrefabLower;
						} else if (i==1 && preferedPrefabUpper!=null) {
							halfPrefab = preferedPrefabUpper;
						}
						GameObject child = Instantiate(halfPrefab);
						child.GetComponent<Paper>().parentPaper = this;
						childPaper.Add(child.GetComponent<Paper>());
						child.GetComponent<Collider2D>().sharedMaterial = GetComponent<Collider2D>().sharedMaterial;
						child.GetComponent<Paper>().sprite = this.sprite;
						child.GetComponent<Collider2D>().isTrigger = GetComponent<Collider2D>().isTrigger;
						child.GetComponent<Rigidbody2D>().bodyType = GetComponent<Rigidbody2D>().bodyType;
						child.GetComponent<Collider2D>().enabled = GetComponent<Collider2D>().enabled;
						child.transform.rotation = transform.rotation;
						child.GetComponent<Paper>().cutLimitUp = null;
						child.GetComponent<Paper>().cutLimitDown = null;
						// Child colliders copy this one's enabled state, then go off unless
						// dontReduceCollider is set or this collider is a trigger.
						if (dontReduceCollider==false && GetComponent<Collider2D>().isTrigger==false){
							child.GetComponent<Collider2D> ().enabled = false;
						}

						child.GetComponent<Paper> ().dropGo = dropGo;
					}

					// Non-joint mode passes the drop roles down, so when a child is itself cut
					// through it drops the right halves.
					if (useJoint==false) {
						if (dropAll) {
							childPaper[0].dropAll = true;
							childPaper[1].dropAll = true;
						} else if (isUpperFix) {
							childPaper[0].dropAll = true;
							childPaper[1].isUpperFix = true;
						} else {
							childPaper[1].dropAll = true;
						}
					} else {
						childPaper[0].separatable = false;
						childPaper[1].separatable = false;
					}
					
					// The parent hides but stays alive, because cuts are still routed through it
					// to the children.
					GetComponent<MeshRenderer>().enabled = false;
					GetComponent<Collider2D>().enabled = false;

					// With size.y 4, centre y 0 and cut y -1, lowerHeight is 1 and upperHeight 3,
					// so child 0 is centred at -1.5 and child 1 at 0.5.
					float lowerHeight = pos.y - (transform.position.y - size.y / 2f);
					float upperHeight = transform.position.y + (size.y / 2f) - pos.y;
					childPaper[0].transform.position = transform.position + new Vector3(0, -size.y / 2f + lowerHeight / 2f);
					childPaper[1].transform.position = transform.position + new Vector3(0, -size.y / 2f + lowerHeight + upperHeight / 2f);
					childPaper[0].GetComponent<MeshRenderer>().sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
					childPaper[1].GetComponent<MeshRenderer>().sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
					// The UV split point is the same fraction lowerHeight/size.y of the texture, so
					// the two halves show adjacent parts of one image.
					childPaper[0].Init(new Vector3(size.x, lowerHeight), uv0, new Vector2(uv1.x, uv0.y + (uv1.y - uv0.y) * lowerHeight / size.y), false, true);
					// The cut y lies on child 0's top edge and on child 1's bottom edge, so the
					// same blade notches each half straight away.
					realLength = childPaper[0].Cut(pos, length);
					childPaper[1].Init(new Vector3(size.x, upperHeight), new Vector2(uv0.x, uv0.y + (uv1.y - uv0.y) * lowerHeight / size.y), uv1, false, true);
					realLength = Mathf.Min(realLength, childPaper[1].Cut(pos, length));
					
					if (alwaysCutThrough) {
						ProcessCutThrough();
					}
				}
			}
		}

		// addLength is how far the notch grew in this call. Particles are spaced 1.5 apart along
		// the new stretch, for top notches only: growth 3 gives three particles. On a split it
		// stays at the 0 set earlier, so no particles appear.
		if (addLength > 0) {
			if (currentCutPos == CutPos.TopLeft) {
				for (float x = pos.x - addLength; x <= pos.x; x += 1.5f) {
					GameObject ps = Instantiate(Resources.Load<GameObject>("Prefabs/CutParticle"));
					ps.transform.position = new Vector3(x, pos.y);
				}
			} else if (currentCutPos == CutPos.TopRight) {
				for (float x = pos.x; x <= pos.x+addLength; x += 1.5f) {
					GameObject ps = Instantiate(Resources.Load<GameObject>("Prefabs/CutParticle"));
					ps.transform.position = new Vector3(x, pos.y);
				}
			}

			if (dontReduceCollider==false) {
				BoxCollider2D[] colliders = GetComponentsInChildren<BoxCollider2D>();
				foreach (BoxCollider2D collider in colliders) {
					if (collider != null && collider.isTrigger==false) {
						if (currentCutPos==CutPos.TopLeft || currentCutPos==CutPos.BottomLeft) {
							// The solid collider shrinks to the unnotched width and shifts away
							// from the notch. Width 4 with a left notch of 1 gives size 3 at
							// offset 0.5.
							collider.size = new Vector2(size.x - totalLength, collider.size.y);
							collider.offset = new Vector2(totalLength + (size.x - totalLength) / 2f - size.x / 2f, collider.offset.y);
						} else if (currentCutPos==CutPos.TopRight || currentCutPos==CutPos.BottomRight) {
							collider.size = new Vector2(size.x - totalLength, collider.size.y);
							collider.offset = new Vector2((size.x - totalLength) / 2f - size.x / 2f, collider.offset.y);
						}
					}
				}
			}
		}
		
		return realLength;
	}
	/// <summary>
	/// Results of the last Cut(CutPos) call, which Cut(Vector3, float) reads afterward for
	/// particles and collider sizing.
	/// </summary>
	private float addLength;
	private CutPos currentCutPos;
	private float totalLength;
	public class CutData {
		public CutPos cutPos;
		public float length;
	}

	// 切った長さを返す
	public float Cut(CutPos cutPos, float length) {
		float fullLength = length;
		totalLength = length;

		float previousParallel = 0f;
		if (cutsParallel.ContainsKey(cutPos)) {
			previousParallel = cutsParallel[cutPos];
		}

		if (cuts.ContainsKey(cutPos)) {
			addLength = length - cuts[cutPos];
		} else {
			addLength = length;
		}

		currentCutPos = cutPos;

		if (length > size.x) {
			length = size.x;
			if (cutPos == CutPos.TopLeft || cutPos == CutPos.TopRight) {
				topSeparated = true;
			}
			if (cutPos == CutPos.BottomLeft || cutPos == CutPos.BottomRight) {
				bottomSeparated = true;
			}
		}
		float parallel = UnityEngine.Random.Range(previousParallel, Mathf.Max(previousParallel+0.05f, length*0.8f));

		cutsParallel[cutPos] = parallel;
		cuts[cutPos] = length;

		BuildMesh();

		return fullLength;
	}

	List<int> triangles;
	List<Vector3> vertices;
	List<Vector2> uvs;
	public Vector3 size = new Vector3(1f, 1f, 1f);
	public Vector2 uv0 = new Vector2(0, 0);
	public Vector2 uv1 = new Vector2(1, 1);

	Mesh mesh;

	/// <summary>
	/// Coordinates are 0..1 fractions of size. The top half (y 0.5..1) and the bottom half (y
	/// 0..0.5) are each one quad, or three quads when notched: a lowered strip up to x1, a slant
	/// from x1 to x2, and the rest from x2 onward. Right-side notches mirror x as 1 - x. A left
	/// notch takes precedence over a right notch on the same edge.
	/// </summary>
	void BuildMesh() {
		MeshFilter f = GetComponent<MeshFilter>();
		if (mesh == null) {
			mesh = new Mesh();
		}
		f.sharedMesh = mesh;
		triangles = new List<int>();
		vertices = new List<Vector3>();
		uvs = new List<Vector2>();

		if (cuts.ContainsKey(CutPos.TopLeft)) {
			float y2 = (topSeparated ? 1f - 0.1f / size.y : 1f);
			float x1 = cutsParallel[CutPos.TopLeft];
            float x2 = cuts[CutPos.TopLeft];
			AddSquare(0f, 0.5f, 0f, 1f - CutWidth / size.y, x1 / size.x, 1f - CutWidth / size.y, x1 / size.x, 0.5f);
			AddSquare(x1 / size.x, 0.5f, x1 / size.x, 1f - CutWidth / size.y, x2 / size.x, y2, x2 / size.x, 0.5f);
			AddSquare(x2 / size.x, 0.5f, x2 / size.x, y2, 1f, y2, 1f, 0.5f);
		} else if (cuts.ContainsKey(CutPos.TopRight)) {
			float y2 = (topSeparated ? 1f - 0.1f / size.y : 1f);
			float x1 = cutsParallel[CutPos.TopRight];
			float x2 = cuts[CutPos.TopRight];
			AddSquare(0, 0.5f, 0, y2, 1f - x2 / size.x, y2, 1f - x2 / size.x, 0.5f);
			AddSquare(1f - x2 / size.x, 0.5f, 1f - x2 / size.x, y2, 1f - x1 / size.x, 1f - CutWidth / size.y, 1f - x1 / size.x, 0.5f);
			AddSquare(1f - x1 / size.x, 0.5f, 1f - x1 / size.x, 1f - CutWidth / size.y, 1f, 1f - CutWidth / size.y, 1f, 0.5f);
		} else {
			AddSquare(0f, 0.5f, 0f, 1f, 1f, 1f, 1f, 0.5f);
		}

		if (cuts.ContainsKey(CutPos.BottomLeft)) {
			float y1 = (bottomSeparated ? 0f : 0.1f / size.y);
			float x1 = cutsParallel[CutPos.BottomLeft];
            float x2 = cuts[CutPos.BottomLeft];
			AddSquare(0, CutWidth / size.y, 0, 0.5f, x1 / size.x, 0.5f, x1 / size.x, CutWidth / size.y);
			AddSquare(x1 / size.x, CutWidth / size.y, x1 / size.x, 0.5f, x2 / size.x, 0.5f, x2 / size.x, y1);
			AddSquare(x2 / size.x, y1, x2 / size.x, 0.5f, 1f, 0.5f, 1f, y1);
		} else if (cuts.ContainsKey(CutPos.BottomRight)) {
			float y1 = (bottomSeparated ? 0f : 0.1f / size.y);
			float x1 = cutsParallel[CutPos.BottomRight];
			float x2 = cuts[CutPos.BottomRight];
			AddSquare(0, y1, 0, 0.5f, 1f - x2 / size.x, 0.5f, 1f - x2 / size.x, y1);
			AddSquare(1f - x2 / size.x, y1, 1f - x2 / size.x, 0.5f, 1f - x1 / size.x, 0.5f, 1f - x1 / size.x, CutWidth / size.y);
			AddSquare(1f - x1 / size.x, CutWidth / size.y, 1f - x1 / size.x, 0.5f, 1f, 0.5f, 1f, CutWidth / size.y);
		} else {
			AddSquare(0f, 0f, 0f, 0.5f, 1f, 0.5f, 1f, 0f);
		}

		// 真ん中を基準にする
		for (int i = 0; i < vertices.Count; i++) {
			vertices[i] -= size / 2;
		}

		mesh.Clear();
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
		mesh.SetTriangles(triangles, 0);
	}

	/// <summary>
	/// Takes four normalized x,y pairs, listed in the calls here as bottom-left, top-left,
	/// top-right and bottom-right. The UVs are interpolated between uv0 and uv1, and the quad is
	/// drawn as two triangles sharing its first and third corners.
	/// </summary>
	private void AddSquare(params float[] points) {
		int v = uvs.Count;
		for (int i = 0; i < points.Length; i+=2) {
			uvs.Add(new Vector2(uv0.x + points[i] * (uv1.x - uv0.x), uv0.y + points[i + 1] * (uv1.y - uv0.y)));
			vertices.Add(new Vector3(points[i]*size.x, points[i + 1]*size.y));
		}
		
		triangles.Add(v);
		triangles.Add(v + 1);
		triangles.Add(v + 2);
		triangles.Add(v);
		triangles.Add(v + 2);
		triangles.Add(v + 3);
	}
	

	void Update () {
		// Children skip cutting because their parent forwards cuts to them.
		if (parentPaper!=null) {return;}
		// 切れた時下に落ちちゃうと大変なので
		if (transform.position.y < -100) {
			Destroy(this.gameObject);
		}

		if (GameController.Instance.cut) {
			Vector3 cutPos = GameController.Instance.cutPos;
			Cut(cutPos, CutLength);
		}
	}

	/// <summary>
	/// Compared with the player's cut level in Cut; a higher value blocks cutting.
	/// </summary>
	public int cutLevel = 1;

	/// <summary>
	/// A hitFloorFreeze piece turns static when it collides with anything on the Floor layer.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision) {
		if (hitFloorFreeze==true 
		&& collision.collider.gameObject.layer==LayerMask.NameToLayer("Floor")) {
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
		}
	}
}
