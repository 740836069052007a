using UnityEngine;

public class GameController : MonoBehaviour {
	public static GameController Instance;

	public Player player;
	public bool littleBallOk = false;
	// Whether the left mouse button is held, and the pointer's world position, read each frame.
	public bool cut;
	public Vector3 cutPos;

	void Awake() {
		Instance = this;
	}

	void Update() {
		cut = Input.GetMouseButton(0);
		cutPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}
}
