/*
 * Drives the main menu with scripted clicks and checks the rendered screen text: milestone
 * progress and which background is selected, the mute buttons and their mixer levels, and the info
 * screen leading into the tutorial. Each test builds its own Session, some seeded with saved
 * preferences as JSON, and calls Restart to check what a relaunch keeps.
 */
using Xunit;

public class MenuTests
{
    [Fact]
    public void MilestonesShowProgressAndSelectTheirBackground()
    {
        // The seed carries Version, so it is kept. With 60 trash the first milestone (50) is full
        // and the second (150) is 60 / 150 = 40% done.
        using var game = new Session("{\"Version\":\"1.0.9\",\"TotalTrash\":60}");
        game.Do("click Milestones");
        string screen = game.Screen;
        Assert.Contains("text MilestoneTitle", screen);
        // Each pattern ties a milestone button to its next three lines: the progress text, the
        // percentage text and the state image.
        Assert.Matches("button Milestone1 at .*\ntext Progress \"50 / 50\" at .*\ntext Percentage \"100,0%\" at .*\nimage Unlocked", screen);
        Assert.Matches("button Milestone2 at .*\ntext Progress \"60 / 150\" at .*\ntext Percentage \"40[.,]0%\" at .*\nimage Locked", screen);
        Assert.Matches("button Milestone0 at .*\n.*\n.*\nimage Selected", screen);

        // Milestone2 is still locked at 40%, so clicking it only plays the locked sound.
        game.Do("click Milestone2");
        Assert.EndsWith("play locked\n", game.Output);
        game.Do("click Milestone1");
        Assert.Matches("button Milestone1 at .*\n.*\n.*\nimage Selected", game.Screen);
        Assert.Contains("image Background1", game.Screen);

        // View hides the whole milestone list so the background can be seen. A second click brings
        // the list back.
        game.Do("click View");
        Assert.DoesNotContain("Milestone", game.Screen);
        Assert.Contains("image Hidden", game.Screen);
        game.Do("click View");
        Assert.Contains("button Milestone4", game.Screen);

        // The background chosen through Milestone1 must still be shown after a relaunch, in place
        // of the default one.
        game.Restart();
        Assert.Contains("image Background1", game.Screen);
        Assert.DoesNotContain("image Background0", game.Screen);
    }

    [Fact]
    public void MuteButtonsSilenceTheMixerAndStayMutedAfterARestart()
    {
        using var game = new Session();
        // -80 dB is the muted level and 0 dB the unmuted one.
        game.Do("click Settings", "click Music", "click SoundEffects");
        Assert.Contains("mixer: Music Volume -80 dB, SoundEffects Volume -80 dB", game.Screen);
        Assert.Matches("button Music at .*\nimage Muted.*\nbutton SoundEffects at .*\nimage Muted", game.Screen);

        // The mute state must be kept across a relaunch.
        game.Restart();
        game.Do("click Settings");
        Assert.Contains("mixer: Music Volume -80 dB, SoundEffects Volume -80 dB", game.Screen);
        Assert.Matches("button Music at .*\nimage Muted.*\nbutton SoundEffects at .*\nimage Muted", game.Screen);

        game.Do("click Music");
        Assert.Contains("mixer: Music Volume 0 dB, SoundEffects Volume -80 dB", game.Screen);
        Assert.Matches("button Music at .*\nimage On", game.Screen);
    }

    [Fact]
    public void InfoScreenOpensTheTutorial()
    {
        using var game = new Session();
        game.Do("click Info");
        Assert.Contains("text Overview", game.Screen);
        Assert.Contains("button Home", game.Screen);

        // The tutorial needs a short wait before its first text appears.
        game.Do("click Tutorial", "wait 0.1");
        Assert.Contains("text CenterText \"Welcome to the tutorial!", game.Screen);
        Assert.DoesNotContain("button Play", game.Screen);
    }
}
