// Plays Unity's part: builds the scene in code, as the Unity scene would hold it, runs the engine
// stand-in's frames for commands typed one a line, and prints the board, the labels and the buttons.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example {
	/// <summary>
	/// One simulated frame lasts 1/32 second, so "wait 1" advances about 32 frames and timers in
	/// the game see steady steps.
	/// </summary>
	const float frameTime = 1 / 32f;
	/// <summary>
	/// Kept so the "board" command can press at its position.
	/// </summary>
	static Transform fakeButton;

	// SSSC_GUI and AudioController come before ShapeSlide, as the script execution order would be set.
	public static void LoadScene () {
		// Each child is made with Child, so activeInHierarchy follows the In Game and Post Game
		// roots when the game switches them on or off.
		SSSC_GUI gui = new GameObject("GUI").AddComponent<SSSC_GUI>();
		gui.inGameGuiRoot = Child(gui.gameObject, "In Game");
		gui.postGameGuiRoot = Child(gui.gameObject, "Post Game");
		gui.inGameTimeLabel = Child(gui.inGameGuiRoot, "Time").AddComponent<UILabel>();
		gui.inGameScoreLabel = Child(gui.inGameGuiRoot, "Total Score").AddComponent<UILabel>();
		gui.numberFountainDescriptionLabel = Child(gui.gameObject, "Shape Score Description").AddComponent<UILabel>();
		gui.numberFountainDescriptionLabel.text = "Shape Score";
		gui.numberFountainLabel = Child(gui.gameObject, "Shape Score").AddComponent<UILabel>();
		gui.scoreLabel = Child(gui.postGameGuiRoot, "Score").AddComponent<UILabel>();
		gui.timeBonusLabel = Child(gui.postGameGuiRoot, "Time Bonus").AddComponent<UILabel>();
		gui.highScoreLabel = Child(gui.postGameGuiRoot, "High Score").AddComponent<UILabel>();
		gui.againButton = Child(gui.gameObject, "Again");
		gui.resetHighScoreButton = Child(gui.gameObject, "Reset High Score");

		AudioController audio = new GameObject("Audio").AddComponent<AudioController>();
		audio.shapeDenied = Child(audio.gameObject, "shapeDenied").AddComponent<AudioSource>();
		audio.shapeCollected = Child(audio.gameObject, "shapeCollected").AddComponent<AudioSource>();
		audio.gameOverNewHighScore = Child(audio.gameObject, "gameOverNewHighScore").AddComponent<AudioSource>();
		audio.gameOverNoNewHighScore = Child(audio.gameObject, "gameOverNoNewHighScore").AddComponent<AudioSource>();

		GameObject spotPrefab = new GameObject("Spot");
		spotPrefab.AddComponent<Renderer>();
		spotPrefab.AddComponent<Collider>();
		spotPrefab.AddComponent<Spot>();
		spotPrefab.transform.localScale = Vector3.one * 0.9f;
		// The prefab stays inactive, so it never gets Start or Update and UnderMouse skips its
		// collider; Instantiate makes each copy active.
		spotPrefab.SetActive(false);

		ShapeSlide game = new GameObject("Game").AddComponent<ShapeSlide>();
		game.spotPrefab = spotPrefab;
		game.colorSchemes = new ColorSwatch[] {
			new ColorSwatch { name = "Bright", colors = new Color[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(1, 0, 1), new Color(0, 1, 1) } },
			new ColorSwatch { name = "Pastel", colors = new Color[] { new Color(1, .6f, .6f), new Color(.6f, 1, .6f), new Color(.6f, .6f, 1), new Color(1, 1, .6f), new Color(1, .6f, 1), new Color(.6f, 1, 1) } },
		};

		fakeButton = new GameObject("Fake Button").transform;
		fakeButton.gameObject.AddComponent<Collider>();
		fakeButton.gameObject.AddComponent<FakeButton>();
		// Placed left of the board, whose column 0 lies at x -10 in the tests, so a press here
		// hits this collider and not a spot.
		fakeButton.position = new Vector3(-11.5f, 0, 0);

		// The first frame calls Start on every active behaviour in the order the components were
		// added, which is why the objects above are created in this order.
		Host.Frame(frameTime);
	}

	static GameObject Child (GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}


	/// <summary>
	/// The first word picks the action and every later word must parse as an invariant-culture
	/// number, or Main reports the line as unknown; for example "drag 0 3 2 0" presses on grid[0,
	/// 3] and moves two spots right.
	/// </summary>
	public static void Command (string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		switch( words[0] ) {
			// The casts truncate, so "click 1.7 0" presses grid[1, 0]; an index outside the grid
			// throws IndexOutOfRangeException, as does a missing number.
			case "click": Drag(ShapeSlide.grid[(int)n[0], (int)n[1]].position, 0, 0); break;
			case "drag": Drag(ShapeSlide.grid[(int)n[0], (int)n[1]].position, n[2], n[3]); break;
			case "board": Drag(fakeButton.position, n[0], n[1]); break;
			// Frames run until Time.time reaches the end, so "wait 2.5" runs about 80 frames.
			case "wait": for( float end = Time.time + n[0]; Time.time < end; ) { Host.Frame(frameTime); } break;
			// Only acts while the button is shown, as a real press on a hidden button would do
			// nothing.
			case "again": if( SSSC_GUI.me.againButton.activeInHierarchy ) { ShapeSlide.me.NewGame(); } break;
			case "resethigh": if( SSSC_GUI.me.resetHighScoreButton.activeInHierarchy ) { ShapeSlide.me.ResetHighScore(); } break;
			case "scheme": ShapeSlide.me.IncrementColorScheme(); break;
			default: Console.WriteLine("unknown: " + line); break;
		}
		// One more frame after every command lets the game react to it before Print reads the
		// state.
		Host.Frame(frameTime);
	}

	// Presses at world, moves the mouse by dx, dy spots at most 10 pixels a frame, and releases.
	static void Drag (Vector3 world, float dx, float dy) {
		// The offset is in spots, scaled by spotSize into world units and then into pixels by the
		// camera.
		Vector3 to = Camera.main.WorldToScreenPoint(world + new Vector3(dx, dy, 0) * ShapeSlide.spotSize);
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		// Both z values are zeroed so the loop below compares and steps only in the screen plane.
		Input.mousePosition.z = to.z = 0;
		Host.mouseHeld = true;
		// This frame sees the button newly held and sends OnMouseDown to whatever lies under the
		// mouse.
		Host.Frame(frameTime);
		while( Input.mousePosition != to ) {
			Vector3 step = to - Input.mousePosition;
			// The last step lands exactly on to so the exact comparison ends the loop; two world
			// units are 100 pixels, so they take ten frames.
			Input.mousePosition = step.magnitude <= 10 ? to : Input.mousePosition + step / step.magnitude * 10;
			Host.Frame(frameTime);
		}
		Host.mouseHeld = false;
		// The release frame sends OnMouseUp to the object that got the press.
		Host.Frame(frameTime);
	}


	static void Print () {
		var covered = new System.Collections.Generic.HashSet<(int, int)>();
		// Blockers sit in front of the spots they cover, so a cell is matched by rounded x and y
		// only.
		foreach( Transform blocker in ShapeSlide.blockerSpotsContainer ) {
			covered.Add(Cell(blocker));
		}
		// Rows print top row first, each cell as # when covered and otherwise as its colour index.
		for( int y = ShapeSlide.me.dimensionSize - 1; y >= 0; y-- ) {
			string row = "";
			for( int x = 0; x < ShapeSlide.me.dimensionSize; x++ ) {
				Transform t = ShapeSlide.grid[x, y];
				row += covered.Contains(Cell(t)) ? "#" : t.GetComponent<Spot>().colorIdx.ToString();
			}
			Console.WriteLine(row);
		}
		SSSC_GUI gui = SSSC_GUI.me;
		UILabel[] labels = { gui.inGameTimeLabel, gui.inGameScoreLabel, gui.numberFountainDescriptionLabel, gui.numberFountainLabel, gui.scoreLabel, gui.timeBonusLabel, gui.highScoreLabel };
		// Only labels whose objects are active in the hierarchy are printed.
		Console.WriteLine(string.Join(" | ", labels.Where(l => l.gameObject.activeInHierarchy).Select(l => l.text)));
		GameObject[] buttons = { gui.againButton, gui.resetHighScoreButton };
		Console.WriteLine("buttons: " + string.Join(", ", buttons.Where(b => b.activeInHierarchy).Select(b => b.name)));
	}

	static (int, int) Cell (Transform t) {
		return (Mathf.RoundToInt(t.position.x), Mathf.RoundToInt(t.position.y));
	}


	static void Main () {
		LoadScene();
		Print();
		string line;
		while( (line = Console.ReadLine()) != null ) {
			if( line.Trim() == "" ) { continue; }
			try {
				Command(line);
			} catch( Exception e ) when( e is FormatException || e is IndexOutOfRangeException ) {
				Console.WriteLine("unknown: " + line);
			}
			Print();
		}
		// Writes the stored high score to disk once input ends.
		PlayerPrefs.Save();
	}
}
