/*
 * Tests that drive a simulated game scene through jumps, deaths, retries and fixed time steps,
 * checking cloud pooling and numbering, sinking and falling, saving and leaderboard posts, the
 * record rainbow, difficulty growth and caps, stars and checkpoint payouts. Each test calls
 * Launch, then starts a run with Play or Menu.StartGame, and advances time with Scene.Run. Hidden
 * state is read through reflection helpers, and log output is checked by counting lines in the
 * shared Log, which keeps text from earlier in the same test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
    /// <summary>
    /// Evaluated on every access, so after a Jump it names the placer Paca now stands on.
    /// </summary>
    CloudPlacer Cloud { get { return Game.Player.GetCurrentCloudPlacer(); } }
    DifficultyManager Difficulty { get { return Game.DifficultyManager; } }

    /// <summary>
    /// Looks the field up on the object's runtime type, so private fields declared only on a base
    /// class are not found and GetValue is then called on null.
    /// </summary>
    static T Private<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Passing true lets the lookup find the movement component even on an inactive child.
    /// </summary>
    static object Motion(CloudPlacer piece, string parameter)
    {
        Animator mover = piece.GetComponentInChildren<CloudMovement>(true).GetComponent<Animator>();
        return Private<Dictionary<string, object>>(mover, "_parameters")[parameter];
    }

    /// <summary>
    /// Split leaves one more piece than there are matches, so "a x a" split on "a" gives 3 pieces
    /// and a count of 2.
    /// </summary>
    int Count(string line) { return Log.ToString().Split(line).Length - 1; }

    [Fact]
    public void CloudsKeepComingFromThePool()
    {
        Launch();
        Play();
        // The cloud number is part of the key, so a pooled object reused under a new number counts
        // as a new placement.
        var placed = new HashSet<(GameObject, int)>();
        // Play leaves the score at 1, so these 30 jumps give scores 2 to 31.
        for (int score = 2; score <= 31; score++)
        {
            Jump();
            Assert.Equal(score, Score);
            Assert.True(Cloud.myNextcloud.gameObject.activeSelf);
            Assert.InRange(Scene.Map.ActiveCloudList.Count, 1, Scene.Map.CloudList.Count);
            Assert.All(Scene.Map.ActiveCloudList, piece => Assert.Contains(piece, Scene.Map.CloudList));
            foreach (GameObject piece in Scene.Map.ActiveCloudList) placed.Add((piece, piece.GetComponent<CloudPlacer>().currentNumber));
        }
        // The pool stays at 10 objects while more than 30 object and number pairs were seen, which
        // is only possible if clouds are recycled.
        Assert.Equal(10, Scene.Map.CloudList.Count);
        Assert.True(placed.Count > 30, $"{placed.Count} clouds placed");
    }

    [Fact]
    public void TheCloudSinksThenPacaStrugglesAndFalls()
    {
        Launch();
        Play();
        Cloud cloud = Cloud.cloud;
        BoxCollider2D box = cloud.GetComponent<BoxCollider2D>();
        float offset = box.offset.y;
        Scene.Run(1);
        // After one second the collider has moved down by sink speed times disappearDistance,
        // compared to 2 decimal places.
        Assert.Equal(-Difficulty.CurrentSinkSpeed * cloud.disappearDistance, box.offset.y - offset, 2);
        var struggles = new List<int>();
        // The 600-frame cap ends the loop even if the collider is never disabled.
        for (int frame = 0; box.enabled && frame < 600; frame++)
        {
            Scene.Run(GameScene.FrameTime);
            // Clearing isPlaying after each detection means only the start of each new struggle is
            // recorded.
            if (!Scene.Player.struggle.isPlaying) continue;
            Assert.True(box.offset.y < -cloud.StuggleTime * cloud.disappearDistance, $"struggle at {box.offset.y}");
            struggles.Add(frame);
            Scene.Player.struggle.isPlaying = false;
        }
        Assert.False(box.enabled);
        Assert.True(struggles.Count >= 5, $"{struggles.Count} struggles");
        // Consecutive struggle starts must be 17 to 19 frames apart.
        Assert.All(struggles.Zip(struggles.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 17, 19));
        float y = Scene.Player.transform.position.y;
        Scene.Run(0.5f);
        Assert.True(Scene.Player.transform.position.y < y - 1);
    }

    [Fact]
    public void TheAbyssEndsTheRunSavesAndPostsTheRecord()
    {
        Launch();
        Play();
        Jump();
        string save = Path.Combine(DataPath, SaveManager.saveFileName);
        // With the old save deleted, its presence after Die shows this death wrote it.
        File.Delete(save);
        // Baseline count, since Log holds earlier sync lines.
        int syncs = Count("successfully syncronized");
        Die();
        Assert.False(Game.isPlaying);
        Assert.Equal("2", Scene.Gameover.textScore.text);
        Assert.Equal("2", Scene.Gameover.textRecord.text);
        Assert.True(File.Exists(save));
        Assert.Equal(syncs + 1, Count("successfully syncronized"));
        Assert.Contains("\"TAP_recordScore\":2", File.ReadAllText(Path.Combine(DataPath, "cloud", "keyvaluestore.json")));
        Assert.Equal(1, Count("Request to report score to leaderboard with GID= 2 finished"));

        // A second run that ends at score 1 does not beat the record of 2, so the record text
        // stays 2 and no further leaderboard report is made.
        Assert.True(GameScene.Press(Scene.RetryButton));
        Die();
        Assert.Equal("1", Scene.Gameover.textScore.text);
        Assert.Equal("2", Scene.Gameover.textRecord.text);
        Assert.Equal(1, Count("Request to report score"));
    }

    [Fact]
    public void TheRainbowMarksTheRecordAndPlaysWhenItIsBeaten()
    {
        Launch();
        Play();
        Jump();
        Jump();
        Die();
        Assert.True(GameScene.Press(Scene.RetryButton));
        Scene.Run(1);
        // The first run ended at 3, so the rainbow sits on cloud 3, shifted by its offset.
        CloudPlacer third = Scene.Map.ActiveCloudList.Select(p => p.GetComponent<CloudPlacer>()).Single(p => p.currentNumber == 3);
        Assert.True(Vector3.Distance(third.transform.position + Scene.Rainbow.offset, Scene.Rainbow.transform.position) < 0.01f);
        // Three jumps from score 1 reach 4 and beat the record of 3.
        Jump();
        Jump();
        Jump();
        // Cleared here so that isPlaying being true afterwards shows the sound started after the
        // record was beaten.
        Scene.Rainbow.AudioSfx.isPlaying = false;
        for (int frame = 0; !Scene.Rainbow.startDeath && frame < 600; frame++) Scene.Run(GameScene.FrameTime);
        Assert.True(Scene.Rainbow.startDeath);
        Assert.True(Scene.Rainbow.AudioSfx.isPlaying);
        Assert.True(Vector3.Distance(Cloud.transform.position + Scene.Rainbow.offset, Scene.Rainbow.transform.position) < 0.01f);
        // The game-over screen must appear between 1.9 and 2.1 seconds after this point.
        Scene.Run(1.9f);
        Assert.Equal(Menu.MenuState.PlayingMenu, Scene.Screen);
        Scene.Run(0.2f);
        Assert.Equal(Menu.MenuState.GameoverMenu, Scene.Screen);
    }

    [Fact]
    public void EveryFiveCloudsItGetsHarderUntilANewGame()
    {
        Launch();
        Play();
        float rate = Private<float>(Difficulty, "_currentRate");
        int value = Private<int>(Scene.Star, "_currentvalue");
        var sink = new List<float> { Difficulty.CurrentSinkSpeed };
        var speed = new List<float> { Difficulty.DifficultySpeed() };
        var patterns = new HashSet<int>();
        for (int score = 2; score <= 21; score++)
        {
            Jump();
            // Integer division: with a step count of 5, score 12 gives difficulty 2.
            Assert.Equal(score / Difficulty.IncreaseDifficultyCount, Difficulty.CurrentDifficulty);
            if (score % Difficulty.IncreaseDifficultyCount == 0) { sink.Add(Difficulty.CurrentSinkSpeed); speed.Add(Difficulty.DifficultySpeed()); }
            // The clamp keeps at least one level, so difficulty 0 still allows patterns 0 and 1,
            // and never more levels than the list holds.
            int levels = System.Math.Clamp(Difficulty.CurrentDifficulty, 1, Difficulty.DifficultyLevelList.Count);
            // Only clouds numbered above the score are checked, since those are the ones placed
            // after the latest difficulty change.
            foreach (var piece in Scene.Map.ActiveCloudList.Select(p => p.GetComponent<CloudPlacer>()).Where(p => p.currentNumber > score))
            {
                int pattern = (int)Motion(piece, "MovePattern");
                Assert.True(pattern < 2 * levels, $"pattern {pattern} at difficulty {Difficulty.CurrentDifficulty}");
                patterns.Add(pattern);
            }
        }
        // Sink speed starts at 0.2 and rises by 0.05 at scores 5, 10, 15 and 20.
        Assert.Equal(new[] { 0.2f, 0.25f, 0.3f, 0.35f, 0.4f }, sink.Select(s => System.MathF.Round(s, 2)));
        // Equal to its own sorted, distinct form means the speeds strictly increase.
        Assert.Equal(speed.OrderBy(s => s).Distinct(), speed);
        Assert.Contains(patterns, p => p >= 4);
        Assert.True(Private<float>(Difficulty, "_currentRate") > rate);
        Assert.Equal(value + 2, Private<int>(Scene.Star, "_currentvalue"));

        Die();
        // After a retry, every value the run raised is back at its starting value.
        Assert.True(GameScene.Press(Scene.RetryButton));
        Scene.Run(1);
        Assert.Equal(0, Difficulty.CurrentDifficulty);
        Assert.Equal(sink[0], Difficulty.CurrentSinkSpeed);
        Assert.Equal(speed[0], Difficulty.DifficultySpeed());
        Assert.Equal(rate, Private<float>(Difficulty, "_currentRate"));
        Assert.Equal(value, Private<int>(Scene.Star, "_currentvalue"));
    }

    [Fact]
    public void AStarAheadGivesItsValueAndComesBack()
    {
        Launch();
        Play();
        // Jumps up to 10 times until a star shows.
        for (int i = 0; i < 10 && !Scene.Star.gameObject.activeSelf; i++) Jump();
        Assert.True(Scene.Star.gameObject.activeSelf);
        // spawned on landing: two clouds past the one Paca jumped from, i.e. the next one
        Assert.Same(Cloud.myNextcloud.cloud.transform.parent, Scene.Star.transform.parent);
        int coins = Coins;
        Input.PressKey(KeyCode.Space);
        // Steps up to 120 frames until the coin total changes.
        for (int frame = 0; Coins == coins && frame < 120; frame++) Scene.Run(GameScene.FrameTime);
        Assert.Equal(coins + int.Parse(Scene.Star.TextStarValue.text), Coins);
        Assert.False(Scene.Star.gameObject.activeSelf);
        // A collected star is detached from its cloud as well as hidden.
        Assert.Null(Scene.Star.transform.parent);
        // After two seconds the star may spawn again.
        Scene.Run(2);
        for (int i = 0; i < 10 && !Scene.Star.gameObject.activeSelf; i++) Jump();
        Assert.True(Scene.Star.gameObject.activeSelf);
        Assert.NotNull(Scene.Star.transform.parent);
    }

    [Fact]
    public void ACheckpointCloudPaysItsNumberOnce()
    {
        Launch();
        // StartGame(n) begins at score n + 1, so the next cloud is number 20, a checkpoint.
        Scene.Menu.StartGame(18);
        Scene.Run(1);
        Cloud checkpoint = Cloud.myNextcloud.cloud;
        Assert.True(checkpoint.isCheckpointCloud);
        Assert.False(checkpoint.GetComponent<Animator>().GetBool("CheckpointClaimed"));
        int coins = Coins;
        Jump();
        Assert.Equal(20, Score);
        Assert.Same(checkpoint, Cloud.cloud);
        Assert.Equal(coins + 20, Coins);
        Assert.Equal("+20", checkpoint.CheckpointAmountText.text);
        Assert.True(checkpoint.CheckpointText.gameObject.activeSelf);
        Assert.True(checkpoint.GetComponent<Animator>().GetBool("CheckpointClaimed"));
        // A further second adds no coins, so the checkpoint pays only once.
        Scene.Run(1);
        Assert.Equal(coins + 20, Coins);
    }

    [Fact]
    public void CloudsAreNumberedAsTheScoreAndCheckpointsBelowTheRecordStartClaimed()
    {
        Launch();
        Play();
        Assert.Equal(1, Cloud.currentNumber);
        Jump();
        Assert.Equal(2, Cloud.currentNumber);
        Die();
        Scene.Menu.StartGame(20);
        Scene.Run(1);
        Assert.Equal(21, Score);
        Assert.Equal(21, Cloud.currentNumber);
        Die();
        // The earlier run reached 21, so cloud 20 now lies below the record.
        Scene.Menu.StartGame(10);
        Scene.Run(1);
        for (int score = 11; score < 20; score++)
        {
            Assert.Equal(score, Score);
            Assert.Equal(score, Cloud.currentNumber);
            Jump();
        }
        Cloud checkpoint = Cloud.cloud;
        Assert.Equal(20, Cloud.currentNumber);
        // Because 20 is below the record, this checkpoint starts claimed and shows no text.
        Assert.True(checkpoint.isCheckpointCloud && checkpoint.checkpointClaimed);
        Assert.False(checkpoint.CheckpointText.gameObject.activeSelf);
    }

    [Fact]
    public void DifficultyStopsAtItsCaps()
    {
        Launch();
        // The score becomes 61, and 61 / 5 gives difficulty 12, which is past every cap checked
        // below.
        Scene.Menu.StartGame(60);
        Scene.Run(1);
        Assert.Equal(12, Difficulty.CurrentDifficulty);
        Assert.Equal(Difficulty.CloudSinkMaxSpeed, Difficulty.CurrentSinkSpeed);
        Assert.Equal(Difficulty.CloudMoveMaxSpeed, Difficulty.DifficultySpeed());
        BoxCollider2D box = Cloud.cloud.GetComponent<BoxCollider2D>();
        float offset = box.offset.y;
        Scene.Run(1);
        Assert.Equal(-Difficulty.CloudSinkMaxSpeed * Cloud.cloud.disappearDistance, box.offset.y - offset, 2);
        var ahead = Scene.Map.ActiveCloudList.Select(p => p.GetComponent<CloudPlacer>()).Where(p => p.currentNumber > Score).ToList();
        Assert.All(ahead, piece => Assert.Equal(Difficulty.CloudMoveMaxSpeed, Mathf.Abs((float)Motion(piece, "SpeedMultiplier"))));
        var patterns = ahead.Select(piece => (int)Motion(piece, "MovePattern")).ToList();
        // At the cap, the highest pattern must fall in the last level's pair of patterns.
        Assert.InRange(patterns.Max(), 2 * Difficulty.DifficultyLevelList.Count - 2, 2 * Difficulty.DifficultyLevelList.Count - 1);
        // The star rate may pass its cap by at most one increase step.
        Assert.True(Private<float>(Difficulty, "_currentRate") <= Difficulty.StarSpawnMaxRate + Difficulty.StarSpawnRateIncrease);
    }
}
