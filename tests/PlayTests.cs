/*
 * Drives whole levels through a scripted GameSession and checks the results. Each test builds a
 * session from a returning player's settings file, sends it text commands (wait, click, drag,
 * show) and asserts on the printed scene dump, the container rotations and the saved settings. The
 * helpers below parse that dump: Colours, LevelButton and Alpha pull values out of lines, and Rot
 * and Turn turn rotations into quaternions so one turn can be compared with another. All commands
 * run on one session and advance its clock, so the order of calls and the waits between them
 * decide what each assertion sees.
 */
using System;
using System.Linq;
using Xunit;
using Q = System.Numerics.Quaternion;

/// <summary>Jobs 5 to 10: turning, random forms, completion, after a solve, hints, difficulty.</summary>
public class PlayTests
{
    /// <summary>
    /// Shared starting point: waits 3 s for the menu, opens the first left level frame, then waits
    /// 5 s so the level is built before the caller looks at it. StartTests reuses it too.
    /// </summary>
    internal static GameSession LevelOne(params string[] prefs)
    {
        var game = new GameSession(StartTests.ReturningPlayer(prefs));
        game.Do("wait 3", "click levelFrameLeft(Clone)", "wait 5");
        return game;
    }

    static Q Rot(GameSession game, string name = "cont0")
    {
        // The four floats are taken in order as X, Y, Z and W.
        float[] q = game.Rotation(name);
        return new Q(q[0], q[1], q[2], q[3]);
    }

    /// <summary>The turn from one rotation to the next, in world space.</summary>
    static Q Turn(Q from, Q to) => to * Q.Conjugate(from);

    internal static string[] Colours(string shown) =>
        shown.Split('\n').Where(l => l.Contains(" line 2 points ")).Select(l => l.Split(' ').SkipWhile(w => w != "points").ElementAt(1)).ToArray();

    /// <summary>A level button in `show content`: its frame (with the preview), text, number frame and lock.</summary>
    internal static string[] LevelButton(GameSession game, int level)
    {
        // The closing quote in the search keeps level 1 from matching the text of level 10. The
        // range from text - 1 up to (but not including) text + 3 returns exactly four lines:
        // frame, text, number frame and lock.
        var menu = game.Do("show content").Split('\n');
        int text = Array.FindIndex(menu, l => l.Contains("text \"" + level + "\""));
        return menu[(text - 1)..(text + 3)];
    }

