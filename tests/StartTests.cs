/*
 * Checks startup: the main menu, the setup of a fresh install, how the saved Version decides
 * between resetting and keeping saved data, and the sign-in retries while offline.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMenuAndSetsUpAFreshInstall()
    {
        using var game = new Session();
        // The screen is read before and after the wait because the title line must change in
        // between.
        string first = game.Screen;
        game.Do("wait 0.6");
        string screen = game.Screen;

        foreach (string button in new[] { "Play", "Milestones", "Leaderboard", "Settings", "Info" }) Assert.Contains("button " + button + " ", screen);
        Assert.Contains("image Background0", screen);
        Assert.NotEqual(Regex.Match(first, "Title.*").Value, Regex.Match(screen, "Title.*").Value);
        Assert.Single(Regex.Matches(game.Output, "play BackgroundMusic"));
        Assert.Equal("1.0.9", PlayerPrefs.GetString("Version"));
        Assert.Equal(0, PlayerPrefs.GetInt("GamesPlayed", -1));
        // A generated username is letters followed by two digits.
        Assert.Matches("^[A-Za-z]+[0-9]{2}$", PlayerPrefs.GetString("Username"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChangeUsername"));
        Assert.NotEqual("", PlayerPrefs.GetString("PlayerID"));
    }

    [Fact]
    public void FreshInstallResetsSavedDataOnceButAnUpgradeKeepsIt()
    {
        // The seed has no Version, so it counts as a fresh install and its values are reset.
        using var game = new Session("{\"HighScore\":9,\"TotalTrash\":40}");
        Assert.Equal(0, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal(0, PlayerPrefs.GetInt("TotalTrash"));

        string queue = Path.Combine(game.DataDir, "data", "offlineScores.json");
        // Saved data without a Version is written again. The next start treats it as fresh once
        // more and deletes the queue.
        File.WriteAllText(queue, "{\"Scores\":[{\"Score\":5,\"Timestamp\":\"2024-09-01T08:00:00.0000000Z\"}]}");
        File.WriteAllText(Path.Combine(game.DataDir, "playerprefs.json"), "{\"HighScore\":9}");
        game.Restart();
        Assert.False(File.Exists(queue));

        // An older Version counts as an upgrade, so the high score is kept and only Version is
        // updated.
        PlayerPrefs.SetInt("HighScore", 7);
        PlayerPrefs.SetString("Version", "1.0.0");
        PlayerPrefs.Save();
        game.Restart();
        Assert.Equal(7, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("1.0.9", PlayerPrefs.GetString("Version"));
    }

    [Fact]
    public void SignInRetriesEveryFiveSecondsWhileOffline()
    {
        using var game = new Session(offline: true);
        game.Do("wait 6");
        Assert.Equal("", PlayerPrefs.GetString("PlayerID"));

        // The network comes back at about 6 s. At 9 s the player ID is still empty, and by 11.1 s
        // it is set, so the retry waits for its 5-second slot.
        game.Do("online", "wait 3");
        Assert.Equal("", PlayerPrefs.GetString("PlayerID"));
        game.Do("wait 2.1");
        Assert.NotEqual("", PlayerPrefs.GetString("PlayerID"));
    }
}
