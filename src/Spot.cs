using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spot : MonoBehaviour {
	public int colorIdx;
	public bool isDropSpot;
	public static List<Spot> lastBlockerShapeSpotList = new List<Spot>();

	[SerializeField] float flashDuration = 0.2f;

	Vector3 pressPosition;
	Transform lineGroup;
	Axis lineAxis;
	IntVector2 lineCoors;
	float lineShift;


	public void Flash (bool good) {
		renderer.material.color = good ? Color.white : Color.red;
		StartCoroutine(EndFlash());
	}

	IEnumerator EndFlash () {
		yield return new WaitForSeconds(flashDuration);
		UpdateToColorScheme();
	}


	public void UpdateToColorScheme () {
		renderer.material.color = ShapeSlide.CurrentColorScheme.colors[colorIdx];
	}


	/// <summary>
	/// Covers each claimed cell with a blocker just in front of the board and puts the claimed copy in
	/// front of it at half scale. Neither keeps a collider, so the board under them can still be dragged.
	/// </summary>
	public static void CreateBlockerShapeAndCountScore (List<Spot> shape) {
		Vector3 center = Vector3.zero;
		foreach( Spot s in shape ) {
			Transform blocker = (GameObject.Instantiate(ShapeSlide.me.spotPrefab, s.transform.position - Vector3.forward * 0.1f, Quaternion.identity) as GameObject).transform;
			blocker.renderer.material.color = ShapeSlide.me.blockerColor;
			blocker.parent = ShapeSlide.blockerSpotsContainer;
			Destroy(blocker.collider);

			s.transform.position -= Vector3.forward * 0.2f;
			s.transform.localScale = ShapeSlide.spotScale / 2f;
			s.transform.parent = ShapeSlide.blockerInnerColorSpotsContainer;
			Destroy(s.collider);
			center += s.transform.position;
		}
		lastBlockerShapeSpotList = shape;
		SSSC_GUI.CountUpShapeScore(center / shape.Count);
	}


	void OnMouseDown () {
		pressPosition = Input.mousePosition;
	}


	/// <summary>
	/// Past dragAxisSwitchMinRadiux pixels the spot's row (mostly horizontal drag) or column follows the
	/// mouse along that axis. Until the drag is dragAxisSwitchRadius pixels long the axis may still switch.
	/// </summary>
	void OnMouseDrag () {
		if( ShapeSlide.WholeBoardSliding ) { return; }

		Vector3 drag = Input.mousePosition - pressPosition;
		Axis axis = Mathf.Abs(drag.x) > Mathf.Abs(drag.y) ? Axis.x : Axis.y;
		if( drag.magnitude >= ShapeSlide.me.dragAxisSwitchMinRadiux && (!lineGroup || (axis != lineAxis && drag.magnitude < ShapeSlide.me.dragAxisSwitchRadius)) ) {
			ReleaseLine();
			lineAxis = axis;
			lineCoors = ShapeSlide.GetGridCoordinatesFromSpot(transform);
			lineGroup = new GameObject("Line Group").transform;
			foreach( Transform t in ShapeSlide.GetGridLine(lineCoors, axis) ) {
				t.parent = lineGroup;
			}
			lineShift = 0;
		}
		if( !lineGroup ) { return; }

		Vector3 moved = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Camera.main.ScreenToWorldPoint(pressPosition);
		lineGroup.position = lineAxis == Axis.x ? Vector3.right * moved.x : Vector3.up * moved.y;

		// Each time the line has moved one more spotSize, it rotates one cell in the grid.
		float offset = (lineAxis == Axis.x ? moved.x : moved.y) - lineShift;
		while( Mathf.Abs(offset) >= ShapeSlide.spotSize ) {
			int dir = offset > 0 ? 1 : -1;
			RotateLine(dir);
			lineShift += dir * ShapeSlide.spotSize;
			offset -= dir * ShapeSlide.spotSize;
		}
	}


	/// <summary>
	/// Moves every spot of the line one cell in dir; the one that wraps jumps dimensionSize to the other
	/// end, so it stays under the moving line.
	/// </summary>
	void RotateLine (int dir) {
		int n = ShapeSlide.me.dimensionSize;
		List<Transform> line = ShapeSlide.GetGridLine(lineCoors, lineAxis);
		for( int i = 0; i < n; i++ ) {
			int j = (i + dir + n) % n;
			if( j != i + dir ) {
				line[i].position -= (lineAxis == Axis.x ? Vector3.right : Vector3.up) * n * dir;
			}
			if( lineAxis == Axis.x ) {
				ShapeSlide.grid[j, lineCoors.y] = line[i];
			} else {
				ShapeSlide.grid[lineCoors.x, j] = line[i];
			}
		}
	}


	void ReleaseLine () {
		if( !lineGroup ) { return; }
		for( int i = lineGroup.childCount-1; i >= 0; i-- ) {
			lineGroup.GetChild(i).parent = ShapeSlide.boardContainer;
		}
		Destroy(lineGroup.gameObject);
		ShapeSlide.UpdatePositions();
	}


	void OnMouseUp () {
		if( lineGroup ) {
			ReleaseLine();
		} else if( (Input.mousePosition - pressPosition).magnitude < ShapeSlide.me.dragAxisSwitchMinRadiux ) {
			ShapeSlide.ClaimShape(transform);
		}
	}
}
