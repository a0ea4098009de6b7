/*
 * Checks the menus, sound, info panel, back key, background and FPS counter through the same
 * scripted GameSession, reading positions and states from its text dump and from the saved
 * settings. Y and Line are small parsers over that dump. Two of the tests open a second session on
 * the same settings file, to show that a setting written by the first session is read back at
 * start-up.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>Jobs 3, 4 and 11 to 14: menus, sound, info, home and exit, background and FPS.</summary>
public class SceneTests
{
    /// <summary>
    /// Takes the second coordinate after " at (", so "at (0, 2000, 0)" yields 2000. It throws if
    /// the line has no position.
    /// </summary>
    static float Y(string shownLine) =>
        float.Parse(shownLine.Split(" at (")[1].Split(", ")[1], CultureInfo.InvariantCulture);

    /// <summary>
    /// The line must be the name alone or the name followed by a space, so "cont" cannot match
    /// "cont0". First throws if no line matches.
    /// </summary>
    static string Line(string shown, string name) =>
        shown.Split('\n').First(l => l.Trim().StartsWith(name + " ") || l.Trim() == name);

    [Fact]
    public void MainMenuPutsGroupAndGeneratorButtonsUnderTheirRowsAndRestoresItsScroll()
    {
        using var game = new GameSession(StartTests.ReturningPlayer("Main\tfloat\t2000"));
        string menu = game.Do("wait 3", "show content");
        // The saved scroll value of 2000 is restored to the content's position.
        Assert.Equal(2000, Y(Line(menu, "content")));
        // One Y value for each level frame, in the order the menu lists them.
        var rows = menu.Split('\n').Where(l => l.Contains("levelFrame")).Select(Y).ToArray();
        var under = new (string button, int level)[] { ("Generator0", 4), ("Crystals", 8), ("Butterflies", 12), ("Hearts", 16),
            ("Generator1", 26), ("Generator2", 50), ("Generator3", 76), ("Generator4", 100) };
        foreach (var (button, level) in under)
        {
            // Each button sits 570 below the frame of the level it follows, and the next frame is
            // 1140 below that frame, which leaves room for the button.
            Assert.Equal(rows[level - 1] - 570, Y(Line(menu, button)));
            Assert.Equal(rows[level - 1] - 1140, rows[level]);
        }
        // Without a button the rows step by 440: frames 1 and 3 are one row apart.
        Assert.Equal(rows[0] - 440, rows[2]);
    }

    [Fact]
    public void GroupMenuShowsTenLevelsWithTheGroupsProgressAndHomeReturnsToIt()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        string sub = game.Do("wait 3", "click Butterflies", "wait 2", "show content");
        Assert.Contains("scene SubMenu", game.Printed);
        Assert.Contains("menuName image textures/zh/menuNameButterflies", sub);
        Assert.Equal(10, sub.Split('\n').Count(l => l.Contains("levelFrame")));
        // In a fresh group only the first of its ten levels is open.
        Assert.Equal(9, sub.Split('\n').Count(l => l.Contains("lock image none")));
        game.Do("drag 500 900 500 1000");
        Assert.Equal("0", game.Saved("Butterflies"));
        game.Do("click levelFrameLeft(Clone)", "wait 5");
        // 11 line entries, doubled, must equal 22.
        Assert.Equal(22, game.Do("show cont0").Split('\n').Count(l => l.Contains("line 2 points")) * 2);
        game.Do(game.SolvingDrag(), "wait 8");
        // The group's progress moves to 2, and Main_solved_id reads 1.
        Assert.Equal(new[] { "2", "1", "1" }, new[] { "Butterflies_solved_id", "Main_solved_id", "Butterflies1" }.Select(game.Saved));
        Assert.Contains("scene SubMenu", game.Do("click btnHome", "wait 2"));
        // One lock fewer after the solve: two of the ten levels are now open.
        Assert.Equal(8, game.Do("show content").Split('\n').Count(l => l.Contains("lock image none")));
    }

    [Fact]
    public void SoundToggleSilencesMusicAndEffectsIsSavedAndTheNextTrackFollows()
    {
        // Both sessions share this file, so the second one reads the setting the first one saved.
        string prefs = StartTests.ReturningPlayer();
        using (var game = new GameSession(prefs))
        {
            game.Do("wait 3");
            // Clicking the info button plays the button sound effect.
            Assert.Contains("s audio sounds/button playing", game.Do("click btnInfo", "show app"));
            string playing = Line(game.Do("wait 1", "show app"), "app");
            game.Do("click btnSound");
            var off = game.Do("show app");
            Assert.Contains("stopped", Line(off, "app"));
            Assert.Contains("btnSoundDisable", off);
            // Turning the sound off stops the music, shows the disabled icon and saves 0.
            Assert.Equal("0", game.Saved("isMusicEnabling"));
            // With the sound off, closing the info panel plays no effect.
            Assert.DoesNotContain(" s audio", game.Do("click btnCloseInfo", "show app"));
        }
        using (var again = new GameSession(prefs))
        {
            string app = again.Do("wait 3", "show app");
            // The saved 0 makes the second session start with the music stopped.
            Assert.Contains("stopped", Line(app, "app"));
            again.Do("click btnSound");
            string first = Line(again.Do("show app"), "app");
            Assert.Contains("playing", first);
            Assert.Equal("1", again.Saved("isMusicEnabling"));
            string next = Line(again.Do("wait 3.1", "show app"), "app");
            Assert.Contains("playing", next);
            // 3.1 s later a different track line is playing.
            Assert.NotEqual(first, next);
        }
    }

    [Fact]
    public void InfoPanelOpensAndCloses()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        Assert.Contains("no active object", game.Do("wait 3", "show infoLayer"));
        Assert.Contains("btnCloseInfo", game.Do("click btnInfo", "wait 1", "show infoLayer"));
        Assert.Contains("no active object", game.Do("click btnCloseInfo", "wait 1", "show infoLayer"));
    }

    [Fact]
    public void BackAsksToQuitInTheMenuAndLeavesAGameThroughTheFade()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        Assert.DoesNotContain("topBtnsLayer", game.Do("show app"));
        // In the menu, the escape key opens the exit confirmation, and the top buttons layer
        // appears from then on.
        Assert.Contains("exit_yes", game.Do("wait 3", "key escape", "wait 1", "show ExitCont"));
        Assert.Contains("topBtnsLayer", game.Do("show app"));
        Assert.Contains("no active object", game.Do("click exit_no", "wait 1", "show ExitCont"));
        game.Do("click levelFrameLeft(Clone)", "wait 3");
        // In a game, the escape key first starts the fade rather than asking to quit.
        Assert.Contains("fade image none alpha", game.Do("key escape", "wait 0.1", "show fade"));
        Assert.Contains("scene Menu", game.Do("wait 1"));
        // Once the menu has loaded, the fade image is switched off.
        Assert.Contains("fade image off", game.Do("wait 1", "show fade"));
        Assert.Contains("scene GameScene", game.Do("click levelFrameLeft(Clone)", "wait 1"));
        Assert.Contains("scene Menu", game.Do("click btnHome", "wait 1"));
        game.Do("key escape", "wait 1", "click exit_yes");
        // Confirming the exit ends the session.
        Assert.True(game.Ended);
    }

    [Fact]
    public void BackgroundDriftsAndFadesBehindTheGameAndTheFpsShowsSixty()
    {
        using var game = new GameSession(StartTests.ReturningPlayer());
        string before = game.Do("wait 3", "click levelFrameLeft(Clone)", "wait 2", "show plexusCont");
        string after = game.Do("wait 5", "show plexusCont");
        var lines = after.Split('\n').Where(l => l.Contains("sprite alpha")).ToArray();
        Assert.NotEmpty(lines);
        // Behind the game, every background sprite is at an alpha of 0.1 or less.
        Assert.All(lines, l => Assert.True(PlayTests.Alpha(l) <= 0.1f));
        // The header line is skipped, and the remaining lines must differ, showing the sprites
        // have moved.
        Assert.NotEqual(before.Split('\n').Skip(1), after.Split('\n').Skip(1));
        // The background container reports 6 particles, and its own line also changes over the 5
        // s.
        Assert.Contains("particles 6 alpha", Line(after, "plexusCont"));
        Assert.NotEqual(Line(before, "plexusCont"), Line(after, "plexusCont"));
        Assert.Contains("fps text \"60\"", game.Do("show fps"));
    }
}
