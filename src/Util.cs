using UnityEngine;
using System.Collections;

public enum GameState {InGame, PostGame}

public enum Axis {x, y}

public static class PlayerPrefsKeys {
	public const string highScore = "highScore";
}

public struct IntVector2 {
	public int x;
	public int y;

	public IntVector2 (int x, int y) {
		this.x = x;
		this.y = y;
	}

	public static bool operator == (IntVector2 a, IntVector2 b) {
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator != (IntVector2 a, IntVector2 b) {
		return !(a == b);
	}

	// Equals lets List.Contains find a cell by its coordinates.
	public override bool Equals (object o) {
		return o is IntVector2 && this == (IntVector2)o;
	}

	public override int GetHashCode () {
		return x * 31 + y;
	}
}

public static class Util {
	public static readonly IntVector2 NullVector2 = new IntVector2(-1, -1);


	/// <summary>
	/// Calls function after delay seconds, as a coroutine on ShapeSlide.me.
	/// </summary>
	public static void DelayFunction (float delay, System.Action function) {
		ShapeSlide.me.StartCoroutine(DelayFunction_C(delay, function));
	}

	static IEnumerator DelayFunction_C (float delay, System.Action function) {
		yield return new WaitForSeconds(delay);
		function();
	}


	/// <summary>
	/// Moves all children of parent into a new group object at the origin, so they can be moved as one.
	/// </summary>
	public static Transform CreateGroup (Transform parent) {
		Transform group = new GameObject("Group").transform;
		for( int i = parent.childCount-1; i >= 0; i-- ) {
			parent.GetChild(i).parent = group;
		}
		return group;
	}
}
