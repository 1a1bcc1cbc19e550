/*
 * xUnit tests that drive the game through the example's commands and check the board, the labels,
 * the buttons and the stored high score. The scene is loaded once by the static constructor, and
 * each test is preceded by a long wait and a fresh game. Helpers rewrite colour indices directly
 * to set up known boards before clicking or dragging.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests run one after another: they share the game's static state and one scene.
public class GameTests {
	static GameTests () {
		Example.LoadScene();
	}

	// Each test lets the previous one's count-ups and delays run out, then starts a new game.
	public GameTests () {
		Example.Command("wait 31");
		ShapeSlide.me.NewGame();
	}

	static SSSC_GUI Gui { get { return SSSC_GUI.me; } }
	static Spot At (int x, int y) { return ShapeSlide.grid[x, y].GetComponent<Spot>(); }

	/// <summary>
	/// Only colorIdx changes; the renderers keep their old colours.
	/// </summary>
	static void Paint (System.Func<int, int, int> colorIdx) {
		for( int x = 0; x < 10; x++ ) {
			for( int y = 0; y < 10; y++ ) { At(x, y).colorIdx = colorIdx(x, y); }
		}
	}

	/// <summary>
	/// Adjacent cells always differ, so a click on this board claims one spot.
	/// </summary>
	static void Checkerboard () { Paint((x, y) => (x + y) % 2); }

	/// <summary>
	/// With all indices equal the click claims the whole board as one shape.
	/// </summary>
	static void FillBoard () {
		Paint((x, y) => 0);
		Example.Command("click 0 0");
	}

	[Fact]
	public void NewGameDealsABoardAndShowsTheInGameHud () {
		Assert.All(ShapeSlide.grid.Cast<Transform>(), t => Assert.Equal(ShapeSlide.CurrentColorScheme.colors[t.GetComponent<Spot>().colorIdx], t.renderer.material.color));
		Assert.True(Gui.inGameGuiRoot.activeSelf);
		Assert.False(Gui.postGameGuiRoot.activeSelf || Gui.againButton.activeSelf || Gui.resetHighScoreButton.activeSelf || Gui.numberFountainLabel.gameObject.activeSelf);
	}

	[Fact]
	public void HudShowsTimeAndScore () {
		Example.Command("wait 2.5");
		Assert.Equal("Time: 2", Gui.inGameTimeLabel.text);
		Assert.Equal("Total Score: 0", Gui.inGameScoreLabel.text);
	}

	[Fact]
	public void ClickClaimsTheFourNeighbourShapeAndCountsItUp () {
		Checkerboard();
		// Three spots in a row form the shape, which is expected to score 9, against 1 for a
		// single spot.
		At(0, 0).colorIdx = At(1, 0).colorIdx = At(2, 0).colorIdx = 2;
		At(3, 1).colorIdx = 2;	// diagonal to (2, 0): not in the shape
		Transform claimed = ShapeSlide.grid[1, 0];
		Example.Command("click 1 0");
		Assert.Equal("Total Score: 9", Gui.inGameScoreLabel.text);
		// The claimed spot leaves the grid and a new spot takes its cell.
		Assert.NotSame(claimed, ShapeSlide.grid[1, 0]);
		Assert.Equal(3, ShapeSlide.blockerSpotsContainer.childCount);
		Assert.All(ShapeSlide.blockerInnerColorSpotsContainer.Cast<Transform>(), t => Assert.Equal(ShapeSlide.spotScale / 2f, t.localScale));
		Example.Command("wait 1");
		Assert.Equal("9", Gui.numberFountainLabel.text);
	}

	[Fact]
	public void ShapeTouchingAFilledCellIsDeniedAndOnlyTheOverlapFlashes () {
		Checkerboard();
		// Claims the single spot at (0, 0), which leaves a blocker there.
		Example.Command("click 0 0");
		Checkerboard();
		At(0, 1).colorIdx = 0;
		Transform denied = ShapeSlide.grid[0, 1];
		Color deniedColor = denied.renderer.material.color;
		// The shape (0, 0) and (0, 1) touches the filled cell, so it is refused and the score
		// stays at 1.
		Example.Command("click 0 1");
		Assert.Equal("Total Score: 1", Gui.inGameScoreLabel.text);
		Assert.Same(denied, ShapeSlide.grid[0, 1]);
		// The red flash lasts flashDuration, and the click ends only about two frames after the
		// release, so the flash is still visible here.
		Assert.Equal(Color.red, ShapeSlide.grid[0, 0].renderer.material.color);
		Assert.Equal(deniedColor, denied.renderer.material.color);
	}

	[Fact]
	public void ShortDragIsAClick () {
		Checkerboard();
		// Under the drag threshold, so the release claims a spot as a click would.
		Example.Command("drag 0 0 0.4 0");
		Assert.Equal("Total Score: 1", Gui.inGameScoreLabel.text);
	}

	[Fact]
	public void DragSlidesARowThenAColumn () {
		Transform[] row = ShapeSlide.GetGridLine(new IntVector2(0, 3), Axis.x).ToArray();
		Example.Command("drag 0 3 2 0");
		// After a drag of two spots right, the old cells 8 and 9 of row 3 now lead the row.
		Assert.True(row.Skip(8).Concat(row.Take(8)).SequenceEqual(ShapeSlide.GetGridLine(new IntVector2(0, 3), Axis.x)));
		Assert.Equal(new Vector3(-10, -2, 0), ShapeSlide.grid[0, 3].position);
		Transform[] column = ShapeSlide.GetGridLine(new IntVector2(4, 0), Axis.y).ToArray();
		Example.Command("drag 4 0 0 -1");
		// After a drag of one spot down, the old cell 1 of column 4 is now cell 0; dragging claims
		// nothing, so the score stays 0.
		Assert.True(column.Skip(1).Concat(column.Take(1)).SequenceEqual(ShapeSlide.GetGridLine(new IntVector2(4, 0), Axis.y)));
		Assert.Equal("Total Score: 0", Gui.inGameScoreLabel.text);
	}

	[Fact]
	public void FakeButtonSlidesTheWholeBoard () {
		Transform[] before = ShapeSlide.grid.Cast<Transform>().ToArray();
		Example.Command("board 2 0");
		for( int y = 0; y < 10; y++ ) {
			// Cast walks the grid x-major, so before[9 * 10 + y] was grid[9, y] and has wrapped
			// round to column 0.
			Assert.Same(before[9 * 10 + y], ShapeSlide.grid[0, y]);
			Assert.Same(before[y], ShapeSlide.grid[1, y]);
		}
		Assert.Equal(new Vector3(-10, -5, 0), ShapeSlide.grid[0, 0].position);
	}

	[Fact]
	public void FullBoardEndsTheGameWithBonusHighScoreButtonsAndGrownSpots () {
		ShapeSlide.me.ResetHighScore();
		FillBoard();
		Assert.True(Gui.postGameGuiRoot.activeSelf);
		// The score is 10000 from the full board plus the 59 time bonus.
		Assert.Equal("Score: 10059", Gui.scoreLabel.text);
		Assert.Equal("Time Bonus: 59", Gui.timeBonusLabel.text);
		Assert.Equal("High Score: 10059", Gui.highScoreLabel.text);
		Assert.Equal(10059, PlayerPrefs.GetInt(PlayerPrefsKeys.highScore));
		Assert.False(Gui.againButton.activeSelf);
		// The buttons appear only after a delay, and the wait of 30.5 more seconds lets the
		// claimed spots grow back to full scale.
		Example.Command("wait 1");
		Assert.True(Gui.againButton.activeSelf && Gui.resetHighScoreButton.activeSelf);
		Example.Command("wait 30.5");
		Assert.All(ShapeSlide.blockerInnerColorSpotsContainer.Cast<Transform>(), t => Assert.Equal(ShapeSlide.spotScale, t.localScale));
	}

	[Fact]
	public void AgainKeepsTheHighScoreThatALateLowerScoreDoesNotBeat () {
		ShapeSlide.me.ResetHighScore();
		FillBoard();
		Example.Command("wait 1");
		Example.Command("again");
		Assert.True(Gui.inGameGuiRoot.activeSelf);
		Assert.False(Gui.againButton.activeSelf);
		Assert.Equal("Total Score: 0", Gui.inGameScoreLabel.text);
		// Waiting past the game's time leaves no bonus, so the second full board gives 10000,
		// which does not beat 10059.
		Example.Command("wait 61");
		FillBoard();
		Assert.Equal("Time Bonus: 0", Gui.timeBonusLabel.text);
		Assert.Equal("High Score: 10059", Gui.highScoreLabel.text);
		Assert.Equal(10059, PlayerPrefs.GetInt(PlayerPrefsKeys.highScore));
	}

	[Fact]
	public void ResetHighScoreButtonClearsIt () {
		FillBoard();
		Example.Command("wait 1");
		// The wait of one second showed the button, which the command needs before it acts.
		Example.Command("resethigh");
		Assert.Equal("High Score: 0", Gui.highScoreLabel.text);
		Assert.False(PlayerPrefs.HasKey(PlayerPrefsKeys.highScore));
	}

	[Fact]
	public void SchemeRecoloursTheBoardAndWraps () {
		ColorSwatch first = ShapeSlide.CurrentColorScheme;
		Example.Command("scheme");
		Assert.NotSame(first, ShapeSlide.CurrentColorScheme);
		Assert.All(ShapeSlide.grid.Cast<Transform>(), t => Assert.Equal(ShapeSlide.CurrentColorScheme.colors[t.GetComponent<Spot>().colorIdx], t.renderer.material.color));
		// Only two schemes are built, so a second press wraps back to the first.
		Example.Command("scheme");
		Assert.Same(first, ShapeSlide.CurrentColorScheme);
	}
}
