/*
 * Holds the game's four sound sources and publishes itself as me once Start runs.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
	public static AudioController me;

	public AudioSource shapeDenied;
	public AudioSource shapeCollected;
	public AudioSource gameOverNewHighScore;
	public AudioSource gameOverNoNewHighScore;


	void Start () {
		me = this;
	}
}
