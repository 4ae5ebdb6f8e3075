/*
 * Checks the first launch and the basic run through SceneTest's helpers. Launch loads a scene over
 * a fresh data folder, Play lets the player land, Jump waits out one flight and Die waits nine
 * seconds for game over. Landing on the first cloud makes the score 1, and each jump adds one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchAndPlayTests : SceneTest
{
    [Fact]
    public void LaunchLoadsTheSavesAndShowsTheMainMenu()
    {
        Launch();
        Assert.True(File.Exists(Path.Combine(DataPath, SaveManager.saveFileName)));
        Assert.True(File.Exists(Path.Combine(DataPath, SaveManager.auxSaveFileName)));
        Assert.Equal(new[] { "Paca" }, Game.SaveManager.currentSave.UnlockedList);
        Assert.Contains("cloud services initilized", Log.ToString());
        Assert.Equal(Menu.MenuState.MainMenu, Scene.Screen);
        Assert.True(Scene.Menu.Panels[0].activeSelf);
        Assert.False(Scene.Menu.Panels.Skip(1).Any(p => p.activeSelf));
        Assert.Single(Scene.CheckpointMenu.CheckpointUIElements);
        Assert.Equal("0", Scene.Coins.text);
        Assert.True(Scene.ClaimButton.interactable);
        Assert.True(Scene.Privacy.GetComponent<Animator>().GetBool("activeWindow"));
        Assert.Contains("Local User Details", Log.ToString());
        // Master volume is read right after launch and again two seconds later; below -6 dB and
        // then above -3 dB means the launch fades the sound in.
        Scene.Mixer.GetFloat("MasterVolume", out float early);
        Scene.Run(2);
        Scene.Mixer.GetFloat("MasterVolume", out float late);
        Assert.True(early < -6 && late > -3, $"master {early} dB, then {late} dB");
    }

    [Fact]
    public void PlayStartsARunFromTheFirstCloud()
    {
        Launch();
        Play();
        Assert.Equal(Menu.MenuState.PlayingMenu, Scene.Screen);
        Assert.True(Game.isPlaying);
        Assert.True(Game.TutorialManager.gameObject.activeSelf);
        Assert.Equal(1, Score);
        Assert.Equal("1", Game.HUD.textScore.text);
    }

    [Fact]
    public void SpaceJumpsToTheNextCloud()
    {
        Launch();
        Play();
        float cameraX = Scene.CameraControl.transform.position.x;
        float abyssY = Scene.Abyss.transform.position.y;
        Jump();
        Assert.Equal(2, Score);
        // The record follows the score during the run: one jump makes both 2 before any death.
        Assert.Equal(2, Game.SaveManager.currentSave.RecordScore);
        Assert.True(Scene.Player.transform.position.x > 4);
        Assert.True(Scene.CameraControl.transform.position.x > cameraX + 4);
        Assert.True(Scene.Abyss.transform.position.y > abyssY);
    }

    [Fact]
    public void ATouchJumpsUnlessItIsOverUI()
    {
        Launch();
        Play();
        // The same tap must not jump when its second argument is true, and with false it takes the
        // score from 1 to 2.
        Input.Tap(0, true);
        Scene.Run(2);
        Assert.Equal(1, Score);
        Input.Tap(0, false);
        Scene.Run(2);
        Assert.Equal(2, Score);
    }

    [Fact]
    public void NothingJumpsWhilePausedOrDead()
    {
        Launch();
        Play();
        Game.HUD.PauseButton();
        Input.PressKey(KeyCode.Space);
        Scene.Run(2);
        Assert.Equal(1, Score);
        // Unpaused first because time does not pass while paused, so Die's nine seconds could not
        // reach game over; Space after game over must not jump either.
        Game.UnPauseGame();
        Die();
        Input.PressKey(KeyCode.Space);
        Scene.Run(2);
        Assert.Equal(1, Score);
    }
}
