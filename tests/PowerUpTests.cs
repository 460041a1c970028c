/*
 * Checks the three power-ups by index: 0 trampoline, 1 hourglass, 2 grabber. Catch starts a game
 * that is not the first one, so it uses the regular fall speed, and sorts everything correctly. It
 * sends power-ups of other indexes to Recycling so they are not caught, until the wanted one's
 * icon shows. NextTrash keeps playing until a trash item is above a given height and returns the
 * highest trash item.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PowerUpTests
{
    /// <summary>Sorts everything right, catching power-ups in the basket, until this one is held.</summary>
    private static Session Catch(string powerUp, int index)
    {
        var game = new Session("{\"Version\":\"1.0.9\",\"GamesPlayed\":1}");
        game.Do("click Play");
        // The time limit is long because the wanted power-up has to turn up by chance.
        game.Play(600f, i => i.IsPowerUp() && i.GetPowerUpType() != index ? "Recycling" : Session.Right(i), () => game.Screen.Contains($"image {powerUp}Icon"));
        Assert.Contains("play powerUp", game.Output);
        return game;
    }

    private static Item NextTrash(Session game, float above = 3f)
    {
        game.Play(30f, Session.Right, () => game.Items.Any(i => i.IsTrash() && i.transform.position.y > above));
        return game.Items.Where(i => i.IsTrash()).OrderBy(i => i.transform.position.y).Last();
    }

    [Fact]
    public void TrampolineBouncesTheNextTrashOutOfTheBasketOnce()
    {
        using Session game = Catch("Trampoline", 0);
        Item item = NextTrash(game);
        // Trash sent into the basket while holding the trampoline bounces back up instead of
        // costing a life, and this uses up the icon.
        game.Play(30f, i => i == item ? "Basket" : Session.Right(i), () => item.IsRebounce());
        Assert.Contains("play trampoline", game.Output);
        Assert.DoesNotContain("TrampolineIcon", game.Screen);
        float y = item.transform.position.y;
        game.Do("wait 0.5");
        Assert.True(item.transform.position.y > y);
        Assert.Equal(3, game.Lives);

        // The trampoline is spent, so the same item landing in the basket again costs a life, from
        // 3 to 2.
        game.Play(30f, i => i == item ? "Basket" : Session.Right(i), () => item == null);
        Assert.Equal(2, game.Lives);
    }

    [Fact]
    public void HourglassHalvesTheSpeedOfItemsForFiveSeconds()
    {
        using Session game = Catch("Hourglass", 1);
        Assert.Contains("play ticking", game.Output);
        // A height above 6.9 gives a freshly spawned item with room left to fall during both
        // measurements.
        Item item = NextTrash(game, 6.9f);
        float y = item.transform.position.y;
        game.Do("wait 0.5");
        float slow = y - item.transform.position.y;
        // The game plays on until the icon goes, which is the end of the five seconds.
        game.Play(6f, Session.Right, () => !game.Screen.Contains("HourglassIcon"));
        Assert.Contains("stop ticking", game.Output);
        y = item.transform.position.y;
        game.Do("wait 0.5");
        // Once the effect ends, the same half-second drop is twice the slowed one, within 0.02.
        Assert.Equal(2f * slow, y - item.transform.position.y, 0.02f);

        // Home while an hourglass runs stops its ticking too.
        game.Find<TrashManager>().ActivatePowerUp(1);
        game.Do("click Pause", "click Home");
        Assert.Equal(2, Regex.Matches(game.Output, "stop ticking").Count);
    }

    [Fact]
    public void GrabberIsHeldAgainstOtherPowerUpsAndForgivesTheNextWrongSort()
    {
        using Session game = Catch("Grabber", 2);
        Item other = null;
        // Waits for another power-up to appear and then for it to leave. A single powerUp sound
        // and a single icon show it was not taken while the grabber was held.
        game.Play(600f, Session.Right, () => (other ??= game.Items.FirstOrDefault(i => i.IsPowerUp())) != null);
        game.Play(30f, Session.Right, () => other == null);
        Assert.Single(Regex.Matches(game.Output, "play powerUp"));
        Assert.Single(Regex.Matches(game.Screen, "Icon"));

        Item item = NextTrash(game);
        // The next trash is sorted wrongly, yet all 3 lives stay, and the grabber is used up.
        game.Play(30f, i => i == item ? Session.Wrong(i) : Session.Right(i), () => item == null);
        Assert.Equal(3, game.Lives);
        Assert.Contains("play grabber", game.Output);
        Assert.DoesNotContain("GrabberIcon", game.Screen);
    }
}
