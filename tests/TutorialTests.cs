/*
 * Runs the tutorial from start to end by reading the instruction on screen and acting on it. A
 * second test checks the tutorial's pause menu, its mute buttons and the buttons on its game-over
 * screen. OpenTutorial reaches the tutorial through Info and waits briefly for its first text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TutorialTests
{
    private static Session OpenTutorial()
    {
        var game = new Session();
        game.Do("click Info", "click Tutorial", "wait 0.1");
        return game;
    }

    [Fact]
    public void TutorialWalksThroughEveryStepBackToTheMainMenu()
    {
        using Session game = OpenTutorial();
        var texts = new List<string>();
        // The loop runs at most 600 steps of a quarter second each, about 150 s of game time, and
        // stops once the main menu's Play button is back.
        for (int step = 0; step < 600 && !game.Screen.Contains("button Play"); step++)
        {
            // The instruction may be in the Center, Top or Bottom text, and group 2 is its quoted
            // text.
            string screen = game.Screen, text = Regex.Match(screen, "text (Center|Top|Bottom)Text \"([^\"]*)\"").Groups[2].Value;
            if (!texts.Contains(text)) texts.Add(text);
            // Ordering by IsTrash puts non-trash items first, so a power-up is picked whenever one
            // is on screen.
            Item item = game.Items.OrderBy(i => i.IsTrash()).FirstOrDefault();
            if (text.StartsWith("Select the Recycling bin"))
            {
                // While the tutorial asks for Recycling, a tap on Compost is ignored and plays no
                // select sound.
                Assert.Contains("bin Recycling highlighted", screen);
                game.Do("click Compost");
                Assert.DoesNotContain("play select", game.Output);
                game.Do("click Recycling");
            }
            else if (text.StartsWith("Great! Now select the Compost bin")) game.Do("click Compost");
            else if (text.Contains("Tap on pause")) game.Do("click Pause");
            else if (text.Contains("press the overview button")) game.Do("click Overview");
            else if (text.Contains("return to the game")) game.Do("click Back");
            else if (screen.Contains("button Resume")) game.Do("click Resume");
            else if (text.Contains("Tap to")) game.Do("tap");
            else if (text.Contains("switch the proper bin")) game.MoveUnder("Recycling", item);
            else if (text.Contains("catch the rubberduck")) game.MoveUnder("Garbage", item);
            else if (text.StartsWith("Catch the") || text.Contains("try it out")) game.MoveUnder("Basket", item);
            game.Do("wait 0.25");
        }

        Assert.Contains("button Play", game.Screen);
        string[] steps = { "Welcome", "Select the Recycling", "Good job", "You scored!", "Oh wait", "And now press", "Here we have", "Now switch",
            "You scored again", "The first Power-Up", "Great! Now the trampoline", "Let's quickly", "Nice!", "Catch the hourglass",
            "Great! Now all items", "The last Power-Up", "Catch the Grabber", "Great! Now the Grabber", "Amazing" };
        // Where keeps the order of steps, so equality means every step's text appeared at least
        // once.
        Assert.Equal(steps, steps.Where(s => texts.Any(t => t.StartsWith(s))));
        Assert.Contains("play trampoline", game.Output);
        Assert.Contains("play ticking", game.Output);
        Assert.Contains("play grabber", game.Output);
        Assert.DoesNotContain("gameOver", game.Output);
    }

    [Fact]
    public void TutorialPauseMenuSoundAndGameOverButtons()
    {
        using Session game = OpenTutorial();
        // The tutorial's pause menu drives the same mixer levels as the main settings.
        game.Do("click Pause", "click Music", "click SoundEffects");
        Assert.Contains("mixer: Music Volume -80 dB, SoundEffects Volume -80 dB", game.Screen);
        game.Do("click Music", "click Resume");
        Assert.Contains("mixer: Music Volume 0 dB, SoundEffects Volume -80 dB", game.Screen);

        // No step of the script lets trash reach a wrong bin, so a duck is dropped on the recycling bin,
        // while an hourglass runs.
        game.Find<TutorialTrashManager>().ActivatePowerUp(1);
        // The speed set here makes the item reach the bin within the 3-second wait.
        game.Find<TutorialTrashManager>().InstantiateTrash(44, 0).SetMovementSpeed(5f);
        game.Do("wait 3");
        Assert.Contains("text Message \"RUBBER DUCK DID NOT FALL INTO GARBAGE BIN!\"", game.Screen);
        Assert.Contains("\"SCORE: 0\"", game.Screen);
        Assert.Contains("play gameOver", game.Output);
        // Game over also stops the ticking of the running hourglass.
        Assert.Contains("stop ticking", game.Output);

        // Restart from the tutorial's game over starts a game at score 0 with items falling.
        game.Do("click Restart", "wait 4");
        Assert.DoesNotContain("button Restart", game.Screen);
        Assert.Contains("text Score \"0\"", game.Screen);
        Assert.NotEmpty(game.Items);

        game.Play(60f, Session.Wrong, () => game.Screen.Contains("button Restart"));
        game.Do("click Home", "wait 0.1");
        Assert.Contains("button Play", game.Screen);
        // Clicking Music here mutes it again, so both channels read -80 dB.
        game.Do("click Settings", "click Music");
        Assert.Contains("mixer: Music Volume -80 dB, SoundEffects Volume -80 dB", game.Screen);
    }
}
