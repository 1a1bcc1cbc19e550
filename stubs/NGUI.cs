// Stand-in for NGUI's label, which can't be had here: only the text that the game writes.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";
}
