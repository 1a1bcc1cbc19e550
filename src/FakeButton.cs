using UnityEngine;

/// <summary>
/// Held down, it lets ShapeSlide.Update slide the whole board with the mouse.
/// </summary>
public class FakeButton : MonoBehaviour {
	public static bool fakeButton;


	void OnMouseDown () {
		fakeButton = true;
	}


	void OnMouseUp () {
		fakeButton = false;
	}
}