    /// <summary>
    /// Reads only the first line of the dump and takes the token after " alpha ". InvariantCulture
    /// makes the decimal point parse the same under any locale.
    /// </summary>
    internal static float Alpha(string shown) => float.Parse(shown.Split('\n')[0].Split(" alpha ")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Requires the stats layer's first line to start with "group alpha 1", so a layer that is
    /// still fading in counts as not solved.
    /// </summary>
    static bool Solved(GameSession game) => game.Do("show completeStatsLayer").StartsWith("completeStatsLayer group alpha 1");

    [Fact]
    public void DragTurnsAboutTheAxisAcrossItAndOnlyAFlickCarriesOn()
    {
        using var game = LevelOne();
        Q start = Rot(game);
        game.Do("drag 500 900 600 900");
        Q slow = Rot(game);
        // Turn is slow times conjugate(start), so its vector part is sin(half angle) times the
        // axis. A 10 degree turn gives abs(Y) = sin 5° ≈ 0.087, with X and Z near 0, checked to
        // two decimals.
        Q turn = Turn(start, slow);
        // 100 pixels to the right: 10 degrees about the screen's vertical axis.
        Assert.Equal(Math.Sin(5 * Math.PI / 180), Math.Abs(turn.Y), 2);
        Assert.Equal(0, turn.X, 2);
        Assert.Equal(0, turn.Z, 2);
        game.Do("wait 1");
        // The slow drag must leave no momentum: one second later the rotation is exactly the same.
        Assert.Equal(slow, Rot(game));
        // This drag covers 700 pixels, against 100 pixels above, and half a second later the
        // container must still be turning.
        game.Do("drag 200 900 900 900");
        Q flicked = Rot(game);
        game.Do("wait 0.5");
        Assert.NotEqual(flicked, Rot(game));
    }

    [Fact]
    public void ZButtonAndTwoFingersTurnOnlyAboutZ()
    {
        using var game = LevelOne();
        // After this click, a drag turns the container about Z only.
        game.Do("click btnZrotation");
        Q start = Rot(game);
        game.Do("drag 640 960 540 1060");
        Q zTurned = Rot(game);
        Q turn = Turn(start, zTurned);
        Assert.Equal(0, turn.X, 2);
        Assert.Equal(0, turn.Y, 2);
        // abs(Z) > 0.3 means a turn of more than about 35 degrees, since 2·asin(0.3) ≈ 34.9°.
        Assert.True(Math.Abs(turn.Z) > 0.3);
        // The second click turns the Z mode back off. The drag is then given eight coordinates,
        // and it must still produce a pure Z turn, here larger than about 11.5 degrees
        // (2·asin(0.1)).
        game.Do("click btnZrotation", "drag 340 960 740 960 740 1060 340 860");
        turn = Turn(zTurned, Rot(game));
        Assert.Equal(0, turn.X, 2);
        Assert.Equal(0, turn.Y, 2);
        Assert.True(Math.Abs(turn.Z) > 0.1);
    }

    [Fact]
    public void SolvingEasesToRestShowsStarsCountsPointsUpAndUnlocksTheNextLevel()
    {
        using var game = LevelOne();
        Assert.False(Solved(game));
        // The 8 s wait lets the container ease to rest and the stats appear before anything is
        // checked.
        game.Do(game.SolvingDrag(), "wait 8");
        Assert.DoesNotContain("rot", game.Do("show cont0").Split('\n')[0]);
        Assert.All(new[] { "Star1", "Star2", "Star3" }, s => Assert.Contains(s + " image", game.Do("show " + s)));
        Assert.Contains("Points text \"100 分\"", game.Do("show Points"));
        Assert.Contains("个人记录", game.Do("show record"));
        // Level 1 is saved with the result 1, the progress moves on to 2, and the points total
        // becomes 100.
        Assert.Equal(new[] { "1", "2", "100" }, new[] { "Main1", "Main_solved_id", "points" }.Select(game.Saved));
        Assert.NotNull(game.Saved("rec0Main1"));
        Assert.Contains("scene Menu", game.Do("click btnHome", "wait 2"));
        var one = LevelButton(game, 1);
        Assert.Contains("image previews/Main/0001", one[0]);
        Assert.DoesNotContain("image off", one[2]);
        // Index 0 of a LevelButton is the frame with its preview, index 2 is the number frame and
        // index 3 is the lock, so level 2's lock is now turned off.
        Assert.Contains("lock image off", LevelButton(game, 2)[3]);
    }

    [Fact]
    public void LevelsPastTheDrawnOnesPlayAsThemselvesAndUnlockTheNext()
    {
        // The saved progress already reaches Main level 4 and Butterflies level 2, so both of
        // those levels are open to play.
        using var game = new GameSession(StartTests.ReturningPlayer("Main_solved_id\tint\t4", "Butterflies_solved_id\tint\t2"));
        game.Do("wait 3", "click levelFrameRight(Clone) 2", "wait 5");
        Assert.Contains("text \"4\"", game.Do("show levelText"));
        game.Do(game.SolvingDrag(), "wait 8", "click btnHome", "wait 2", "click Butterflies", "wait 2", "click levelFrameRight(Clone)", "wait 5");
        // Solving Main level 4 records Main4 and moves the progress on to 5.
        Assert.Equal(new[] { "1", "5" }, new[] { "Main4", "Main_solved_id" }.Select(game.Saved));
        Assert.Contains("text \"2\"", game.Do("show levelText"));
        game.Do(game.SolvingDrag(), "wait 8", "click btnHome", "wait 2");
        // The Butterflies group keeps its own progress, which moves from 2 to 3.
        Assert.Equal(new[] { "1", "3" }, new[] { "Butterflies2", "Butterflies_solved_id" }.Select(game.Saved));
        Assert.Contains("image previews/Butterflies/0002", LevelButton(game, 2)[0]);
        Assert.Contains("lock image off", LevelButton(game, 3)[3]);
    }

    [Fact]
    public void RandomFormFadesToANewPaletteWhenSolved()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        game.Do("wait 3", "click Generator0", "wait 5");
        string[] before = Colours(game.Do("show cont0"));
        Assert.NotEmpty(before);
        // The 4 s wait lands partway through the fade.
        game.Do(game.SolvingDrag(), "wait 4");
        string[] after = Colours(game.Do("show cont0"));
        Assert.Equal(before.Length, after.Length);
        Assert.NotEqual(before, after);
        // Two seconds later the colours no longer change, so the fade has finished.
        Assert.Equal(after, Colours(game.Do("wait 2", "show cont0")));
        // Solving a random form still leaves Main_solved_id at 1, whereas solving level 1 saves 2.
        Assert.Equal("1", game.Saved("Main_solved_id"));
    }

