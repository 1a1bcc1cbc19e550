/*
 * Animates the count-up of a claimed shape's score and the post-game scaling of the blocker spots,
 * and reaches its labels through the static instance set in Start. CountUpShapeScore schedules one
 * delayed callback per spot, and if the game is over, the last callback starts one scaling
 * coroutine for each blocker transform.
 */
using UnityEngine;
using System.Collections;

public class SSSC_GUI : MonoBehaviour {
	public static SSSC_GUI me;

	public GameObject inGameGuiRoot;
	public GameObject postGameGuiRoot;

	public UILabel inGameTimeLabel;
	public UILabel inGameScoreLabel;

	public UILabel numberFountainLabel;
	public UILabel numberFountainDescriptionLabel;
	[SerializeField] float numberFountainCountDelay = 0.3f;
	[SerializeField] float blockerColorScaleDuration = 0.5f;

	public UILabel scoreLabel;
	public UILabel timeBonusLabel;
	public UILabel highScoreLabel;

	public GameObject againButton;
	public GameObject resetHighScoreButton;


	void Start () {
		me = this;

		NewGame();
	}


	public static void NewGame () {
		me.numberFountainLabel.gameObject.SetActive(false);
		me.numberFountainDescriptionLabel.gameObject.SetActive(false);
	}


	public static void CountUpShapeScore (Vector3 shapeCenter) {
		if( !me.numberFountainLabel.gameObject.activeSelf ) {
			me.numberFountainLabel.text = string.Empty;
			me.numberFountainLabel.gameObject.SetActive(true);
			me.numberFountainDescriptionLabel.gameObject.SetActive(true);
		}

		// Copy the list so the delayed callbacks keep reading the spots captured now.
		var holdLastBlockerShapeSpotList = new System.Collections.Generic.List<Spot>(Spot.lastBlockerShapeSpotList);

		for( int c = 0; c < Spot.lastBlockerShapeSpotList.Count; c++ ) {
			// Copy per iteration, because closures that shared c would all see its final value.
			int holdIdx = c;

			// With the 0.3 default, three spots tick at 0.3, 0.6 and 0.9 seconds.
			Util.DelayFunction((c+1) * me.numberFountainCountDelay, delegate() {
				Spot s = holdLastBlockerShapeSpotList[holdIdx];
				if( s != null ) {
					s.Flash(true);
				} else {
					Debug.LogWarning("Spot is null when trying to Flash! Make this not be a problem.");
				}
				if( holdIdx == holdLastBlockerShapeSpotList.Count-1 && ShapeSlide.IsGameOver ) {
					ScaleSpotsPostGame();
				}
				// Shows n squared, matching ShapeSlide's shape score, so the third tick shows 9.
				me.numberFountainLabel.text = Mathf.Pow(holdIdx+1, 2).ToString();
			});
		}
	}


	public static void ScaleSpotsPostGame () {
		foreach( Transform t in ShapeSlide.blockerInnerColorSpotsContainer ) {
			me.StartCoroutine( ScaleSpot(t, ShapeSlide.spotScale) );
		}
		foreach( Transform t in ShapeSlide.blockerSpotsContainer ) {
			me.StartCoroutine( ScaleSpot(t, ShapeSlide.spotScale) );
		}
	}


	public static IEnumerator ScaleSpot (Transform spotTrans, Vector3 targetScale) {
		float startTime = Time.time;
		Vector3 startScale = spotTrans.localScale;
		while( spotTrans.localScale != targetScale ) {
			// Lerp clamps its factor at 1, so the scale reaches the target exactly and the loop
			// ends.
			spotTrans.localScale = Vector3.Lerp(startScale, targetScale, (Time.time-startTime)/me.blockerColorScaleDuration);
			yield return new WaitForSeconds(0.025f);
		}
	}
}
