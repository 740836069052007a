using UnityEngine;

public class Player : MonoBehaviour {
	// A sheet whose cutLevel is above this refuses the cut; sheets start at 1 too.
	public int cutLevel = 1;
}
