/*
 * Tests the services around the game: the save files and the stub cloud store under the test's
 * data folder, sign-in and the leaderboard, purchases and ads through Enhance, the privacy gate,
 * mixer levels, the scenery and the UI helpers. Cloud tests edit or delete files between launches
 * to act as a fresh install or another device, then call CloudManager.Synchronise to bring the
 * change in. Ads are counted from the captured log, and panel buttons are found by name, inactive
 * ones included.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

public class ServiceTests : SceneTest
{
    string SavePath { get { return Path.Combine(DataPath, SaveManager.saveFileName); } }
    string AuxPath { get { return Path.Combine(DataPath, SaveManager.auxSaveFileName); } }
    /// <summary>
    /// Matches the stub's default cloud path, since DataPath serves as persistentDataPath and
    /// StorePath is left null.
    /// </summary>
    string CloudFile { get { return Path.Combine(DataPath, "cloud", "keyvaluestore.json"); } }
    /// <summary>
    /// Splitting on the phrase gives one more piece than it has occurrences, hence the minus one.
    /// </summary>
    int Ads { get { return Log.ToString().Split("Ad: interstitial shown").Length - 1; } }

    /// <summary>
    /// Searches inactive children too; First throws if no button has that name.
    /// </summary>
    static Button Find(Component parent, string name) { return parent.GetComponentsInChildren<Button>(true).First(b => b.name == name); }

    float Db(string parameter)
    {
        Scene.Mixer.GetFloat(parameter, out float db);
        return db;
    }

    /// <summary>This device loses its cloud copies: only the local save files are left.</summary>
    void DropCloud()
    {
        // The stub's local copy goes too, so its record of the last sync is lost along with the
        // cloud.
        File.Delete(Path.Combine(DataPath, "keyvaluestore.json"));
        Directory.Delete(Path.Combine(DataPath, "cloud"), true);
    }

    [Fact]
    public void TheLocalSaveFilesKeepTheProgressAcrossLaunches()
    {
        Launch();
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Game.CurrencyManager.ChangeCoins(50);
        Game.SkinController.SelectSkin(Game.SkinController.Skins[1]);
        Play();
        Jump();
        DropCloud(); // only the local files can bring the progress back
        Launch();
        SaveManager.SaveGame save = Game.SaveManager.currentSave;
        // The claim's 10 plus 50 makes 60, and the Llama then costs 50, leaving 10; one jump makes
        // the record 2, and the claim moves the reward day to 2.
        Assert.Equal(10, save.Coins);
        Assert.Equal("10", Scene.Coins.text);
        Assert.Equal(2, Game.ScoreManager.Record);
        Assert.Equal(new[] { "Paca", "Llama" }, save.UnlockedList);
        Assert.Equal("Llama", Game.SkinController.CurrentSkin.displayName);
        Assert.Equal(2, Game.SaveManager.currentAuxSave.CurrentRewardDay);
        Assert.False(Scene.ClaimButton.interactable);
    }

    [Fact]
    public void TheCloudKeepsTheSaveForAFreshInstallAndOtherDevices()
    {
        Launch();
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Play();
        Jump();
        Die();
        string cloud = File.ReadAllText(CloudFile);
        // The stub writes each value's raw JSON after its quoted key, so numbers appear unquoted.
        Assert.Contains("\"TAP_coins\":10", cloud);
        Assert.Contains("\"TAP_recordScore\":2", cloud);
        // With the stub's local copy deleted, its sync flag starts false while the cloud has keys,
        // so the first Synchronise reports INITIAL_SYNCH, and the game answers with this modal.
        File.Delete(SavePath); // a fresh install: the local files go, the cloud stays
        File.Delete(AuxPath);
        File.Delete(Path.Combine(DataPath, "keyvaluestore.json"));
        Launch();
        Assert.True(Scene.Modal.Window.activeSelf);
        Assert.Equal("Save loaded from cloud", Scene.Modal.MessageText.text);
        Assert.Equal("10", Scene.Coins.text);
        Assert.Equal(2, Game.ScoreManager.Record);
        Assert.True(GameScene.Press(Scene.Modal.OkButton));

        // The stub's copy already holds 10 as last synced, so only the changed coin key comes in,
        // reported as CHANGED_FROM_SERVER, and no modal opens.
        File.WriteAllText(CloudFile, cloud.Replace("\"TAP_coins\":10", "\"TAP_coins\":25")); // another device
        Game.SaveManager.CloudManager.Synchronise();
        Assert.Equal("25", Scene.Coins.text);
        Assert.False(Scene.Modal.Window.activeSelf);

        Game.SaveManager.currentSave.Coins = 0; // the local save drifts from the cloud
        // The debug button asks first, and Yes replaces the drifted 0 with the cloud's 25.
        Assert.True(GameScene.Press(Find(Scene.DebugPanel, "LoadFromCloud")));
        Assert.Equal("Do you want to load from the cloud?", Scene.Modal.MessageText.text);
        Assert.True(GameScene.Press(Scene.Modal.YesButton));
        Assert.Equal(25, Coins);

        Assert.True(GameScene.Press(Find(Scene.DebugPanel, "RemoveCloudKeys")));
        // The debug button removes each key the game writes, all of which start with TAP_.
        Assert.DoesNotContain("TAP_", File.ReadAllText(CloudFile));
    }

    [Fact]
    public void TheDebugPanelShowsTheSavesAndCountsTheCalls()
    {
        Launch();
        DEBUG_SaveData panel = Scene.DebugPanel;
        // The counters are zeroed so that the final counts cover only the claim, the paid purchase
        // and one Synchronise.
        Assert.True(GameScene.Press(Find(panel, "ResetCalls")));
        Assert.Equal("0 0 0", string.Join(" ", panel.SaveCalls.text, panel.LoadCalls.text, panel.SyncCalls.text));
        Assert.True(GameScene.Press(Scene.ClaimButton));
        Enhance.PayNextPurchase();
        Assert.True(GameScene.Press(Scene.Store.GetComponent<Button>()));
        Game.SaveManager.CloudManager.Synchronise();
        Assert.True(GameScene.Press(Find(panel, "Refresh")));
        // The claim's 10 and the purchase's 100 make 110 coins, and the purchase also sets the
        // ad-free flag.
        Assert.Equal("110 0 Paca 1 True", string.Join(" ", panel.CloudCoins.text, panel.CloudRecord.text, panel.CloudSkin.text, panel.CloudUnlockList.text, panel.CloudAdFree.text));
        Assert.Equal("110 0 Paca 1 True", string.Join(" ", panel.LocalCoins.text, panel.LocalRecord.text, panel.LocalSkin.text, panel.LocalUnlockList.text, panel.LocalAdFree.text));
        Assert.Equal("5 0 1", string.Join(" ", panel.SaveCalls.text, panel.LoadCalls.text, panel.SyncCalls.text));

        Assert.True(GameScene.Press(Find(panel, "RemoveCloudKeys")));
        Assert.True(GameScene.Press(Find(panel, "Refresh")));
        // Once the keys are removed, the cloud column reads "null" while the local save keeps 110.
        Assert.Equal("null", panel.CloudCoins.text);
        Assert.Equal("110", panel.LocalCoins.text);
    }

    [Fact]
    public void TheRecordGoesToTheLeaderboard()
    {
        Launch();
        Assert.Contains("Local User Details", Log.ToString());
        Play();
        Jump();
        Die();
        Assert.True(GameScene.Press(Scene.RetryButton));
        Die();
        // The first run ends at 2 and the retried run at 1, below the record, and only the 2 is
        // expected to be reported.
        Assert.Contains("GID= 2 finished successfully", Log.ToString());
        Assert.DoesNotContain("GID= 1 finished", Log.ToString());
        Assert.True(GameScene.Press(Find(Scene.Gameover, "Leaderboard")));
        // The stub logs the best score it kept for the ID, here the 2.
        Assert.Contains("Leaderboard highscore (TODAY): best 2", Log.ToString());
        Assert.False(Scene.Modal.Window.activeSelf);

        Launch(load: false);
        // Set after the scene is built and before it loads, since NPBinding replaces GameServices,
        // and so LocalUser, on each new scene.
        NPBinding.GameServices.LocalUser.SignInRefused = true;
        Scene.Load();
        Scene.Run(0.5f);
        Scene.Social.ShowLeaderBoards();
        Assert.True(Scene.Modal.Window.activeSelf);
        Assert.Equal("Please log in to Google Play Services", Scene.Modal.MessageText.text);
        // The refused sign-in leaves the single leaderboard line from the first half: no
        // leaderboard is shown, only the log-in modal.
        Assert.Single(Log.ToString().Split('\n'), l => l.StartsWith("Leaderboard highscore"));
    }

    [Fact]
    public void TheStoreSellsStarsOnlyWhenPaid()
    {
        Launch();
        Button buy = Scene.Store.GetComponent<Button>();
        Assert.Equal("Price", Scene.Store.DisplayPrice.text);
        Assert.True(GameScene.Press(buy));
        Assert.True(Scene.Modal.Window.activeSelf);
        // Without PayNextPurchase the purchase fails: a modal, no coins and no ad-free flag.
        Assert.Equal("Something went wrong with the purchase", Scene.Modal.MessageText.text);
        Assert.Equal(0, Coins);
        Assert.False(Game.SaveManager.currentSave.isAdFree);
        Assert.True(GameScene.Press(Scene.Modal.OkButton));

        // Waits out the lock the failed press put on the buy button, which the UI helpers test
        // finds to last between 0.9 and 1.1 s.
        Scene.Run(1.1f);
        Enhance.PayNextPurchase();
        Assert.True(GameScene.Press(buy));
        Assert.False(Scene.Modal.Window.activeSelf);
        Assert.Equal("100", Scene.Coins.text);
        Launch();
        Assert.Equal(100, Coins);
        // The paid purchase gives 100 coins and the ad-free flag, and both outlive the relaunch.
        Assert.True(Game.SaveManager.currentSave.isAdFree);
    }

    [Fact]
    public void EveryThirdDeathOverTenShowsAnAdButNoneOnceAdFree()
    {
        Launch();
        Play();
        // The expected ads fit one ad per third death with a score over 10. Deaths 1 and 2 count;
        // death 3, at 10, does not; death 4 is the third counted and shows the ad. Death 7 would
        // be the sixth, but the purchase just before it makes the game ad-free, so the count stays
        // at 1.
        int[] scores = { 11, 11, 10, 11, 11, 11, 11 };
        int[] ads = { 0, 0, 0, 1, 1, 1, 1 };
        for (int i = 0; i < scores.Length; i++)
        {
            if (i == 6)
            {
                Enhance.PayNextPurchase();
                Assert.True(GameScene.Press(Scene.Store.GetComponent<Button>()));
            }
            Game.ScoreManager.SetScore(scores[i]);
            Die();
            Assert.Equal(ads[i], Ads);
            Assert.True(GameScene.Press(Scene.RetryButton));
            Scene.Run(1);
        }
    }

    [Fact]
    public void ThePrivacyGateAsksOnceAndOpensItsTerms()
    {
        Launch();
        Animator gate = Scene.Privacy.GetComponent<Animator>();
        Assert.True(gate.GetBool("activeWindow"));
        // While the gate is open its image catches raycasts; Accept closes it and stops that, and
        // the next launch does not show it again.
        Assert.True(Scene.Privacy.GetComponent<Image>().raycastTarget);
        Assert.True(GameScene.Press(Find(Scene.Privacy, "TermsOfService")));
        Assert.True(GameScene.Press(Find(Scene.Privacy, "PrivacyPolicy")));
        Assert.Contains("Open URL: https://www.fgl.com/tos.php", Log.ToString());
        Assert.Contains("Open URL: https://www.fgl.com/pp.php", Log.ToString());
        Assert.True(GameScene.Press(Find(Scene.Privacy, "Accept")));
        Assert.False(gate.GetBool("activeWindow"));
        Assert.False(Scene.Privacy.GetComponent<Image>().raycastTarget);
        Launch();
        Assert.False(Scene.Privacy.GetComponent<Animator>().GetBool("activeWindow"));
    }

    [Fact]
    public void SoundLevelsAreSetInDecibelsAndKeptForTheNextLaunch()
    {
        Launch();
        Play();
        Assert.True(GameScene.Press(Scene.PauseButton));
        Scene.Sound.MusicSlider.value = 0.5f;
        Scene.Sound.SfxSlider.value = 0.25f;
        // The sliders map to 20·log10 of their value: 0.5 gives -6.02 dB and 0.25 gives -12.04 dB.
        Assert.Equal(-6.02f, Db("MusicVolume"), 2);
        Assert.Equal(-12.04f, Db("SfxVolume"), 2);
        Button mute = Find(Scene.Menu.Panels[2].transform, "MuteMusic");
        Assert.True(GameScene.Press(mute));
        // Mute sets -80 dB, and unmuting brings back the slider's level rather than 0 dB.
        Assert.Equal(-80f, Db("MusicVolume"), 2);
        Assert.True(GameScene.Press(mute));
        Assert.Equal(-6.02f, Db("MusicVolume"), 2);
        // PlayerPrefs keeps the slider value of 0.5, not the decibels.
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("playerMusicVolume"), 3);

        Launch();
        Assert.Equal(-6.02f, Db("MusicVolume"), 2);
        Assert.Equal(-12.04f, Db("SfxVolume"), 2);
        Assert.Equal(0.5f, Scene.Sound.MusicSlider.value, 3);
        // The master level starts low at launch and nears 0 dB within two seconds.
        Assert.True(Db("MasterVolume") < -6);
        Scene.Run(2);
        Assert.True(Db("MasterVolume") > -0.5f);
    }

    [Fact]
    public void TheSceneryFollowsTheCameraAndThePlayer()
    {
        Launch();
        Transform cam = Scene.CameraControl.transform;
        Scene.CameraControl.MoveToPoint(new Vector3(0, 5, 0), false);
        Scene.Run(1.2f);
        // Both kinds of move, with the flag false and then true, reach their target within 1.2 s.
        Assert.Equal(5, cam.position.y, 2);
        Scene.CameraControl.MoveToPoint(Vector3.zero, true);
        Scene.Run(1.2f);
        Assert.Equal(0, cam.position.y, 2);

        Background.ParallaxElement far = Scene.Background.BackgroundLayer[0], near = Scene.Background.BackgroundLayer[1];
        // The near layer's pooled elements sit 20 apart from its parent: 0, 20, 40.
        Assert.Equal(new[] { 0f, 20f, 40f }, near.BackgroundElementPool.Select(t => (float)System.Math.Round(t.transform.position.x - near.PoolerParent.transform.position.x)));
        float farX = far.PoolerParent.transform.localPosition.x, nearX = near.PoolerParent.transform.localPosition.x;
        float spin = Scene.Sun.transform.eulerAngles.z;
        Scene.Background.ElementMoveSpeed = 1;
        Play();
        for (int i = 0; i < 9; i++) Jump();
        Assert.Equal(10, Score);
        // With ElementMoveSpeed 1, the far layer is expected 9.5 back after nine jumps.
        Assert.Equal(farX - 9.5f, far.PoolerParent.transform.localPosition.x, 0.05f);
        // The near layer moves twice as far, 19 back, and has stepped forward one pool spacing of
        // 20, so it ends 1 ahead.
        Assert.Equal(nearX - 19 + 20, near.PoolerParent.transform.localPosition.x, 0.05f);
        Assert.InRange(Scene.Sun.transform.eulerAngles.z - spin, 379, 381);

        Vector3 player = Scene.Player.transform.position;
        // After the run the camera sits 2 ahead of the player and 1 above; the background follows
        // its x, the sun half its x plus 5, and the foreground its y.
        Assert.Equal(player.x + 2, cam.position.x, 1);
        Assert.Equal(player.y + 1, cam.position.y, 1);
        Assert.Equal(cam.position.x, Scene.Background.transform.position.x, 2);
        Assert.Equal(cam.position.x / 2 + 5, Scene.Sun.transform.position.x, 2);
        Assert.Equal(cam.position.y, Scene.Foreground.transform.position.y, 2);
        // At least one foreground bush must be ahead of the player.
        Assert.Contains(Scene.Foreground.foregroundElements, bush => bush.position.x > player.x);
    }

    [Fact]
    public void TheUIHelpersMirrorLockAndAsk()
    {
        Launch();
        Play();
        Scene.TipText.TextTemplate.text = "Jump!";
        Scene.Run(0.1f);
        Assert.Equal("Jump!", Scene.TipText.GetComponent<TMPro.TextMeshProUGUI>().text);
        // The tip text copies its template's text while the template itself is made fully
        // transparent.
        Assert.Equal(0, Scene.TipText.TextTemplate.color.a);

        Button buy = Scene.Store.GetComponent<Button>();
        Assert.True(GameScene.Press(buy));
        // The failed purchase locks the button: a second press 0.9 s later is refused, and by 1.1
        // s it is interactable again.
        Scene.Run(0.9f);
        Assert.False(GameScene.Press(buy));
        Scene.Run(0.2f);
        Assert.True(buy.interactable);
        Assert.True(GameScene.Press(Scene.Modal.OkButton));

        string answer = "";
        Scene.Modal.Message("Hello", () => answer += "ok ");
        Assert.Equal("Hello", Scene.Modal.MessageText.text);
        // Message shows only Ok, Question shows Yes and No, and each runs the callback of the
        // button pressed, so answer ends as "ok no ".
        Assert.False(Scene.Modal.YesButton.gameObject.activeSelf);
        Assert.True(GameScene.Press(Scene.Modal.OkButton));
        Scene.Modal.Question("Sure?", () => answer += "yes ", () => answer += "no ");
        Assert.False(Scene.Modal.OkButton.gameObject.activeSelf);
        Assert.True(GameScene.Press(Scene.Modal.NoButton));
        Assert.False(Scene.Modal.Window.activeSelf);
        Assert.Equal("ok no ", answer);
    }

    [Fact]
    public void Rules_ACorruptSaveIsReplacedByAFreshOne()
    {
        Launch();
        Assert.True(GameScene.Press(Scene.ClaimButton));
        File.WriteAllText(SavePath, "garbage");
        File.WriteAllText(AuxPath, "garbage");
        // The cloud is dropped so that it cannot restore the claimed save.
        DropCloud();
        Launch();
        Assert.Equal(0, Coins);
        Assert.Equal(new[] { "Paca" }, Game.SaveManager.currentSave.UnlockedList);
        Assert.Equal(1, Game.SaveManager.currentAuxSave.CurrentRewardDay);
        Assert.True(Scene.ClaimButton.interactable);
        // Dropped again so that the third launch can only read the local files the second one
        // wrote.
        DropCloud();
        Launch();
        Assert.Equal(2, Log.ToString().Split("created new savefile").Length - 1);
        Assert.Single(Log.ToString().Split('\n'), line => line == "Catch");
    }

    [Fact]
    public void Rules_OnlyAnInstallsFirstSyncSaysTheSaveCameFromTheCloud()
    {
        // This launch's sync met an empty cloud, so it was not an initial sync, yet it still
        // marked the stub's copy as synced.
        Launch(); // this device has synced the empty cloud
        File.WriteAllText(CloudFile, "{\"TAP_coins\":30,\"TAP_CurrentSkin\":\"Llama\",\"TAP_isAdFree\":true,\"TAP_recordScore\":4,\"TAP_unlockedSkinsList\":[\"S0\",\"S1\"]}");
        Game.SaveManager.CloudManager.Synchronise();
        // Because the copy is already marked as synced, the reason is CHANGED_FROM_SERVER: the
        // values apply with no modal, unlike the fresh install, whose first sync met a filled
        // cloud.
        Assert.Contains("reason = CHANGED_FROM_SERVER", Log.ToString());
        Assert.False(Scene.Modal.Window.activeSelf);
        Assert.Equal("30", Scene.Coins.text);
        Assert.Equal("Llama", Game.SkinController.CurrentSkin.displayName);
        Assert.Equal(4, Game.ScoreManager.Record);
        Assert.True(Game.SaveManager.currentSave.isAdFree);
    }
}