    [Fact]
    public void AfterASolveReloadRebuildsTheDrawingNextBuildsLevelTwoAndCloseHidesTheStats()
    {
        using var game = LevelOne();
        string[] drawing = Colours(game.Do("show cont0"));
        game.Do(game.SolvingDrag(), "wait 8", "click btnClose", "wait 1");
        // Closing the stats deactivates their layer entirely.
        Assert.Contains("no active object", game.Do("show completeStatsLayer"));
        game.Do("click btnReload", "wait 2");
        Assert.False(Solved(game));
        // Both sides are sorted, so the reload must rebuild the same set of colours even if the
        // lines come in a different order.
        Assert.Equal(drawing.OrderBy(c => c), Colours(game.Do("show cont0")).OrderBy(c => c));
        game.Do(game.SolvingDrag(), "wait 8", "click btnNextLevel", "wait 2");
        Assert.Contains("text \"2\"", game.Do("show levelText"));
        // Level two's drawing has 11 line entries, against level one's 12.
        Assert.Equal(11, Colours(game.Do("show cont0")).Length);
    }

    [Fact]
    public void EveryFifthPuzzleOfARandomFormGoesThroughTheAdFadeAndIsStillBuilt()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        // Each puzzle built counts a session: the form, hard, then normal again is the 4th.
        game.Do("wait 3", "click Generator0", "wait 2", "click btnDifficulty", "click _hard", "wait 2", "click btnDifficulty", "click _normal", "wait 5");
        // Solving the current puzzle and pressing Next builds one more puzzle, whose dump is kept
        // for the comparison below.
        game.Do(game.SolvingDrag(), "wait 8", "click btnNextLevel", "wait 5");
        string fifth = game.Do("show cont0");
        game.Do(game.SolvingDrag(), "wait 8", "click btnNextLevel", "wait 0.3");
        // 0.3 s after Next, the stats are still fully shown, so the switch to the next puzzle has
        // not happened yet.
        Assert.True(Solved(game));
        game.Do("wait 2");
        Assert.False(Solved(game));
        // By 2 s the stats are gone and the new puzzle's colours differ from the one kept before.
        Assert.NotEqual(Colours(fifth), Colours(game.Do("show cont0")));
    }

    [Fact]
    public void HintsShowAfterThreeSecondsAndTheirSecondUseGoesThroughARewardAd()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        game.Do("wait 3", "click levelFrameLeft(Clone)", "wait 1");
        // Only 1 s into the level, the help area still shows the rot360 hint.
        Assert.Contains("rot360", game.Do("show help"));
        game.Do("wait 3");
        var help = game.Do("show help");
        // Three seconds later the hint is replaced by the first help button.
        Assert.Contains("btnHelp1", help);
        Assert.DoesNotContain("rot360", help);
        // The first use opens the preview image of the level without any ad.
        Assert.Contains("previewImg image previews/Main/0001", game.Do("click btnHelp1", "wait 1", "show preview"));
        Assert.Contains("no active object", game.Do("click preview", "wait 1", "show preview"));
        string again = game.Do("click btnHelp1", "wait 1");
        // The second use prints a reward ad request, and the preview still opens.
        Assert.Contains("ad: LoadOrShowRewardAd", again);
        Assert.Contains("previewImg", game.Do("show preview"));
        Q start = Rot(game);
        Assert.DoesNotContain("ad:", game.Do("click btnHelp2", "wait 2"));
        Q eased = Rot(game);
        // btnHelp2 turns the container toward rest, so the X and Y parts of its rotation shrink.
        // Its first use shows no ad.
        Assert.True(Math.Abs(eased.X) + Math.Abs(eased.Y) < Math.Abs(start.X) + Math.Abs(start.Y));
        Assert.Contains("ad: LoadOrShowRewardAd", game.Do("click btnHelp2", "wait 2"));
        Q twice = Rot(game);
        // The second use of btnHelp2 goes through the reward ad and turns the container still
        // closer to rest.
        Assert.True(Math.Abs(twice.X) + Math.Abs(twice.Y) < Math.Abs(eased.X) + Math.Abs(eased.Y));
    }

    [Fact]
    public void HardSplitsTheDrawingBetweenTwoContainersAndIsSolvedOnlyWhenTheyAgreeAboutZ()
    {
        using var game = LevelOne();
        Assert.Contains("<color=#00FAFF>● <b><size=46>标准", game.Do("click btnDifficulty", "wait 1", "show _normal"));
        game.Do("click _hard", "wait 5");
        // Hard is saved as difficulty 1.
        Assert.Equal("1", game.Saved("difficulty"));
        var conts = game.Do("show gameScene").Split('\n');
        // The two containers together hold the same 12 line entries as level one on normal.
        Assert.Equal(12, Colours(string.Join("\n", conts)).Length);
        // Only lines indented exactly two spaces and starting with "cont" are counted, which gives
        // the top-level containers in order.
        Assert.Equal(new[] { "cont0", "cont1" }, conts.Where(l => l.StartsWith("  cont")).Select(l => l.Trim().Split(' ')[0]));
        // The container not being turned is drawn at an alpha below 0.4. btnChangeCont swaps which
        // container is active.
        Assert.True(Alpha(game.Do("show cont1")) < 0.4);
        game.Do("click btnChangeCont", "wait 1");
        Assert.True(Alpha(game.Do("show cont0")) < 0.4);
        Assert.Equal(1, Alpha(game.Do("show cont1")));

        // cont1 is turned 20 degrees past cont0 about Z, then both face the camera: not solved.
        game.Do("click btnZrotation");
        game.TurnZ(game.ZGap() + 20);
        game.Do("click btnZrotation");
        game.FaceCamera("cont1", "cont0");
        game.Do("wait 8");
        Assert.False(Solved(game));
        game.Do("click btnZrotation");
        // ZGap is read again after the turn above, so turning by its negative removes whatever Z
        // difference is left.
        game.TurnZ(-game.ZGap());
        game.Do("wait 8");
        Assert.True(Solved(game));
        // Hard level one is worth 500 points, against 100 on normal.
        Assert.Equal("500", game.Saved("points"));

        game.Do("click btnDifficulty", "click _normal", "wait 2");
        Assert.Equal("0", game.Saved("difficulty"));
        // Going back to normal saves 0 and rebuilds the level with a single container.
        Assert.DoesNotContain("cont1", game.Do("show gameScene"));
    }
}
