/*
 * Runs the board, a square grid of coloured spot transforms, alongside a second board of booleans
 * that records claimed cells, plus the score and timer. ClaimShape flood-fills the spot's
 * same-colour region and rejects it if any cell is already claimed. Otherwise it marks those
 * cells, moves the spots to the second-board container, refills the grid with random spots and
 * adds the squared size to the score. Once every cell is claimed the game ends. While
 * FakeButton.fakeButton is true, Update drags the whole board and wraps rows and columns within
 * the grid array.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeSlide : MonoBehaviour {

	public const float spotSize = 1f;
	static GameState gameState = GameState.InGame;

	public static ShapeSlide me;

	public GameObject spotPrefab;
	public int dimensionSize = 10;
	public ColorSwatch[] colorSchemes;
	public Color blockerColor = Color.black;
	public int groupColX;
	public int gameParTime = 60;

	/// <summary>
	/// grid[x,y] is the spot shown at column x, row y. ClaimShape replaces entries and Update's
	/// drag permutes them, so the array defines position.
	/// </summary>
	public static Transform[,] grid;
	public static Transform boardContainer;
	public static Transform blockerSpotsContainer;
	public static Transform blockerInnerColorSpotsContainer;
	public static Vector3 spotScale;
	/// <summary>
	/// Holds every spot made by CreateSpot and is used for recolouring. Claimed spots stay in it
	/// after leaving the grid.
	/// </summary>
	static List<Spot> allSpots = new List<Spot>();

	static int score;
	static int highScore;
	static bool newHighScore;
	static float gameStartTime;
	static Transform heldShape;


	static Transform secondBoardContainer;
	static Transform secondBoardShapesContainer;
	static Transform groupsContainer;
	/// <summary>
	/// True where a cell's region has been claimed. Its indices line up with grid, so each cell can
	/// be claimed once per game.
	/// </summary>
	static bool[,] secondBoardGrid;


	public int boardX = -5;
	public int secondBoardX = 5;

	static int selectedColorScheme = 0;
	public static ColorSwatch CurrentColorScheme {
		get { return me.colorSchemes[selectedColorScheme]; }
	}

	static Transform wholeBoardSlideGroup;
	static Vector3 wholeBoardSlideOffset;
	static Vector3 startWholeBoardDragPos;
	public float dragAxisSwitchRadius = 50f;
	public float dragAxisSwitchMinRadiux = 25f;

	public static bool WholeBoardSliding {
		get { return wholeBoardSlideGroup != null; }
	}

	public static bool IsGameOver {
		get { return gameState == GameState.PostGame; }
	}

	[SerializeField] float postGameButtonDelay = 1f;
	static GUILayoutOption[] buttonSize = new GUILayoutOption[] {GUILayout.Width(100), GUILayout.Height(50)};
	static int timeBonus;

	/// <summary>
	/// Turns the level of FakeButton.fakeButton into press, hold and release steps in Update.
	/// </summary>
	static bool fakeButtonHandled = false;



	void Start () {
		me = this;

		// Only the prefab's x scale is read and applied to all three axes. SSSC_GUI scales blocker
		// spots back to this value.
		spotScale = Vector3.one * spotPrefab.transform.localScale.x;

		grid = new Transform[dimensionSize, dimensionSize];

		if( PlayerPrefs.HasKey(PlayerPrefsKeys.highScore) ) {
			highScore = PlayerPrefs.GetInt(PlayerPrefsKeys.highScore);
		}

		NewGame();
	}


	/// <summary>
	/// ResetEverything must destroy the old containers before CreateBoards builds new ones, and
	/// UpdatePositions needs the filled grid.
	/// </summary>
	public void NewGame () {
		gameState = GameState.InGame;
		ResetEverything();
		CreateBoards();
		UpdatePositions();
		SSSC_GUI.NewGame();
	}


	void ResetEverything () {
		gameStartTime = Time.time;
		newHighScore = false;
		score = 0;
		timeBonus = 0;

		secondBoardGrid = new bool[dimensionSize, dimensionSize];

		allSpots = new List<Spot>();

		if( boardContainer ) { Destroy(boardContainer.gameObject); }
		if( secondBoardContainer ) { Destroy(secondBoardContainer.gameObject); }
		if( groupsContainer ) { Destroy(groupsContainer.gameObject); }
		if( secondBoardShapesContainer ) { Destroy(secondBoardShapesContainer.gameObject); }
		if( blockerSpotsContainer ) { Destroy(blockerSpotsContainer.gameObject); }
		if( blockerInnerColorSpotsContainer ) { Destroy(blockerInnerColorSpotsContainer.gameObject); }

		groupsContainer = new GameObject("Groups Container").transform;
		secondBoardShapesContainer = new GameObject("Second Board Shapes Container").transform;
		blockerSpotsContainer = new GameObject("Blocker blocks container").transform;
		blockerInnerColorSpotsContainer = new GameObject("Blocker inner color spots container").transform;

		SSSC_GUI.me.inGameGuiRoot.SetActive(true);
		SSSC_GUI.me.postGameGuiRoot.SetActive(false);
		SSSC_GUI.me.againButton.SetActive(false);
		SSSC_GUI.me.resetHighScoreButton.SetActive(false);
	}


	void CreateBoards () {
		// CreateSpot parents new spots to boardContainer, so the container must exist first.
		boardContainer = new GameObject("Board Container").transform;
		for( int x = 0; x < dimensionSize; x++ ) {
			for( int y = 0; y < dimensionSize; y++ ) {
				grid[x,y] = CreateSpot();
			}
		}

		secondBoardContainer = new GameObject("Second Board Container").transform;
		for( int x = 0; x < dimensionSize; x++ ) {
			for( int y = 0; y < dimensionSize; y++ ) {
				// For dimensionSize 10 and secondBoardX 5, x - 5 + 5 puts drop spots at x 0 to 9.
				Transform t = (GameObject.Instantiate(spotPrefab, new Vector3(x - dimensionSize/2 + secondBoardX, y - dimensionSize/2, 0), Quaternion.identity) as GameObject).transform;
				t.name = string.Format("DropSpot at {0}, {1}", x, y);
				t.parent = secondBoardContainer;
				t.GetComponent<Spot>().isDropSpot = true;
			}
		}
		// Moves the second board 1000 units along z, away from the main board's z 0 plane.
		secondBoardContainer.position = Vector3.forward * 1000f;
	}


	static void GameOver () {
		gameState = GameState.PostGame;

		// The comparison is strict, so tying the high score plays the no-new-high-score sound.
		if( score > highScore ) {
			highScore = score;
			newHighScore = true;
			PlayerPrefs.SetInt(PlayerPrefsKeys.highScore, highScore);
			PlayerPrefs.Save();
			AudioController.me.gameOverNewHighScore.Play();
		} else {
			AudioController.me.gameOverNoNewHighScore.Play();
		}

		me.UpdateGui();

		Util.DelayFunction(me.postGameButtonDelay, delegate() {
			me.DisplayPostGameButtons();
		});
	}


	Transform CreateSpot () {
		Transform t = (GameObject.Instantiate(spotPrefab) as GameObject).transform;
		// The integer Random.Range excludes its upper bound, giving an index from 0 to
		// colors.Length-1.
		int colorIdx = Random.Range(0, CurrentColorScheme.colors.Length);
		t.renderer.material.color = CurrentColorScheme.colors[colorIdx];
		t.name = colorIdx + "";
		Spot s = t.gameObject.GetComponent<Spot>();
		s.colorIdx = colorIdx;
		t.parent = boardContainer;
		allSpots.Add(s);
		return t;
	}


	public static void UpdatePositions () {
		for( int x = 0; x < me.dimensionSize; x++ ) {
			for( int y = 0; y < me.dimensionSize; y++ ) {
				// With dimensionSize 10 and boardX -5, x spans -10 to -1 and y spans -5 to 4.
				grid[x,y].position = new Vector3(x - me.dimensionSize/2 + me.boardX, y - me.dimensionSize/2, 0);
			}
		}
	}


	public static void ClaimShape (Transform t) {
		IntVector2 coor = GetGridCoordinatesFromSpot(t);
		// A transform that is not in grid, such as an already claimed spot, yields NullVector2.
		if( coor == Util.NullVector2 ) {
			Debug.LogError("NULL?");
			return;
		}

		var shape = new List<IntVector2>();
		SpreadShape_R(coor.x, coor.y, grid[coor.x, coor.y].GetComponent<Spot>().colorIdx, shape);

		bool overlapsFilledCell = false;
		List<Spot> overlappingSpots = new List<Spot>();
		foreach( IntVector2 cell in shape ) {
			if( secondBoardGrid[cell.x, cell.y] ) {
				overlappingSpots.Add(grid[cell.x, cell.y].GetComponent<Spot>());
				overlapsFilledCell = true;
			}
		}
		// One claimed cell rejects the whole region, and only the clashing spots flash.
		if( overlapsFilledCell ) {
			AudioController.me.shapeDenied.Play();
			foreach( Spot s in overlappingSpots ) {
				s.Flash(false);
			}
			return;
		}

		var claimedSpotCopies = new List<Spot>();

		for( int i = 0; i < shape.Count; i++ ) {
			int x = shape[i].x;
			int y = shape[i].y;
			secondBoardGrid[x,y] = true;
			Transform spotToMove = grid[x,y];
			// The copy is cloned before the original moves, so it keeps the grid position.
			claimedSpotCopies.Add(GameObject.Instantiate(spotToMove.GetComponent<Spot>()) as Spot);
			spotToMove.position = GetPositionFromSecondBoardCoordinates(x, y);
			spotToMove.parent = secondBoardShapesContainer;
			Destroy(spotToMove.collider);
			// Added after the second-board position at z -1, this puts the spot at z 999, beside
			// the drop spots at 1000.
			spotToMove.position += Vector3.forward * 1000f;
			// Refilling keeps claimed spots out of grid, and UpdatePositions below places the new
			// ones.
			grid[x,y] = me.CreateSpot();
		}

		Spot.CreateBlockerShapeAndCountScore(claimedSpotCopies);

		// A 5-spot shape scores 25, while five single-spot shapes score 5.
		score += GetScoreForShape(shape.Count);

		// Runs after the score is added, so GameOver compares the full score with the high score.
		WinIfSecondBoardFull();

		UpdatePositions();

		AudioController.me.shapeCollected.Play();
	}


	/// <summary>
	/// Recursive depth-first fill over same-colour 4-neighbours, where visited is both the guard
	/// and the result. Because Contains scans linearly, an n-cell region costs about n squared
	/// checks.
	/// </summary>
	static void SpreadShape_R (int x, int y, int colorIdx, List<IntVector2> visited) {
		visited.Add(new IntVector2(x, y));

		for( int offset = -1; offset <= 1; offset += 2 ) {
			if( x + offset < 0 || x + offset >= me.dimensionSize ) { continue; }
			if( !visited.Contains(new IntVector2(x+offset, y)) && grid[x+offset,y].GetComponent<Spot>().colorIdx == colorIdx ){
				SpreadShape_R(x+offset, y, colorIdx, visited);
			}
		}


		for( int offset = -1; offset <= 1; offset += 2 ) {
			if( y + offset < 0 || y + offset >= me.dimensionSize ) { continue; }
			if( !visited.Contains(new IntVector2(x, y+offset)) && grid[x,y+offset].GetComponent<Spot>().colorIdx == colorIdx ){
				SpreadShape_R(x, y+offset, colorIdx, visited);
			}
		}
	}


	static void WinIfSecondBoardFull () {
		bool emptyCellFound = false;
		for( int x = 0; x < me.dimensionSize; x++ ) {
			for( int y = 0; y < me.dimensionSize; y++ ) {
				if( !secondBoardGrid[x,y] ) {
					emptyCellFound = true;
				}
			}
		}

		if( !emptyCellFound ) {
			// With par 60, finishing at 42.7 seconds gives (int)17.3, which is 17. Finishing after
			// 60 seconds gives 0.
			timeBonus = Mathf.Clamp((int)(me.gameParTime - (Time.time - gameStartTime)), 0, me.gameParTime);
			score += timeBonus;
			GameOver();
		}
	}


	static int GetScoreForShape (int nSpotsInShape) {
		return (int) Mathf.Pow(nSpotsInShape, 2);
	}


	/// <summary>
	/// Searches the array, so the result follows its current permutation.
	/// </summary>
	public static IntVector2 GetGridCoordinatesFromSpot (Transform spotTrans) {
		for( int x = 0; x < me.dimensionSize; x++ ) {
			for( int y = 0; y < me.dimensionSize; y++ ) {
				if( grid[x,y] == spotTrans ) {
					return new IntVector2(x,y);
				}
			}
		}
		return Util.NullVector2;
	}


	IntVector2 GetRoundedSecondBoardCoordinates (float x, float y) {
		return new IntVector2(Mathf.RoundToInt(x) + dimensionSize/2 - secondBoardX, Mathf.RoundToInt(y) + dimensionSize/2);
	}

	/// <summary>
	/// Uses the same x,y layout as CreateBoards' drop spots, at z -1 before ClaimShape adds 1000.
	/// </summary>
	static Vector3 GetPositionFromSecondBoardCoordinates (int x, int y) {
		return new Vector3(me.secondBoardX + x - me.dimensionSize/2, me.dimensionSize/-2 + y, -1f);
	}


	public static List<Transform> GetGridLine (IntVector2 coors, Axis axis) {
		List<Transform> line= new List<Transform>();

		// Out-of-range coordinates return an empty list instead of throwing.
		if( coors.x >= 0 && coors.x < me.dimensionSize && coors.y >= 0 && coors.y < me.dimensionSize ) {
			for( int i = 0; i < me.dimensionSize; i++ ) {
				// Axis.x returns row coors.y, and any other axis returns column coors.x.
				line.Add(grid[(axis == Axis.x ? i : coors.x), (axis == Axis.x ? coors.y : i)]);
			}
		}

		return line;
	}


	public void IncrementColorScheme () {
		selectedColorScheme++;
		if( selectedColorScheme >= colorSchemes.Length ) {
			selectedColorScheme = 0;
		}

		foreach( Spot s in allSpots ) {
			s.UpdateToColorScheme();
		}
	}


	void UpdateGui () {
		switch( gameState ) {
			case GameState.InGame:
				if( !SSSC_GUI.me.inGameGuiRoot.activeSelf ) {
					SSSC_GUI.me.inGameGuiRoot.SetActive(true);
					SSSC_GUI.me.postGameGuiRoot.SetActive(false);
				}
				SSSC_GUI.me.inGameTimeLabel.text = "Time: " + (int)(Time.time - gameStartTime);
				SSSC_GUI.me.inGameScoreLabel.text = "Total Score: " + score;
			break;
			case GameState.PostGame:
				if( !SSSC_GUI.me.postGameGuiRoot.activeSelf ) {
					SSSC_GUI.me.inGameGuiRoot.SetActive(false);
					SSSC_GUI.me.postGameGuiRoot.SetActive(true);
				}
				SSSC_GUI.me.scoreLabel.text = "Score: " + score;
				SSSC_GUI.me.timeBonusLabel.text = "Time Bonus: " + timeBonus;
				SSSC_GUI.me.highScoreLabel.text = "High Score: " + highScore;
			break;
		}
	}


	void DisplayPostGameButtons () {
		SSSC_GUI.me.againButton.SetActive(true);
		SSSC_GUI.me.resetHighScoreButton.SetActive(true);
	}


	public void ResetHighScore () {
		PlayerPrefs.DeleteKey(PlayerPrefsKeys.highScore);
		// The in-memory value is zeroed too, so the next GameOver compares against 0.
		highScore = 0;
		UpdateGui();
	}


	void Update () {
		if( gameState == GameState.InGame ) {
			UpdateGui();

			// On the first frame of a press, group the board's spots under a temporary parent and
			// keep the cursor offset so the board doesn't jump.
			if( FakeButton.fakeButton && !fakeButtonHandled ) {
				wholeBoardSlideGroup = Util.CreateGroup(boardContainer);
				wholeBoardSlideOffset = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward) - wholeBoardSlideGroup.position;
				startWholeBoardDragPos = wholeBoardSlideGroup.position;
				fakeButtonHandled = true;
			} else if( FakeButton.fakeButton ) {
				wholeBoardSlideGroup.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward) - wholeBoardSlideOffset;

				// Once the drag passes one spot, each row shifts one cell in the array and the
				// wrapped spot moves dimensionSize units to the other edge. With size 10, dragging
				// right makes grid[9,y] into grid[0,y], 10 units left.
				if( Mathf.Abs((wholeBoardSlideGroup.position - startWholeBoardDragPos).x) > spotSize ) {	// sliding along X
					for( int y = 0; y < dimensionSize; y++ ) {
						if( (wholeBoardSlideGroup.position - startWholeBoardDragPos).x > 0 ) {	// dragging to right
							Transform temp = grid[dimensionSize-1,y];
							grid[dimensionSize-1,y].position -= Vector3.right * dimensionSize;
							for( int x = dimensionSize-2; x >= 0; x-- ) {
								grid[x+1,y] = grid[x,y];
							}
							grid[0,y] = temp;
						} else {																// dragging to left
							Transform temp = grid[0,y];
							grid[0,y].position += Vector3.right * dimensionSize;
							for( int x = 1; x < dimensionSize; x++ ) {
								grid[x-1,y] = grid[x,y];
							}
							grid[dimensionSize-1,y] = temp;
						}
					}
					// Resetting the X reference means another full spot of drag is needed before
					// the next wrap.
					startWholeBoardDragPos = new Vector3(wholeBoardSlideGroup.position.x, startWholeBoardDragPos.y, 0);
				}

				if( Mathf.Abs((wholeBoardSlideGroup.position - startWholeBoardDragPos).y) > spotSize ) {	// sliding along Y
					for( int x = 0; x < dimensionSize; x++ ) {
						if( (wholeBoardSlideGroup.position - startWholeBoardDragPos).y > 0 ) {	// dragging up
							Transform temp = grid[x,dimensionSize-1];
							grid[x,dimensionSize-1].position -= Vector3.up * dimensionSize;
							for( int y = dimensionSize-2; y >= 0; y-- ) {
								grid[x,y+1] = grid[x,y];
							}
							grid[x,0] = temp;
						} else {																// dragging down
							Transform temp = grid[x,0];
							grid[x,0].position += Vector3.up * dimensionSize;
							for( int y = 1; y < dimensionSize; y++ ) {
								grid[x,y-1] = grid[x,y];
							}
							grid[x,dimensionSize-1] = temp;
						}
					}
					startWholeBoardDragPos = new Vector3(startWholeBoardDragPos.x, wholeBoardSlideGroup.position.y, 0);
				}
			} else if( !FakeButton.fakeButton && fakeButtonHandled ) {
				// Reparent in reverse order because each move removes a child from the group.
				// UpdatePositions then snaps every spot to its cell.
				for( int i = wholeBoardSlideGroup.childCount-1; i >= 0; i-- ) {
					wholeBoardSlideGroup.GetChild(i).parent = boardContainer;
				}
				Destroy(wholeBoardSlideGroup.gameObject);
				UpdatePositions();
				fakeButtonHandled = false;
			}
		}
	}
}



[System.Serializable]
public class ColorSwatch {
	public string name;
	public Color[] colors = new Color[6];
}
