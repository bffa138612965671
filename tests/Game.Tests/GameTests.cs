/*
 * Plays whole games on the scene GameScene.Build makes, first saving a board into PlayerPrefs
 * where a test needs one. The tests check merges and scoring, the win and game-over windows, the
 * menus, saving on quit, pause and focus loss, sound and music, ads and rating prompts, a failing
 * frame, and the text effects. A board is 16 cell levels in row order, with -1 for an empty cell.
 * From the scores here, a level L piece is worth 2 to the power L+1, so two level-0 pieces merge
 * for 4.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>The game's jobs, played on the example's scene as its start builds it.</summary>
public class GameTests : EngineTest
{
	private GameScene scene;

	/// <summary>Saves a game of these cell levels (the rest empty), then starts.</summary>
	private void Start(params int[] cells)
	{
		// A board of fewer than 16 values is padded with -1, so Start(0) saves one level-0 piece
		// in the first cell; with no values nothing is saved, and whatever game was saved earlier
		// is what loads.
		if(cells.Length > 0)
			PlayerPrefs.SetString("game", string.Join(",", cells.Concat(Enumerable.Repeat(-1, 16 - cells.Length))));
		// ShownCount is static and outlives Engine.Clear, so it is zeroed on each start.
		InterstitialAd.ShownCount = 0;
		scene = GameScene.Build();
		scene.Run(1);
	}

	/// <summary>
	/// A level of -1 is an empty cell, so this counts the pieces on the board.
	/// </summary>
	private int Pieces() { return scene.floor.cells_status.Count(level => level >= 0); }
	private bool Open(GameObject window) { return window.activeSelf; }

	[Fact]
	public void ANewGameHasTwoPiecesAndShowsTheBanner()
	{
		PlayerPrefs.SetInt("record", 96);
		Start();
		Assert.Equal(2, Pieces());
		Assert.Equal("0", scene.main.scoreText.text);
		Assert.Equal("96", scene.main.recordText.text);
		Assert.Equal("2048", scene.floor.gameMode.text);
		Assert.True(scene.main.adMob.bannerView.IsShown);
		Assert.Equal(1, scene.main.adMob.bannerView.LoadCount);
	}

	[Fact]
	public void ASwipeSlidesAndMergesEachPieceOnceAndScoresTheMerges()
	{
		Start(0, 0, 1, 1);
		scene.Swipe(new Vector2(-1, 0));
		// The first row 0, 0, 1, 1 slides left to 1, 2: each pair merges once, the new level-1
		// piece does not merge again with the other, and a spawned piece makes three in all.
		Assert.Equal(new[] { 1, 2 }, scene.floor.cells_status.Take(2));
		Assert.Equal(3, Pieces());
		// 4 and 8, times the two merges.
		Assert.Equal("24", scene.main.scoreText.text);
		Assert.Equal(2, scene.floor.blopIndicator.blopId);
		// GetFloat gives 0 for a property that was never set, so a nonzero _Cutoff shows the game
		// has set the bar.
		Assert.Equal(0.8f, scene.main.barRenderer.material.GetFloat("_Cutoff"), 4);
	}

	[Fact]
	public void ASwipeThatMovesNothingSpawnsNothing()
	{
		Start(0);
		// A lone piece in the top-left corner cannot go left or up, so these swipes must not
		// spawn; a swipe down moves it to cell 12 and spawns one.
		scene.Swipe(new Vector2(-1, 0));
		scene.Swipe(new Vector2(0, 1));
		Assert.Equal(1, Pieces());
		scene.Swipe(new Vector2(0, -1));
		Assert.Equal(0, scene.floor.cells_status[12]);
		Assert.Equal(2, Pieces());
	}

	[Fact]
	public void ReachingTheTargetSendsEveryPieceOutThroughTheDoor()
	{
		// Two level-9 pieces merge into level 10, worth 2048 by the scoring rule, which reaches
		// the default target.
		Start(9, 9);
		scene.Swipe(new Vector2(-1, 0));
		Assert.False(scene.main.door.activeSelf);
		Assert.False(Open(scene.floor.EndWin));
		Assert.Equal(2, scene.floor.exitCount);
		Vector3 door = scene.main.door.transform.position;
		scene.Run(1.55f);
		// The last piece to leave is near the end of the path, at the door.
		Assert.InRange((scene.floor.blops.First(b => b != null).transform.position - door).magnitude, 0, 1);
		scene.Run(1);
		Assert.True(Open(scene.floor.EndWin));
		Assert.Equal("New record: 2048", scene.floor.EndWin.transform.Find("winText").GetComponent<TextMesh>().text);
		// Pieces that have left are destroyed, and a destroyed Object compares equal to null.
		Assert.All(scene.floor.blops, b => Assert.True(b == null));
	}

	[Fact]
	public void AFullBoardWithNoMoveEndsTheGameUntilANewOne()
	{
		PlayerPrefs.SetInt("score", 100);
		PlayerPrefs.SetInt("record", 500);
		// Levels 0 and 1 alternate along rows and down columns, so no two neighbours match and no
		// swipe can move; the game is over at once and shows the saved score.
		Start(0, 1, 0, 1, 1, 0, 1, 0, 0, 1, 0, 1, 1, 0, 1, 0);
		Assert.True(Open(scene.floor.EndWin));
		Assert.Equal("Score: 100", scene.floor.EndWin.transform.Find("winText").GetComponent<TextMesh>().text);
		string board = scene.Board();
		// Neither a swipe nor the replay button may change a finished board or open the replay
		// window.
		scene.Swipe(new Vector2(0, 1));
		scene.Tap("replay");
		Assert.Equal(board, scene.Board());
		Assert.False(Open(scene.floor.replayWin));

		scene.Tap("winClose");
		Assert.True(Open(scene.floor.StartWin));
		scene.Tap("easy");
		Assert.Equal(2, Pieces());
		Assert.Equal("0", scene.main.scoreText.text);
	}

	[Fact]
	public void QuitPauseAndFocusLossSaveTheGameThatTheNextStartRestores()
	{
		Start(0, 0);
		scene.Swipe(new Vector2(1, 0));
		// Tapping soundOn turns sound off, as the restored SoundOn being false shows.
		scene.Tap("soundOn");
		scene.floor.rated = 1;
		string board = scene.Board();
		Input.PressKey(KeyCode.Escape);
		// One frame lets the escape key be read.
		scene.Run(GameScene.FrameTime);
		Assert.True(Engine.Quitting);

		Engine.Clear();
		Start();
		// Swiping 0, 0 to the right merged them for a score of 4; the board, score, sound setting
		// and rated value all come back from PlayerPrefs.
		Assert.Equal(board, scene.Board());
		Assert.Equal("4", scene.main.scoreText.text);
		Assert.False(scene.floor.SoundOn);
		Assert.True(scene.floor.MusicOn);
		Assert.Equal(1, scene.floor.rated);

		scene.Tap("musicOn");
		// Music is stored as "1" when off and "0" when on, matching the sound test, where a saved
		// 1 starts with music off; each of these events saves the current setting.
		Engine.Broadcast("OnApplicationPause", true);
		Assert.Equal("1", PlayerPrefs.GetString("music"));
		scene.Tap("musicOn");
		Engine.Broadcast("OnApplicationFocus", false);
		Assert.Equal("0", PlayerPrefs.GetString("music"));

		PlayerPrefs.SetInt("score", 50);
		Engine.Clear();
		// An all-empty saved board is not restored, so a fresh game of two pieces starts and the
		// saved score of 50 is not shown.
		Start(-1);
		Assert.Equal(2, Pieces());
		Assert.Equal("0", scene.main.scoreText.text);
	}

	[Fact]
	public void TheMenusOpenAndCloseTheirWindowsAndSetTheTarget()
	{
		Start();
		scene.Tap("replay");
		Assert.True(Open(scene.floor.replayWin));
		scene.Tap("replayNo");
		Assert.False(Open(scene.floor.replayWin));
		scene.Tap("replay");
		// Tapping the replay window's own background closes it too.
		scene.Tap("replayWin");
		Assert.False(Open(scene.floor.replayWin));

		// Each pair is a button and the target it should show; closing the start window or tapping
		// its background keeps 2048.
		foreach(string[] choice in new[] { new[] { "hard", "65536" }, new[] { "medium", "16384" }, new[] { "startClose", "2048" }, new[] { "gameStartWin", "2048" } }) {
			scene.Tap("replay");
			scene.Tap("replayOk");
			Assert.True(Open(scene.floor.StartWin));
			scene.Tap(choice[0]);
			Assert.False(Open(scene.floor.StartWin));
			Assert.Equal(choice[1], scene.floor.gameMode.text);
			Assert.Equal(2, Pieces());
			// A new game can open the rating window, so it is shut before the next round.
			scene.floor.rateWin.SetActive(false);
		}
	}

	[Fact]
	public void TheRatingWindowOpensOnTheFirstAndEveryFifthShownNewGameUntilRated()
	{
		Action newGame = () => { scene.Tap("replay"); scene.Tap("replayOk"); scene.Tap("medium"); };
		Start();
		newGame();
		Assert.True(Open(scene.floor.rateWin));
		// Closing the rating window does not count as rating, so rated stays 0.
		scene.Tap("ratingWin");
		Assert.False(Open(scene.floor.rateWin));
		Assert.Equal(0, scene.floor.rated);

		// Within five minutes only the first new game shows an interstitial, and the rest count for nothing.
		for(int games = 0; games < 4; games++)
			newGame();
		Assert.Equal(1, InterstitialAd.ShownCount);
		Assert.False(Open(scene.floor.rateWin));

		Engine.Clear();
		// With a saved ratedCount of 4, the first new game of this start shows an interstitial but
		// no rating window, and the second opens it.
		PlayerPrefs.SetInt("ratedCount", 4);
		Start();
		newGame();
		Assert.Equal(1, InterstitialAd.ShownCount);
		Assert.False(Open(scene.floor.rateWin));
		newGame();
		Assert.True(Open(scene.floor.rateWin));
		// Four stars leads to the store link printed by OpenURL, and marks the game as rated.
		Assert.Contains("OpenURL: market://", Printed(() => scene.Tap("star4")));
		Assert.Equal(1, scene.floor.rated);
		Assert.False(Open(scene.floor.rateWin));
	}

	[Fact]
	public void TheBannerIsRefreshedAfterEachMinuteOfPlay()
	{
		Start();
		scene.Run(60);
		// One load happens at start and one more after the minute.
		Assert.Equal(2, scene.main.adMob.bannerView.LoadCount);
	}

	[Fact]
	public void SoundAndMusicTurnOffAndOnAndEffectsPlayOnlyWithSoundOn()
	{
		// Effect sources are found by name prefix, and FindObjectsOfType lists only live
		// components on active objects.
		Func<string, bool> played = name => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.name.StartsWith(name));
		PlayerPrefs.SetInt("sound", 1);
		PlayerPrefs.SetInt("music", 1);
		// Sound and music saved as 1 start with both off; the level-0 pairs in the first two rows
		// give a merge on the left swipe and another on the up swipe.
		Start(0, 0, -1, -1, 0, 0);
		AudioSource ambient = UnityEngine.Object.FindObjectsOfType<AudioSource>().First(s => s.name == "music" && s != scene.main.musicSound);
		Assert.True(scene.main.soundOff.activeSelf);
		Assert.True(scene.main.musicOff.activeSelf);
		Assert.False(scene.main.musicSound.isPlaying);
		scene.Swipe(new Vector2(-1, 0));
		Assert.False(played("init") || played("move") || played("double"));
		// The check runs before each frame, so the ambient source is watched over 720 frames of
		// GameScene.FrameTime.
		for(int i = 0; i < 12 * 60; i++, scene.Run(GameScene.FrameTime))
			Assert.False(ambient.isPlaying);

		scene.Tap("soundOn");
		scene.Tap("musicOn");
		Assert.False(scene.main.soundOff.activeSelf);
		Assert.False(scene.main.musicOff.activeSelf);
		Assert.True(scene.main.musicSound.isPlaying);
		scene.Swipe(new Vector2(0, 1));
		Assert.True(played("init") && played("move") && played("double"));
		int frames = 0;
		// Once music is on, the ambient source must start within the same 720 frames.
		while(!ambient.isPlaying && frames++ < 12 * 60)
			scene.Run(GameScene.FrameTime);
		Assert.True(ambient.isPlaying);
		scene.Tap("musicOn");
		Assert.False(scene.main.musicSound.isPlaying);
	}

	public class Fault : MonoBehaviour
	{
		/// <summary>
		/// Throws on each frame it runs, so that the scene's error handling is set off.
		/// </summary>
		void Update() { throw new InvalidOperationException("broken frame"); }
	}

	[Fact]
	public void AnExceptionShowsInTheDebugTextAndStopsTheGame()
	{
		Start(0);
		new GameObject("fault").AddComponent<Fault>();
		scene.Run(GameScene.FrameTime);
		Assert.True(scene.main.debug_text.gameObject.activeSelf);
		Assert.Contains("broken frame", scene.main.debug_text.text);
		Assert.Contains("Fault.Update", scene.main.debug_text.text);
		// The main behaviour has been destroyed and so compares equal to null; after that, swipes
		// change nothing and time stops.
		Assert.True(scene.main == null);
		scene.Swipe(new Vector2(0, -1));
		Assert.Equal(1, Pieces());
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void TextAndScoreEffectsRiseFromTheirPointAndGoAfterAboutTwoSeconds()
	{
		Start();
		scene.floor.setTextEffect(new Vector3(1, 1, -2), "hello");
		scene.floor.setScoreEffect(new Vector3(0, 0, -2), 5, "+32");
		// The effects are clones named textEffect(Clone), and effects[1] being the score effect
		// relies on FindObjectsOfType keeping the order of Engine.objects.
		TextMesh[] effects = UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.name == "textEffect(Clone)").ToArray();
		Assert.Equal(2, effects.Length);
		Assert.Equal(0.12f, effects[1].characterSize, 4);
		scene.Run(1);
		// Made at y 1, the text effect rises about 0.5 in its first second, and both effects are
		// gone by 2.1 s.
		Assert.Equal(1.5f, effects[0].transform.position.y, 1);
		scene.Run(1.1f);
		Assert.All(effects, e => Assert.True(e == null));
	}
}
