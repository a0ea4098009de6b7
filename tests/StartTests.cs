/*
 * Covers first launch and returning launch: the consent panel, the protocol view, the intro level
 * that solves itself, the main menu's locks, level one's figure, and progress kept across
 * sessions. ReturningPlayer writes a settings file with one tab-separated name, type and value per
 * line. The other test classes use it to start straight at the menu with any progress they need.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Jobs 1, 2, 3, 5 and 15: start-up, the intro, the main menu, a level's figure, kept progress.</summary>
public class StartTests
{
    /// <summary>A settings file of a player who has accepted the consent panel and seen the intro.</summary>
    public static string ReturningPlayer(params string[] more)
    {
        // The two fixed lines mark the consent as given and the intro as seen. The caller's lines
        // follow them.
        string prefs = GameSession.NewPrefs();
        File.WriteAllLines(prefs, new[] { "this_is_new_user_0\tstring\ttrue", "isFirst\tstring\tfalse" }.Concat(more));
        return prefs;
    }

    [Fact]
    public void FirstRunAsksConsentShowsTheProtocolAndGoesToTheIntro()
    {
        // Without a settings file, the session starts as a first-time player on the consent panel.
        using var game = new GameSession();
        Assert.Contains("enterGameBtn", game.Do("show userGo"));
        Assert.Contains("closeProtoBtn", game.Do("click openProtoBtn", "show protoView(Clone)"));
        Assert.Contains("no active object", game.Do("click closeProtoBtn", "show protoView(Clone)"));
        // Waiting on the consent panel changes no scene.
        Assert.DoesNotContain("scene", game.Do("wait 3"));
        string entered = game.Do("click enterGameBtn", "wait 3");
        // Blank lines are dropped, so entering must print exactly the SDK start and then the intro
        // scene, in that order.
        Assert.Equal(new[] { "ad: InitGameSdk", "scene StartingGameScene" }, entered.Split('\n').Where(l => l.Length > 0));
        Assert.Equal("true", game.Saved("this_is_new_user_0"));
    }

    [Fact]
    public void ExitOnTheConsentPanelQuits()
    {
        using var game = new GameSession();
        game.Do("click exitGameBtn");
        Assert.True(game.Ended);
    }

    [Fact]
    public void IntroSolvesItselfShowsStarsWithoutPointsAndLeadsToTheMenuOnce()
    {
        using var game = new GameSession();
        // Entering before the splash's 2 s timer and tapping the splash start the intro only once.
        string entered = game.Do("click enterGameBtn", "click splash", "wait 10");
        // The intro scene is printed once, not twice.
        Assert.Equal(new[] { "ad: InitGameSdk", "scene StartingGameScene" }, entered.Split('\n').Where(l => l.Length > 0));
        Assert.Contains("completeStatsLayer group alpha 1", game.Do("show completeStatsLayer"));
        // The intro shows three stars but an empty points text.
        Assert.Contains("Points text \"\"", game.Do("show Points"));
        Assert.All(new[] { "Star1", "Star2", "Star3" }, s => Assert.Contains(s + " image", game.Do("show " + s)));
        Assert.DoesNotContain("rot", game.Do("show cont0").Split('\n')[0]);
        Assert.Contains("scene Menu", game.Do("click btnNextLevel", "wait 1"));
        Assert.Equal("false", game.Saved("isFirst"));
        // Leaving the intro saves isFirst as false and leaves the points total at 0.
        Assert.Equal("0", game.Saved("points"));
    }

    [Fact]
    public void MenuLocksLevelsAboveTheProgressAndStartsLevelOne()
    {
        using var game = new GameSession(ReturningPlayer());
        Assert.Contains("scene Menu", game.Do("wait 3"));
        var menu = game.Do("show content").Split('\n');
        Assert.Equal(170, menu.Count(l => l.Contains("levelFrame")));
        // With no saved progress, only level 1 of the 170 is open.
        Assert.Equal(169, menu.Count(l => l.Trim().StartsWith("lock image none")));
        // The right frame of the first row is locked, so clicking it loads no scene.
        Assert.DoesNotContain("scene", game.Do("click levelFrameRight(Clone)", "wait 1"));
        // Opening level 1 loads the game scene and asks for a banner ad straight after.
        Assert.Contains("scene GameScene\nad: LoadOrShowBannerAd", game.Do("click levelFrameLeft(Clone)", "wait 1"));
    }

    [Fact]
    public void LevelOneIsScatteredInItsColoursAndADragTurnsIt()
    {
        using var game = PlayTests.LevelOne();
        string cont = game.Do("show cont0");
        Assert.Contains("particles 24", cont.Split('\n')[0]);
        var colours = PlayTests.Colours(cont);
        // 0001.svg: a polygon of 4 sides, a polyline of 2, a line and a path of 5, in three colours.
        Assert.Equal(12, colours.Length);
        // Those 12 entries use three colours.
        Assert.Equal(3, colours.Distinct().Count());
        float[] before = game.Rotation("cont0");
        game.Do("drag 500 900 600 900", "wait 1");
        Assert.NotEqual(before, game.Rotation("cont0"));
    }

    [Fact]
    public void ProgressAndSettingsAreKeptAcrossRestarts()
    {
        string prefs = ReturningPlayer();
        using (var game = new GameSession(prefs))
        {
            game.Do("wait 3", "click levelFrameLeft(Clone)", "wait 5");
            // The 6 s wait is long enough for the record to be written.
            game.Do(game.SolvingDrag(), "wait 6");
            Assert.Contains("record text", game.Do("show record"));
        }
        using (var again = new GameSession(prefs))
        {
            Assert.Contains("scene Menu", again.Do("wait 3"));
            // The new session reads back the progress of 2, the result for level 1 and the 100
            // points.
            Assert.Equal(new[] { "2", "1", "100" }, new[] { "Main_solved_id", "Main1", "points" }.Select(again.Saved));
            Assert.Contains("lock image off", PlayTests.LevelButton(again, 2)[3]);
        }
    }
}
