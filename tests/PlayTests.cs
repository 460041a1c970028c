/*
 * Plays the game scene through Session commands and checks the screen text, the sound log in
 * Output and the saved preferences. Covered are the first-game training fall speed against the
 * regular one, bin selection and swapping, scoring and lives, the game-over screen, restart and
 * home, and pause. Fall measures how far an item drops during one wait command, and the tests
 * compare that to an expected distance per second.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// The result is positive for a drop because falling lowers y. It is 0 while time is stopped.
    /// </summary>
    private static float Fall(Session game, Item item, string wait = "wait 1")
    {
        float y = item.transform.position.y;
        game.Do(wait);
        return y - item.transform.position.y;
    }

    [Fact]
    public void PlayShowsTheGameAndItemsFallOnTheTrainingCurve()
    {
        using var game = new Session();
        game.Do("click Play");
        string screen = game.Screen;
        Assert.DoesNotContain("button Play", screen);
        Assert.Contains("text Score \"0\"", screen);
        Assert.Equal(3, game.Lives);
        Assert.Contains("button Pause", screen);
        foreach (string bin in Scenes.BinNames) Assert.Contains($"text {bin}Label", screen);

        // Half a second in, exactly one item exists, at y about 6.5.
        game.Do("wait 0.5");
        Item item = game.Items.Single();
        Assert.Equal(6.5f, item.transform.position.y, 0.05f);
        // The first game, seeded with no GamesPlayed, falls about 1 unit per second, with bin
        // labels shown.
        Assert.InRange(Fall(game, item), 0.99f, 1.02f);
    }

    [Fact]
    public void AfterTheFirstGameItemsFollowTheRegularCurveWithoutLabels()
    {
        using var game = new Session("{\"Version\":\"1.0.9\",\"GamesPlayed\":1}");
        game.Do("click Play", "wait 0.5");
        Assert.DoesNotContain("Label", game.Screen);
        // With GamesPlayed 1 the fall is about 1.5 units per second.
        Assert.InRange(Fall(game, game.Items.Single()), 1.49f, 1.53f);
    }

    [Fact]
    public void TappingBinsSelectsSwapsAndDeselectsButNotWhilePaused()
    {
        using var game = new Session();
        game.Do("click Play", "click Recycling");
        Assert.Contains("play select", game.Output);
        // Tapping a bin selects it and draws it at scale 1.10.
        Assert.Matches("bin Recycling at .* scale 1.10", game.Screen);

        // Tapping a second bin swaps the two: Recycling moves to x 0 and Compost to x -4, and
        // Recycling loses its enlarged scale.
        game.Do("click Compost");
        Assert.Contains("play switch", game.Output);
        Assert.Equal((0f, -4f), (game.BinX("Recycling"), game.BinX("Compost")));
        Assert.DoesNotContain("scale", game.Screen.Split('\n').First(l => l.StartsWith("bin Recycling")));

        // Tapping the same bin twice deselects it.
        game.Do("click Garbage", "click Garbage");
        Assert.Contains("play unselect", game.Output);

        // The select count is taken before pausing, so a bin tap while paused must add none.
        int selects = Regex.Matches(game.Output, "play select").Count;
        game.Do("click Pause", "click Basket");
        Assert.Equal(selects, Regex.Matches(game.Output, "play select").Count);
    }

    [Fact]
    public void SortingScoresAndEachMistakeCostsALife()
    {
        using var game = new Session();
        game.Do("click Play");
        // Correct sorts run until the score reads 1. The last sound must be an impact sound
        // numbered 1 to 20.
        game.Play(60f, Session.Right, () => game.Screen.Contains("text Score \"1\""));
        Assert.Matches("play impact([1-9]|1[0-9]|20)\n", game.Output);

        // Each wrong sort costs one of the three lives, and reaching 0 shows Restart.
        game.Play(60f, Session.Wrong, () => game.Lives == 2);
        Assert.Contains("play wrong", game.Output);
        game.Play(60f, Session.Wrong, () => game.Lives == 0);
        Assert.Contains("button Restart", game.Screen);
    }

    [Fact]
    public void GameOverShowsTheResultAndSavesIt()
    {
        using var game = new Session();
        game.PlayToGameOver(2);
        string screen = game.Screen;

        // The message names the missed item and the bin it belonged in, in capitals.
        Assert.Matches("text Message \"[A-Z ]+ DID NOT FALL INTO (RECYCLING|RETURNABLES|COMPOST|GARBAGE) BIN!\"", screen);
        Assert.Contains("\"SCORE: 2\"", screen);
        Assert.Contains("\"HIGHSCORE: 2\"", screen);
        Assert.Contains("\"TOTAL TRASH: 2\"", screen);
        string sentence = Regex.Match(screen, "text Motivation \"(.*)\"").Groups[1].Value;
        // The motivation line must be one of the sentences in the resource file copied next to the
        // tests.
        JsonElement sentences = JsonDocument.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "motivational_sentences.json"))).RootElement;
        Assert.Contains(sentence, sentences.GetProperty("motivational_sentences").EnumerateArray().Select(s => s.GetString()));
        // After one game scoring 2, the high score is 2, the total trash is 2 and the games played
        // is 1.
        Assert.Equal((2, 2, 1), (PlayerPrefs.GetInt("HighScore"), PlayerPrefs.GetInt("TotalTrash"), PlayerPrefs.GetInt("GamesPlayed")));
        // The background music stops right before the game-over sound plays.
        Assert.Contains("stop BackgroundMusic\nsound: play gameOver", game.Output);
    }

    [Fact]
    public void RestartPlaysFromZeroAndHomeReturnsToTheMenu()
    {
        using var game = new Session();
        game.PlayToGameOver(1);
        // The restarted game is no longer the first one, so the bin labels are gone.
        game.Do("click Restart", "wait 1");
        string screen = game.Screen;
        Assert.Contains("text Score \"0\"", screen);
        Assert.Equal(3, game.Lives);
        Assert.DoesNotContain("Label", screen);
        Assert.DoesNotContain("button Restart", screen);
        Assert.NotEmpty(game.Items);

        // Home is reached with a bin selected and the game paused. It must still clear the items
        // and bins and reset the container scale and timeScale to 1.
        game.Do("click Recycling", "click Pause", "click Home", "wait 0.1");
        screen = game.Screen;
        Assert.Contains("button Play", screen);
        Assert.Empty(game.Items);
        Assert.DoesNotContain("bin ", screen);
        Assert.Equal(1f, game.Find<Container>().transform.localScale.x);
        Assert.Equal(1f, Time.timeScale);

        game.PlayToGameOver(0);
        // Only the output after this point is checked, because the music also started when the
        // menu first loaded.
        int before = game.Output.Length;
        game.Do("click Home");
        Assert.Contains("play BackgroundMusic", game.Output.Substring(before));
    }

    [Fact]
    public void PauseStopsTimeAndInfoLeadsBackToTheGame()
    {
        using var game = new Session();
        // Two seconds in, there is one item, and pausing freezes its fall at 0.
        game.Do("click Play", "wait 2", "click Pause");
        Item item = game.Items.Single();
        Assert.Equal(0f, Fall(game, item));
        Assert.Contains("button Resume", game.Screen);

        // Info from the pause menu hides the items, and Back returns to the still-paused game.
        game.Do("click Info");
        Assert.Contains("text Overview", game.Screen);
        Assert.DoesNotContain("item ", game.Screen);
        game.Do("click Back");
        Assert.Contains("item ", game.Screen);
        Assert.Contains("button Resume", game.Screen);

        game.Do("click Resume");
        // After resuming, the item falls again at about the training speed of 1 unit per second.
        Assert.InRange(Fall(game, item), 0.9f, 1.1f);
    }
}
