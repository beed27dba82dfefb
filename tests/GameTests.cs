/*
 * xUnit tests that play the game through the play host as a player would: each test loads a scene
 * with a fresh settings file, types key names, waits and clicks through Host.Run, and checks the
 * printed sound, scene and quit lines together with the text screen. Console output is captured
 * around each action and the screen is appended, so one string holds both. Engine and game state
 * sit in static fields shared by every test, so parallel runs are turned off and several tests set
 * the statics they depend on before loading. Timings are checked by waiting to just before and
 * just after the expected moment.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes through the play host's builders, keys, waits and clicks.</summary>
public class GameTests
{
    /// <summary>
    /// The static constructor registers the scene builders once, before any test runs Engine.Load.
    /// </summary>
    static GameTests() => Host.Register();

    // Starts a scene with saved settings of key=value lines.
    private static string Load(string scene, params string[] prefs)
    {
        // A fresh temp file per load keeps one test's saved settings out of the next; setting the
        // path also drops the cached dictionary so the file is read again.
        PlayerPrefs.path = Path.GetTempFileName();
        File.WriteAllLines(PlayerPrefs.path, prefs);
        // Tests that press Escape set the quit flag, and Host.Run stops waits while it is set, so
        // it is cleared before every load.
        Application.quit = false;
        return Printed(() => Engine.Load(scene));
    }

    // Typed lines.
    private static string Play(params string[] lines) => Printed(() => { foreach (var line in lines) Host.Run(line); });

    // What was printed, then the screen.
    private static string Printed(Action act)
    {
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try { act(); }
        finally { Console.SetOut(console); }
        // Captured lines come first and the screen last, so an assertion can span both, as "sound
        // END2" and the score lines do.
        return printed + Host.Screen();
    }

    // From the title through the view choice and the intro into STAGE1.
    private static string Stage(params string[] prefs)
    {
        Load("TitleScene", prefs);
        // The first Space opens the view choice, the second picks the view and starts the intro,
        // and the last wait covers the intro up to the load of STAGE1.
        var s = Play("Space", "wait 1.1", "Space", "wait 5.1");
        Assert.Equal("STAGE1", Engine.scene);
        return s;
    }

    /// <summary>
    /// From the start cell (5,3): 1.2 s at 4 units a second is 4.8 units, so four cells left to
    /// x=1; then 0.6 s down is two cells to the pellet at (1,1). That eats 5 dots and 1 pellet: 5 x
    /// 60 + 200 = 500, and 30 - 6 = 24 dots left.
    /// </summary>
    private static readonly string[] TO_PELLET = { "LeftArrow", "wait 1.2", "DownArrow", "wait 0.6" };

    [Fact]
    public void Title_ShowsSavedScoresLinesUpAndQuitsOnEsc()
    {
        GameController.UP1_SCORE = 50;
        var s = Load("TitleScene", "HISCORE0=1234");
        // A score of 50 and a saved best of 1234 are shown padded to six digits, while the message
        // is still hidden.
        Assert.Contains("panels: PANEL1\nt_SCORE: 000050\nt_HISCORE: 001234\n", s);
        Assert.DoesNotContain("mess:", s);
        Assert.Contains("mess: PUSH SPACE KEY", Play("wait 0.5"));
        // The four title enemies stand 1.2 units apart in x at this moment.
        Assert.Equal(new[] { -9.6, -10.8, -12, -13.2 }, Engine.objects.Where(g => g.name == "MONSTER").Select(g => Math.Round(g.transform.position.x, 1)));
        Assert.Contains("quit", Play("Escape"));
    }

    [Fact]
    public void TitleIdle_EverySecondSpinOpensHighScores_NotWithOptionsOpen()
    {
        Load("TitleScene");
        // Idle on the title, the high-score scene opens between 8.3 and 8.7 s; with the options
        // panel open it does not open even after 12 s.
        Assert.Contains("== TitleScene", Play("wait 8.3"));
        Assert.Contains("scene HiScoreScene", Play("wait 0.4"));
        Load("TitleScene");
        Assert.Contains("== TitleScene", Play("click OnClick_option", "wait 12"));
    }

    [Fact]
    public void ViewChoice_ArrowsWrapOverThreeViews()
    {
        Load("TitleScene");
        Assert.Contains("panels: PANEL2", Play("Space", "wait 1.1"));
        // Left from the first view wraps to the last (VIEW_MODE 2, marker x 596); Right wraps back
        // to -596, and one more Right gives mode 1.
        Assert.Contains("view marker x: 596", Play("LeftArrow"));
        Assert.Equal(2, GameController.VIEW_MODE);
        Assert.Contains("view marker x: -596", Play("RightArrow"));
        Play("RightArrow");
        Assert.Equal(1, GameController.VIEW_MODE);
    }

    [Fact]
    public void Intro_RunsOverTheFloorWithTheJumpAndLoadsStageFourSecondsLater()
    {
        Load("TitleScene");
        Assert.Contains("panels: PANEL3", Play("Space", "wait 1.1", "Space", "wait 1.1"));
        var floor = Engine.objects.Where(g => g.name == "BLOCK").Select(g => g.transform.position).ToList();
        // The intro floor is a 20 by 3 strip: x from -10 to 9 and z from -3 to -1 gives 20 x 3 =
        // 60 blocks.
        Assert.Equal(60, floor.Count);
        Assert.Equal((-10, 9, -3, -1), (floor.Min(p => p.x), floor.Max(p => p.x), floor.Min(p => p.z), floor.Max(p => p.z)));
        var pac = Engine.objects.First(g => g.name == "PAC").transform;
        float top = 0, x = pac.position.x;
        // Sampling every frame for 2 s: the jump peaks at y 0.5 and the player moves 10.4 units in
        // x, 5.2 a second.
        for (int i = 0; i < 100; i++) { Play("wait 0.02"); top = Math.Max(top, pac.position.y); }
        Assert.Equal(0.5f, top);
        Assert.Equal(10.4f, pac.position.x - x, 1);
        Assert.Contains("== TitleScene", Play("wait 1.8"));
        Assert.Contains("scene STAGE1", Play("wait 0.2"));
    }

    [Fact]
    public void Options_ToggleAndResetAreSavedOnCloseAndReadAtTheNextStart()
    {
        Load("TitleScene", "HISCORE0=900", "ROUND0=2");
        var s = Play("click OnClick_option", "click OnClick_V1", "click OnClick_V3", "click OnClick_V2");
        // After the three clicks the option texts read True, 0, True, and the loaded ROUND0=2 has
        // been reset to 0.
        Assert.Contains("OPT_VALUE0: True\nOPT_VALUE1: 0\nOPT_VALUE2: True\n", s);
        Assert.Equal(0, GameController.ROUND[0]);
        // Nothing is written while the panel is open; only the close button saves.
        Assert.DoesNotContain("SOUND", File.ReadAllText(PlayerPrefs.path));
        Play("click OnClick_optionCLOSE");
        Assert.Contains("SOUND=1", File.ReadAllText(PlayerPrefs.path));
        // Setting the path to itself empties the cache, so the next start rereads the saved file
        // as a new run would.
        PlayerPrefs.path = PlayerPrefs.path;
        Engine.Load("TitleScene");
        s = Play("click OnClick_option");
        Assert.Contains("OPT_VALUE0: True\nOPT_VALUE1: 0\nOPT_VALUE2: True\n", s);
        Assert.True(GameController.SOUND_SWITCH && GameController.GAME_SPEED_HI);
    }

    [Fact]
    public void HighScores_EightRows_BackToTitleAfterFourSecondsOnlyOutsideAGame()
    {
        // With GAME_START false the table returns to the title by itself after about four seconds;
        // with it true the scene waits for Space.
        GameController.GAME_START = false;
        (GameController.HI_SCORE[7], GameController.ROUND[7], GameController.VM[7]) = (12, 3, 2);
        var s = Load("HiScoreScene");
        Assert.Equal(8, s.Split('\n').Count(l => l.StartsWith("HI_SCORE")));
        Assert.Contains("HI_SCORE7: 000012\nROUND7: 3\nVM7: 2\n", s);
        Assert.Contains("== HiScoreScene", Play("wait 3.9"));
        Assert.Contains("scene TitleScene", Play("wait 0.2"));
        GameController.GAME_START = true;
        Load("HiScoreScene");
        Assert.Contains("== HiScoreScene", Play("wait 6"));
        Assert.Contains("scene TitleScene", Play("Space"));
    }

    [Fact]
    public void Ending_SixDigitScoresSoundAndHighScoresOneSecondAfterSpace()
    {
        (GameController.UP1_SCORE, GameController.HI_SCORE[0], GameController.SOUND_SWITCH) = (1234, 56789, true);
        var s = Load("EndingScene");
        Assert.Contains("sound END2", s);
        Assert.Contains("t_SCORE: 001234\nt_HISCORE: 056789\n", s);
        Assert.Contains(Engine.objects, g => g.name == "PAC");
        // Space starts the one-second delay; the high scores open between 0.9 and 1.1 s later.
        Assert.Contains("== EndingScene", Play("Space", "wait 0.9"));
        Assert.Contains("scene HiScoreScene", Play("wait 0.2"));
        Load("EndingScene");
        Assert.Contains("quit", Play("Escape"));
    }

    [Fact]
    public void Stage_Dot_60PointsAndOneFewerLeft()
    {
        // On load the player C stands on its dotless start cell above the two lower enemy homes,
        // with 30 dots and 3 lives.
        Assert.Contains("#....C....#\n#.##M#M##.#\n#o.......o#\n###########\nscore 0 dots 30 lives 3", Stage());
        // 0.3 s at 4 units a second is 1.2 units, one cell left onto the dot at x=4; the blank at
        // x=5 is the start cell, which never held a dot.
        Assert.Contains("#...C ....#", Play("LeftArrow", "wait 0.3"));
        // Play with no lines only reprints the screen, now showing the dot's 60 points.
        Assert.Contains("score 60 dots 29", Play());
    }

    [Fact]
    public void Stage_LastDot_SilencesThePlayerAndLoadsTheNextStageWithTheScoreKept()
    {
        Stage();
        // This route clears the maze; the final 3360 is 26 dots x 60 + 4 pellets x 200 + the 1000
        // fruit of the first stage.
        Play("LeftArrow", "wait 1.5", "DownArrow", "wait 1", "RightArrow", "wait 2.5", "UpArrow", "wait 1.5", "LeftArrow", "wait 2.5");
        var s = Play("DownArrow", "RightArrow", "wait 2.8");
        Assert.Contains("sound stop", s);
        // Dots at -1 shows the last-dot branch ran once and stopped the stage.
        Assert.Contains("score 3360 dots -1", s);
        s = Play("wait 3");
        Assert.Contains("scene STAGE1", s);
        // The reloaded stage keeps the score, refills the 30 dots and still shows 3 lives, and
        // STAGE has advanced to 1.
        Assert.Contains("score 3360 dots 30 lives 3", s);
        Assert.Equal(1, GameController.STAGE);
    }

    [Fact]
    public void Stage_Pellet_200PointsEnemiesWeakForEightSeconds()
    {
        Stage();
        var s = Play(TO_PELLET);
        // The weak models now stand in the upper two enemy homes.
        Assert.Contains("#.##w#w##.#", s);
        Assert.Contains("score 500 dots 24", s);
        Assert.Equal(new[] { 1, 1, 1, 1 }, GameMain.MON_MODE);
        Play("wait 7.5");
        Assert.Equal(new[] { 1, 1, 1, 1 }, GameMain.MON_MODE);
        // Still weak 7.5 s after the pellet, normal again by 8 s.
        Assert.Contains("#.##M#M##.#", Play("wait 0.5"));
    }

    [Fact]
    public void Stage_SecondPellet_KeepsEnemiesWeakUntilEightSecondsAfterIt()
    {
        Stage();
        // From the first pellet, 2.4 s right is 9.6 units, to x=9: 7 dots x 60 + the pellet's 200
        // = 620, on top of 500 gives 1120.
        Assert.Contains("score 1120", Play(TO_PELLET.Concat(new[] { "RightArrow", "wait 2.4" }).ToArray()));
        Play("wait 5.6");
        Assert.Equal(new[] { 1, 1, 1, 1 }, GameMain.MON_MODE);
        Play("wait 2.1");
        // Eight seconds after the first pellet they are still weak; they turn back only about
        // eight seconds after the second.
        Assert.Equal(new[] { 0, 0, 0, 0 }, GameMain.MON_MODE);
    }

    [Fact]
    public void Stage_WeakEnemiesInARow_200_400_1600_7650_EatenModelsAndPopupsFor3Seconds()
    {
        Stage();
        // A route that takes the pellet and then runs through all four weak enemies.
        Play("LeftArrow", "wait 1.2", "DownArrow", "RightArrow", "wait 0.8", "UpArrow", "wait 2", "RightArrow", "DownArrow");
        var s = Play("wait 2");
        Assert.Equal(new[] { 2, 2, 2, 2 }, GameMain.MON_MODE);
        Assert.Contains("#.##e#e##", s);
        // Dots eaten after the first, which has no place in the 29, count 60 each; the rest is the
        // first dot's 60 hidden in 29 - NO_OF_DOTS being one short... counted as 200 pellet plus
        // the chain 200, 400, 1600 and 7650.
        Assert.Equal(60 * (29 - GameMain.NO_OF_DOTS) + 200 + 200 + 400 + 1600 + 7650, GameMain.score);
        // The first popup has already gone; the last three remain until 3 s pass.
        Assert.Contains("popups: 400 1600 7650", s);
        Assert.DoesNotContain("popups", Play("wait 3"));
    }

    [Fact]
    public void Stage_Fruit_AtHalfTheDots_1000OnTheFirstStage_2000Later()
    {
        foreach (var (stage, points) in new[] { (0, 1000), (1, 2000) })
        {
            Stage();
            // This route reaches half the dots, so the fruit appears on the start cell.
            Play("LeftArrow", "wait 1.2", "DownArrow", "wait 1", "RightArrow", "wait 2.5", "UpArrow", "LeftArrow", "wait 0.3");
            Assert.True(GameMain.ON_DSP_FRUIT);
            Assert.Contains("#    F....#", Play());
            // STAGE is set just before the fruit is eaten, so the same route checks both point
            // values.
            GameController.STAGE = stage;
            int score = GameMain.score;
            var s = Play("wait 1.3");
            // The remaining path eats 4 dots (4 x 60) and then the fruit.
            Assert.Equal(score + 4 * 60 + points, GameMain.score);
            Assert.Contains("popups: " + points, s);
            Assert.False(GameMain.ON_DSP_FRUIT);
        }
    }

    [Fact]
    public void Stage_EnemyContact_DeathThenALifeLostAndANewStart()
    {
        // SOUND=1 makes the death sound print.
        Stage("SOUND=1");
        // One frame of LeftArrow moves onto x=4, then Up walks into enemy 0's home at (4,4), where
        // the death shows as X.
        var s = Play("LeftArrow", "UpArrow", "wait 0.6");
        Assert.Contains("sound sound_pac_DOWN", s);
        Assert.Contains("#.##X#M##.#", s);
        Assert.True(GameMain.stop);
        s = Play("wait 3");
        // After the 3 s delay the player is back on the start cell, with the eaten dot at x=4
        // still blank and one life fewer.
        Assert.Contains("#.##M#M##.#\n#... C....#", s);
        Assert.Contains("lives 2", s);
        Assert.Contains("#...C ....#", Play("LeftArrow", "wait 0.3"));
    }

    [Fact]
    public void Stage_LastLife_ScoreEntersTheTableAtItsRankAndEndingOpens()
    {
        // Saved table: 500 (round 4, view 0) and 20 (round 1, view 1); the LeftArrow at the view
        // choice selects view 2.
        Load("TitleScene", "HISCORE0=500", "ROUND0=4", "HISCORE1=20", "ROUND1=1", "VM1=1");
        Play("Space", "wait 1.1", "LeftArrow", "Space", "wait 5.1");
        // Two lives left, so the second death ends the game.
        GameController.PAC_LEFT = 2;
        // Each run is one cell left and then up into an enemy; 3.6 s covers the walk and the 3 s
        // delay. Only the first run scores a dot, so the final score is 60.
        Assert.Contains("lives 1", Play("LeftArrow", "UpArrow", "wait 3.6"));
        var s = Play("LeftArrow", "UpArrow", "wait 3.6");
        Assert.Contains("scene EndingScene", s);
        Assert.Contains("t_SCORE: 000060\nt_HISCORE: 000500", s);
        // 60 beats 20 but not 500, so it takes row 1 and the old row 1 moves to row 2, with round
        // STAGE + 1 = 1 and view 2.
        Assert.Equal(new[] { 500, 60, 20, 0 }, GameController.HI_SCORE.Take(4));
        Assert.Equal(new[] { 4, 1, 1, 0 }, GameController.ROUND.Take(4));
        Assert.Equal(new[] { 0, 2, 1, 0 }, GameController.VM.Take(4));
    }

    [Fact]
    public void GameController_CarriesSavedSoundAndHiSpeedIntoTheStage()
    {
        var s = Stage("SOUND=1", "HI-SPEED=1");
        // One looping monster sound for each of the four enemies.
        Assert.Equal(4, s.Split('\n').Count(l => l == "sound sound_monster (loop)"));
        // At high speed 8 units a second, 0.6 s is 4.8 units: four cells left, 4 x 60 = 240.
        Assert.Contains("score 240", Play("LeftArrow", "wait 0.6"));
    }
}
