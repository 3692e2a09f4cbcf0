/*
 * Drives the start scene through the Play helpers and checks that the consent prompt and the
 * tutorial appear only until they have been answered. Each test starts with given PlayerPrefs
 * pairs, clicks UI paths, and then reloads the current level and steps the engine once so the
 * saved answer is read again at start.
 */
using UnityEngine;
using Xunit;
using static Play;

public class StartTests
{
    [Fact]
    public void FirstStartAsksForConsentOnce()
    {
        Start();
        Assert.True(Shown("AddConsentUI"));
        Assert.False(Shown("MenuUI"));

        Click("AddConsentUI/Background/GameObject/YesButton");
        // Consent is stored as the string "True", not as a bool or int.
        Assert.Equal("True", PlayerPrefs.GetString("ADD_CONSENT"));
        Assert.True(Game.hasConsent);
        Assert.False(Shown("AddConsentUI"));
        Assert.True(Shown("MenuUI"));
        Assert.Equal("High Score: 0", Text("MenuUI/HighScoreText"));

        // Reloading the loaded level and stepping once reruns the scene's start code, so the
        // prompt must now be skipped because of the stored answer.
        Application.LoadLevel(Application.loadedLevel);
        Engine.Step();
        Assert.False(Shown("AddConsentUI"));
        Assert.True(Shown("MenuUI"));
    }

    [Fact]
    public void AnsweredConsentIsReadAtStart()
    {
        Start("ADD_CONSENT", "False");
        Assert.False(Shown("AddConsentUI"));
        Assert.True(Shown("MenuUI"));
        Assert.False(Game.hasConsent);
    }

    [Fact]
    public void TutorialShowsOnlyTheFirstTime()
    {
        Start("ADD_CONSENT", "True");
        Click("MenuUI/StartButton");
        Assert.True(Shown("TutorialUI"));
        // While the tutorial is open the game is paused, and closing it unpauses.
        Assert.True(GameController.isGamePaused);

        Click("TutorialUI/CloseButton");
        Assert.True(Shown("InGameUI"));
        Assert.Equal("Score: 0", Text("InGameUI/ScoreText"));
        Assert.Equal("Level: 1", Text("InGameUI/LevelText"));
        Assert.False(GameController.isGamePaused);

        Application.LoadLevel(Application.loadedLevel);
        Engine.Step();
        Click("MenuUI/StartButton");
        Assert.False(Shown("TutorialUI"));
        Assert.True(Shown("InGameUI"));
        Assert.False(GameController.isGamePaused);
    }
}
