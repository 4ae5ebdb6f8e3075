/*
 * Tests the menus over saves written by earlier launches. LaunchWith seeds coins and a record
 * through the game and then relaunches, so the menu is built from the saved values. Checkpoint
 * tests read whole columns of the checkpoint list. Daily reward tests rewrite the aux save's day
 * and claim time before launching again. The expected numbers follow the game's own settings,
 * except where a test changes them before Scene.Load.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>A first scene writes the save through the game; the next launch reads it.</summary>
    void LaunchWith(int coins, int record = 0, bool load = true)
    {
        // With load false the second scene is only built, so a test can change settings before
        // calling Scene.Load itself, as the star-cost test does.
        Launch();
        Game.CurrencyManager.ChangeCoins(coins);
        if (record > 0) Game.SaveManager.UpdateRecordScore(record);
        Launch(load);
    }

    string[] Column(Func<CheckpointUI, TMPro.TMP_Text> text)
    {
        // Reads one text field from each checkpoint entry in list order, so a test can compare a
        // whole column such as "0", "10".
        return Scene.CheckpointMenu.CheckpointUIElements.Select(u => text(u).text).ToArray();
    }

    float CameraX { get { return Scene.CameraControl.transform.position.x; } }

    /// <summary>Saves the reward day and its claim time, then launches again.</summary>
    void SaveRewardDay(int day, double daysSinceClaim)
    {
        SaveManager.AuxSaveGame aux = Game.SaveManager.currentAuxSave;
        // The claim time is written in UTC and invariant culture, a number of days back from now:
        // 1.5 days is a claim that is due, 3 days one that is overdue.
        aux.CurrentRewardDay = day;
        aux.DailyRewardClaimedTime = DateTime.UtcNow.AddDays(-daysSinceClaim).ToString(CultureInfo.InvariantCulture);
        Game.SaveManager.SaveAuxSaveFile(aux);
        Launch();
    }

    [Fact]
    public void PlayFromACheckpointPaysItsCostAndCountsOnFromIt()
    {
        // Coins 5 and record 19 give checkpoints at clouds 0 and 10, the second costing 6. Play
        // stays off until one more coin makes 6, and the press then takes all of them, leaving 0.
        LaunchWith(coins: 5, record: 19);
        Assert.Equal(new[] { "0", "10" }, Column(u => u.CloudNumberUI));
        Assert.Equal(new[] { "0", "6" }, Column(u => u.StarCostUI));
        var ten = Scene.CheckpointMenu.CheckpointUIElements[1];
        // No layout runs here, so the entry is placed by hand; once entry 0 is chosen again, the
        // content is expected back at an x between -10 and 0.
        ten.GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 0); // where the list's layout puts it
        ten.MyToggle.isOn = true;
        Assert.False(Scene.PlayButton.interactable);
        Scene.Run(0.1f);
        Game.CurrencyManager.ChangeCoins(1);
        Scene.CheckpointMenu.CheckpointUIElements[0].MyToggle.isOn = true;
        Scene.Run(0.5f);
        Assert.InRange(Scene.CheckpointMenu.ContentParent.GetComponent<RectTransform>().anchoredPosition.x, -10, 0);
        ten.MyToggle.isOn = true;
        Assert.True(GameScene.Press(Scene.PlayButton));
        Assert.Equal(0, Coins);
        // Starting at checkpoint 10 sets the score to 10 and numbers the first cloud 11. The
        // landing makes the score 11, and nine jumps reach 20.
        Assert.Equal(10, Score);
        Assert.Equal(11, Scene.Map.startCloud.currentNumber);
        Scene.Run(1);
        Assert.Equal(11, Score);
        for (int i = 0; i < 9; i++) Jump();
        Assert.Equal(20, Score);
        Die();
        Assert.True(GameScene.Press(Scene.MenuButton));
        // Dying at 20 adds a checkpoint for cloud 20 with a cost of 9.
        Assert.Equal(new[] { "0", "10", "20" }, Column(u => u.CloudNumberUI));
        Assert.Equal("9", Column(u => u.StarCostUI)[2]);
    }

    [Fact]
    public void AfterGameOverRetryMenuOrSkinsAndBack()
    {
        LaunchWith(coins: 50);
        Play();
        Jump();
        Die();
        Assert.True(GameScene.Press(Scene.MenuButton));
        Scene.Run(1.5f);
        Assert.Equal(Menu.MenuState.MainMenu, Scene.Screen);
        Assert.Equal(Scene.CameraControl.offset.x, CameraX, 2);
        Play();
        Die();
        // Retry starts over at score 0, and the landing on the first cloud makes it 1.
        Assert.True(GameScene.Press(Scene.RetryButton));
        Assert.Equal(Menu.MenuState.PlayingMenu, Scene.Screen);
        Assert.True(Game.isPlaying);
        Assert.Equal(0, Score);
        Scene.Run(1);
        Assert.Equal(1, Score);
        Die();
        float from = CameraX;
        Assert.True(GameScene.Press(Scene.SkinsButton));
        Scene.Run(0.5f);
        // Half a second after the press, the camera is expected halfway between where it was and
        // skinsOffset.x, and at skinsOffset.x by 1.5 s.
        Assert.Equal((from + Scene.Menu.skinsOffset.x) / 2, CameraX, 1);
        Scene.Run(1);
        Assert.Equal(Menu.MenuState.SkinMenu, Scene.Screen);
        Assert.Equal(Scene.Menu.skinsOffset.x, CameraX, 2);
        Assert.True(GameScene.Press(Scene.BackButton));
        Scene.Run(1.5f);
        Assert.Equal(Menu.MenuState.MainMenu, Scene.Screen);
        Assert.Equal(Scene.CameraControl.offset.x, CameraX, 2);
    }

    [Fact]
    public void ContinueAfterAnAdFromTheCloudItFellFrom()
    {
        Launch();
        Play();
        Jump();
        Vector3 cloud = Scene.Player.GetCurrentCloudPlacer().transform.position;
        Die();
        Assert.True(GameScene.Press(Scene.ContinueButton));
        Assert.True(Scene.Modal.Window.activeSelf);
        Assert.Equal("Watch an Ad and continue from here?", Scene.Modal.MessageText.text);
        Assert.True(GameScene.Press(Scene.Modal.YesButton));
        Assert.Contains("Ad: rewarded ad shown", Log.ToString());
        Assert.Equal(Menu.MenuState.PlayingMenu, Scene.Screen);
        Assert.True(Game.isPlaying);
        // The ad keeps the score of 2 and puts the player back over the cloud it last stood on,
        // 0.5 to 1.5 above it after a second.
        Assert.Equal(2, Score);
        Scene.Run(1);
        Assert.Equal(cloud.x, Scene.Player.transform.position.x, 2);
        Assert.InRange(Scene.Player.transform.position.y - cloud.y, 0.5f, 1.5f);
        int score = Score;
        Jump();
        Assert.Equal(score + 1, Score);
        Die();
        // After the second death of the same run the continue button is hidden, so only one
        // continue is offered.
        Assert.False(Scene.ContinueButton.gameObject.activeSelf);

        Launch();
        Play();
        Die();
        // Ads are made unavailable only after the death, so the button still shows, but Yes leads
        // to the no-ad message and the game stays over.
        Enhance.MakeRewardedAdsUnavailable();
        Assert.True(GameScene.Press(Scene.ContinueButton));
        Assert.True(GameScene.Press(Scene.Modal.YesButton));
        Assert.Equal("We couldn't find an Ad for you.", Scene.Modal.MessageText.text);
        Assert.True(Scene.Modal.OkButton.gameObject.activeInHierarchy);
        Assert.Equal(Menu.MenuState.GameoverMenu, Scene.Screen);
    }

    [Fact]
    public void PauseStopsInputAndTimeUntilResume()
    {
        Launch();
        Play();
        Assert.True(GameScene.Press(Scene.PauseButton));
        Assert.True(Scene.Menu.Panels[(int)Menu.MenuState.SettingsMenu].activeSelf);
        // Pause sets timeScale to 0, so twenty seconds and a Space press change neither the screen
        // nor the score of 1.
        Assert.Equal(0, Time.timeScale);
        Input.PressKey(KeyCode.Space);
        Scene.Run(20);
        Assert.Equal(Menu.MenuState.SettingsMenu, Scene.Screen);
        Assert.Equal(1, Score);
        Assert.True(GameScene.Press(Scene.ResumeButton));
        Assert.Equal(Menu.MenuState.PlayingMenu, Scene.Screen);
        Assert.Equal(1, Time.timeScale);
        Jump();
        Assert.Equal(2, Score);
    }

    [Fact]
    public void SkinsAreBoughtEquippedAndKept()
    {
        LaunchWith(coins: 40);
        Skin llama = Game.SkinController.Skins[1];
        Game.SkinController.SelectSkin(llama);
        // With 40 coins the Llama stays locked and Paca stays equipped, and the skins button is
        // hidden at game over.
        Assert.True(llama.isLocked);
        Assert.Equal("Paca", Game.SkinController.CurrentSkin.displayName);
        Play();
        Die();
        Assert.False(Scene.SkinsButton.gameObject.activeSelf);
        Game.CurrencyManager.ChangeCoins(10);
        Assert.True(GameScene.Press(Scene.RetryButton));
        Die();
        Assert.True(GameScene.Press(Scene.SkinsButton));
        Game.SkinController.SelectSkin(llama);
        Assert.False(llama.isLocked);
        // Ten more coins make 50, which the Llama purchase takes in full.
        Assert.Equal(0, Coins);
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Llama");
        Assert.Equal(sprites, Scene.Player.currentSprites);
        Scene.Run(0.1f);
        Assert.All(Scene.Player.GetComponents<SpriteRenderer>(), r => Assert.Contains(r.sprite, sprites));

        // The relaunch must bring back the unlock, the equipped Llama and its sprites.
        Launch();
        Assert.Equal(new[] { "Paca", "Llama" }, Game.SaveManager.currentSave.UnlockedList);
        Assert.Equal("Llama", Game.SkinController.CurrentSkin.displayName);
        Assert.False(Game.SkinController.Skins[1].isLocked);
        Assert.All(Scene.Player.GetComponents<SpriteRenderer>(), r => Assert.Contains(r.sprite, sprites));
    }

    [Fact]
    public void TheCoinsTextShowsTheSavedCoins()
    {
        Launch();
        Game.CurrencyManager.ChangeCoins(25);
        Assert.Equal("25", Scene.Coins.text);
        Launch();
        Assert.Equal("25", Scene.Coins.text);
    }

    [Fact]
    public void TheDailyRewardIsClaimedOncePerDay()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The claim is made under one culture and the save is read under another, yet the reward
        // day must stay 2 and the claim closed, so the stored time has to read back under both.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Launch();
        Assert.True(GameScene.Press(Scene.Rewards.GiftBox));
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Assert.Equal(10, Coins);
        Scene.Run(0.1f);
        Assert.True(Scene.Rewards.TimeRemainingText.gameObject.activeSelf);
        Assert.False(GameScene.Press(Scene.ClaimButton));

        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // the device's locale changed since the claim
        try { Launch(); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal(2, Game.SaveManager.currentAuxSave.CurrentRewardDay);
        Assert.False(string.IsNullOrEmpty(Game.SaveManager.currentAuxSave.DailyRewardClaimedTime));
        Assert.False(GameScene.Press(Scene.ClaimButton));
        Assert.Equal(10, Coins);
    }

    [Fact]
    public void CheckpointCostsFollowTheStarValue()
    {
        LaunchWith(coins: 0, record: 45, load: false);
        // These values are set after the scene is built and before Scene.Load, which is why
        // LaunchWith is called with load false.
        Scene.Star.StartingStarValue = 2;
        Game.DifficultyManager.FrequencyOfValueIncrease = 20;
        Game.DifficultyManager.ValueIncreaseAmount = 3;
        Game.CheckpointManager.CostStarCollectsPerCheckpoint = 2;
        Scene.Load();
        Scene.Run(0.5f);
        Assert.Equal(new[] { "0", "10", "20", "30", "40" }, Column(u => u.CloudNumberUI));
        // The expected costs fit 2 × (2 + 3 × floor(cloud / 20)): cloud 10 gives 2 × 2 = 4, clouds
        // 20 and 30 give 2 × 5 = 10, and cloud 40 gives 2 × 8 = 16, while cloud 0 costs nothing.
        Assert.Equal(new[] { "0", "4", "10", "10", "16" }, Column(u => u.StarCostUI));
    }

    [Fact]
    public void RewardDayWrapsAfterDaySevenAndRestartsWhenOverdue()
    {
        Launch();
        // Day 7 claimed 1.5 days ago pays 70 and wraps the day to 1; the payouts here and in the
        // once-per-day test fit 10 coins per day number.
        SaveRewardDay(7, 1.5);
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Assert.Equal(70, Coins);
        Assert.Equal(1, Game.SaveManager.currentAuxSave.CurrentRewardDay);

        // Day 4 claimed 3 days ago is overdue: the claim pays day 1's 10, taking the coins from 70
        // to 80, and the day reads 2 after that claim.
        SaveRewardDay(4, 3);
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Assert.Equal(80, Coins);
        Assert.Equal(2, Game.SaveManager.currentAuxSave.CurrentRewardDay);
    }
}
