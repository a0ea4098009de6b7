/*
 * Drives a GameSession with scripted commands, then reads the points both from the on-screen
 * Points text and from the saved value. The theory covers first solves at two difficulties and
 * three delays. The fact follows a running total through replays, the next level and a generated
 * form.
 */
using Xunit;

/// <summary>Job 7's points rules, through the game's own solve path.</summary>
public class PointsTests
{
    static string Shown(GameSession game) => game.Do("show Points").Trim();

    [Theory]
    [InlineData(0, 0, 100)]
    [InlineData(0, 20, 50)]
    [InlineData(0, 60, 10)]
    [InlineData(1, 0, 500)]
    [InlineData(1, 20, 250)]
    [InlineData(1, 60, 50)]
    public void AFirstSolveGetsTheAwardOfItsDifficultyAndTime(int difficulty, int extraSeconds, int points)
    {
        // The saved entry is written as tab-separated name, type and value.
        using var game = new GameSession(StartTests.ReturningPlayer("difficulty\tint\t" + difficulty));
        // The solve starts 5 + extraSeconds after the level opens, so extraSeconds 20 waits 25,
        // which gives 50 on difficulty 0 and 250 on difficulty 1.
        game.Do("wait 3", "click levelFrameLeft(Clone)", "wait " + (5 + extraSeconds));
        // Difficulty 0 is solved with a single drag, and higher difficulties go through SolveHard.
        if (difficulty == 0) game.Do(game.SolvingDrag());
        else game.SolveHard();
        // This wait lets the award be saved and shown before the asserts read it.
        game.Do("wait 8");
        Assert.Equal(points.ToString(), game.Saved("points"));
        Assert.Equal("Points text \"" + points + " 分\"", Shown(game));
    }

    [Fact]
    public void ASlowerReplayAndAReplayedRandomFormGetHalfAndTheNextFirstSolveTheWhole()
    {
        using var game = PlayTests.LevelOne();
        game.Do(game.SolvingDrag(), "wait 8");
        Assert.Equal("Points text \"100 分\"", Shown(game));
        game.Do("click btnReload", "wait 8");
        game.Do(game.SolvingDrag(), "wait 8");
        // The replay adds half of 100, bringing the total from 100 to 150.
        Assert.Equal("Points text \"150 分\"", Shown(game));
        game.Do("click btnNextLevel", "wait 5");
        game.Do(game.SolvingDrag(), "wait 8");
        // The next level's first solve adds the whole 100.
        Assert.Equal("Points text \"250 分\"", Shown(game));
        game.Do("click btnHome", "wait 3", "click Generator0", "wait 5");
        game.Do(game.SolvingDrag(), "wait 8");
        // Generator0's first solve adds 100 to reach 350, and its replay then adds 50 to reach
        // 400.
        Assert.Equal("Points text \"350 分\"", Shown(game));
        game.Do("click btnReload", "wait 5");
        game.Do(game.SolvingDrag(), "wait 8");
        Assert.Equal("Points text \"400 分\"", Shown(game));
        Assert.Equal("400", game.Saved("points"));
    }
}
