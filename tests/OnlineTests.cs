/*
 * Checks score upload, the offline score queue, the leaderboard screen and the username rules
 * against a local score server. The tests also read that server's board directly over HTTP and
 * compare it with what the game shows. The offline and online commands switch the game's network
 * state between steps. Queue is the path of the offline score file under the session's data
 * folder, and Rows flattens the leaderboard screen into rank, player, total and highest fields
 * joined by '|'.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    private static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// Returns the entry list of one period, such as AllTime or Daily, from the GetLeaderboards
    /// response. The blocking .Result makes the request finish before any assert runs.
    /// </summary>
    private static JsonElement Board(Session game, string period) =>
        JsonDocument.Parse(client.GetStringAsync(game.ServerUrl + "/api/GetLeaderboards").Result).RootElement.GetProperty(period).GetProperty("LeaderboardEntryList");

    private static string Queue(Session game) => Path.Combine(game.DataDir, "data", "offlineScores.json");

    /// <summary>
    /// Keeps only the rank, player, total and highest lines, in screen order, and takes the quoted
    /// text of each. Two rows therefore read like "1|a|10|5|2|Bee|8|8", and no rows give "".
    /// </summary>
    private static string Rows(Session game) => string.Join("|", game.Screen.Split('\n').Where(l => l.StartsWith("text rank") || l.StartsWith("text playerID") || l.StartsWith("text totalScore") || l.StartsWith("text highestScore")).Select(l => l.Split('"')[1]));

    [Fact]
    public void ScoresAreUploadedOnlineAndQueuedOffline()
    {
        using var game = new Session(withServer: true);
        // The name typed while offline is the one later uploaded, and "Eco Hero" is refused for
        // its space. ChangeUsername stays 1 until a score upload carries the name, and it is 0
        // afterward.
        game.Do("wait 0.5", "offline", "click Settings", "type Username Offline1", "type Username Eco Hero", "online", "click Home");
        Assert.Equal(1, PlayerPrefs.GetInt("ChangeUsername"));
        game.PlayToGameOver(2);
        JsonElement entry = Board(game, "AllTime").EnumerateArray().Single();
        Assert.Equal(2, entry.GetProperty("TotalScore").GetInt32());
        Assert.Equal("Offline1", entry.GetProperty("Username").GetString());
        Assert.Equal(0, PlayerPrefs.GetInt("ChangeUsername"));

        // An offline game that ends at score 0 writes no queue file, while one that ends at score
        // 1 is queued.
        game.Do("offline", "click Home");
        game.PlayToGameOver(0);
        Assert.False(File.Exists(Queue(game)));
        game.Do("click Restart");
        game.PlayToGameOver(1);
        Assert.Contains("\"Score\":1", File.ReadAllText(Queue(game)));

        // Back online, opening the leaderboard sends the queued score and leaves an empty JSON
        // object in the file. The server total then goes from 2 to 3, and the row shows total 3
        // with highest 2.
        game.Do("online", "click Home", "click Leaderboard", "wait 1");
        Assert.Equal("{}", File.ReadAllText(Queue(game)));
        Assert.Equal(3, Board(game, "AllTime")[0].GetProperty("TotalScore").GetInt32());
        Assert.Equal($"1|{PlayerPrefs.GetString("Username")}|3|2", Rows(game));
    }

    [Fact]
    public void AFailedUploadIsQueuedAndKeptWhileTheServerIsDown()
    {
        // No server is started here, so the upload fails. The score stays queued and the
        // leaderboard shows a warning.
        using var game = new Session();
        game.Do("wait 0.5");
        // Sign-in succeeds while the network is up, so a player ID is saved within half a second.
        Assert.NotEqual("", PlayerPrefs.GetString("PlayerID"));
        game.PlayToGameOver(1);
        game.Do("click Home", "click Leaderboard", "wait 1");
        Assert.Contains("\"Score\":1", File.ReadAllText(Queue(game)));
        Assert.Contains("text Warning", game.Screen);
    }

    [Fact]
    public void LeaderboardListsPlayersAndSwitchesPeriodAndSorting()
    {
        using var game = new Session(withServer: true);
        // Player a scores 5 twice (total 10, highest 5) and b scores 8 once. Only b is given a
        // name, so a is listed by its ID.
        foreach ((string player, int score) in new[] { ("a", 5), ("a", 5), ("b", 8) })
            client.PostAsync(game.ServerUrl + "/api/UpdateScore?code=x", new StringContent($"{{\"PlayerID\":\"{player}\",\"Score\":{score}}}")).Wait();
        client.PostAsync(game.ServerUrl + "/api/UpdatePlayerUsername", new StringContent("{\"PlayerID\":\"b\",\"Username\":\"Bee\"}")).Wait();

        game.Do("click Leaderboard", "wait 1");
        // The default order is by total, so a (10) comes first. Highest reorders by best score,
        // putting Bee (8) above a (5).
        Assert.Equal("1|a|10|5|2|Bee|8|8", Rows(game));
        game.Do("click Highest");
        Assert.Equal("1|Bee|8|8|2|a|10|5", Rows(game));
        Assert.Contains("button Highest \"HIGHEST\" underlined", game.Screen);
        // Daily keeps the Highest sort. All scores were posted just now, so the daily rows match
        // the all-time ones.
        game.Do("click Daily", "wait 0.1");
        Assert.Contains("button Daily \"DAILY\" underlined", game.Screen);
        Assert.DoesNotContain("\"ALL TIME\" underlined", game.Screen);
        Assert.Equal("1|Bee|8|8|2|a|10|5", Rows(game));
        Assert.DoesNotContain("text Warning", game.Screen);

        // Offline, the leaderboard shows the warning and no rows at all.
        game.Do("offline", "click Home", "click Leaderboard", "wait 1");
        Assert.Contains("text Warning", game.Screen);
        Assert.Equal("", Rows(game));
    }

    [Fact]
    public void UsernameTakesThreeToTwentyLettersAndDigits()
    {
        using var game = new Session(withServer: true);
        game.Do("wait 0.5", "click Settings", "type Username Recycler7");
        Assert.Equal("Recycler7", PlayerPrefs.GetString("Username"));
        // A score is posted directly so that the player appears on the board and the saved name
        // can be read there.
        client.PostAsync(game.ServerUrl + "/api/UpdateScore", new StringContent($"{{\"PlayerID\":\"{PlayerPrefs.GetString("PlayerID")}\",\"Score\":1}}")).Wait();
        Assert.Equal("Recycler7", Board(game, "AllTime")[0].GetProperty("Username").GetString());

        // "Ab" is too short and "Eco Hero" has a space. Both are refused, and the field goes back
        // to the saved name.
        foreach (string rejected in new[] { "Ab", "Eco Hero" })
        {
            game.Do("type Username " + rejected);
            Assert.Contains("input Username \"Recycler7\"", game.Screen);
        }
        // A 25-letter name is cut to its first 20 letters rather than refused, both locally and on
        // the server.
        game.Do("type Username ABCDEFGHIJKLMNOPQRSTUVWXY");
        Assert.Equal("ABCDEFGHIJKLMNOPQRST", PlayerPrefs.GetString("Username"));
        Assert.Equal("ABCDEFGHIJKLMNOPQRST", Board(game, "AllTime")[0].GetProperty("Username").GetString());
    }

    [Fact]
    public void BelatedScoresLandInTheirPeriods()
    {
        using var game = new Session(withServer: true);
        // The all-time row counts every test score (total 4321, best 4000), while each shorter
        // period down to Daily counts only a total of 21 with best 20.
        game.Do("wait 0.5", "click Settings", "click TestBelatedScores", "click Home", "click Leaderboard", "wait 1");
        string name = PlayerPrefs.GetString("Username");
        Assert.Equal($"1|{name}|4321|4000", Rows(game));
        foreach (string period in new[] { "Monthly", "Weekly", "Daily" })
        {
            game.Do("click " + period);
            Assert.Equal($"1|{name}|21|20", Rows(game));
        }
    }
}
