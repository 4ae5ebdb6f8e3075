/*
 * Builds the whole game by hand under one root that stays inactive until Load, so nothing starts
 * while fields and cross-references are still being filled in. The constructor creates the camera,
 * world, managers, map, parallax layers and one UI panel per menu state. It exposes the pieces
 * through public fields that Program reads. Obj, Add, Label, Btn and Collider keep each step to
 * one line, while MakeSkin, MakeCloudPiece and MakeCloud build the repeated parts. Use the
 * constructor, then Load, then Run or single frames, with Press standing in for taps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's scene as Unity would load it, under an inactive root,
/// and runs its frames. The example and the tests use the same scene.
/// </summary>
public class GameScene
{
    /// <summary>
    /// One frame is 1/60 s, about 16.7 ms. Run and Program both step by it, so one second of game
    /// time is 60 frames.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    /// <summary>
    /// Parent of everything the constructor builds. While it is inactive no child counts as active
    /// in the hierarchy, and Unity runs no Awake on inactive objects, so nothing starts before
    /// Load.
    /// </summary>
    public readonly GameObject Root;
    /// <summary>
    /// The fields below are filled by the constructor so callers can reach parts without searching
    /// the hierarchy; Game.Menu and Menu point at the same component.
    /// </summary>
    public GameManager Game;
    public Player Player;
    public CameraControl CameraControl;
    public Abyss Abyss;
    public RecordRainbow Rainbow;
    public Star Star;
    public CloudGenerator Map;
    public Foreground Foreground;
    public Background Background;
    public FollowObject Sun;
    public Menu Menu;
    public CheckpointMenu CheckpointMenu;
    public Gameover Gameover;
    public TextMeshProUGUI Coins;
    public RewardManager Rewards;
    public SoundManager Sound;
    public AudioMixer Mixer;
    public PrivacyGate Privacy;
    public ModalWindow Modal;
    public IAPProduct Store;
    public DEBUG_SaveData DebugPanel;
    public SocialSystem Social;
    public TMPTextUpdate TipText;
    public Button PlayButton, RetryButton, MenuButton, SkinsButton, BackButton, ContinueButton, PauseButton, ResumeButton, ClaimButton;

    /// <summary>Builds the scene in a clean session, with saves under dataPath; Load() then activates it.</summary>
    public GameScene(string dataPath)
    {
        Engine.NewScene();
        // Set before Load, so anything the managers read or write under the persistent data path
        // while the scene starts lands in dataPath.
        Application.persistentDataPath = dataPath;
        Root = new GameObject("Scene");
        Root.SetActive(false);
        Transform root = Root.transform;

        Camera camera = Obj<Camera>("Main Camera", root, 0, 0);
        // Camera.main finds the camera by this tag.
        camera.gameObject.tag = "MainCamera";
        // Moved 10 units toward negative z, in front of the objects that Obj lays out at local z =
        // 0.
        camera.transform.position = new Vector3(0, 0, -10);
        CameraControl = Add<CameraControl>(camera);
        CameraControl.transTime = 0.35f;
        CameraControl.moveTransTime = 1;
        CameraControl.offset = new Vector3(2, 1, 0);
        CameraControl.wind = Add<AudioSource>(camera);
        // The curve runs from value 0 at time 0 to value 1 at time 1.
        CameraControl.moveToPointCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Obj<EventSystem>("EventSystem", root);

        Transform canvas = Obj("Canvas", root, ui: true).transform;
        Modal = Obj<ModalWindow>("Modal", canvas);
        // The dialog is a separate child, so ModalWindow can hide the window while its own
        // component stays active.
        Modal.Window = Obj("Window", Modal.transform, ui: true);
        Modal.MessageText = Label("Text", Modal.Window.transform);
        // The modal buttons get no listener here. ModalWindow.Awake adds one to each, which closes
        // the window and runs the stored callback.
        Modal.OkButton = Btn("OK", Modal.Window.transform, null);
        Modal.YesButton = Btn("Yes", Modal.Window.transform, null);
        Modal.NoButton = Btn("No", Modal.Window.transform, null);

        // the world
        Player = Obj<Player>("Player", root, 0, 1.5f);
        Player.jumpForce = new Vector2(150, 400);
        Player.struggle = Add<AudioSource>(Player);
        Player.cloudJump = Add<AudioSource>(Player);
        Player.cloudLand = Add<AudioSource>(Player);
        Add<Rigidbody2D>(Player);
        Add<BoxCollider2D>(Player);
        Add<Animator>(Player);
        // One SpriteRenderer is added per sprite found under Resources at Sprites/Paca, all on the
        // player object. If the folder holds none, the player gets no renderer.
        foreach (Sprite sprite in Resources.LoadAll<Sprite>("Sprites/Paca")) Add<SpriteRenderer>(Player).sprite = sprite;
        // The camera here and the abyss below both track the player's transform.
        CameraControl.followTarget = Player.transform;

        Abyss = Obj<Abyss>("Abyss", root, 0, -6);
        Abyss.followTarget = Player.transform;
        Abyss.heightOffset = -6;
        Abyss.fallPoof = Obj<ParticleSystem>("FallPoof", Abyss.transform);
        Add<AudioSource>(Abyss);
        // As a trigger it does not hold up the falling player; it reports the overlap through
        // OnTriggerEnter2D. At 400 wide and 2 high it spans far along x.
        Collider(Abyss, 400, 2, true);

        Rainbow = Obj<RecordRainbow>("RecordRainbow", root);
        Add<Animator>(Rainbow);
        Rainbow.offset = new Vector3(0, 1.5f, 0);
        Rainbow.abyss = Abyss;
        Rainbow.AudioSfx = Add<AudioSource>(Rainbow);

        Star = Obj<Star>("Star", root, -4, -2);
        Star.Offset = new Vector3(0, 1, 0);
        Star.StartingStarValue = 1;
        Star.starCollectAudio = Add<AudioSource>(Star);
        Star.TextStarValue = Obj<TextMeshPro>("Value", Star.transform);
        Animator starAnimator = Add<Animator>(Star);
        starAnimator.AddTransition("Explode", "Explode_Finished");
        starAnimator.AddTransition("Reset", "Idle");
        Collider(Star, 1, 1, true);

        Transform skinsStand = Obj("Skins", root, -20, 0).transform;
        // Two skins: Paca is free at price 0 and Llama costs 50 coins. MakeSkin sets them 2 units
        // apart on the stand at x = -20, the position Menu.skinsOffset points at below.
        Skin[] skins = { MakeSkin(skinsStand, "Paca", "S0", 0), MakeSkin(skinsStand, "Llama", "S1", 50) };

        // the managers, in the order their Awake and Start need
        GameObject managers = Obj("GameManager", root);
        Game = Add<GameManager>(managers);
        Game.Player = Player;
        Game.ScoreManager = Add<ScoreManager>(managers);
        Game.ScoreManager.recordRainbow = Rainbow;
        // One CloudSaveManager is shared: both SaveManager here and the debug panel further down
        // hold this instance.
        CloudSaveManager cloudSave = Add<CloudSaveManager>(managers);
        Game.SaveManager = Add<SaveManager>(managers);
        Game.SaveManager.CloudManager = cloudSave;
        Game.DifficultyManager = Add<DifficultyManager>(managers);
        SetDifficulty(Game.DifficultyManager);
        Game.CurrencyManager = Add<CurrencyManager>(managers);
        Game.CheckpointManager = Add<CheckpointManager>(managers);
        Game.SkinController = Add<SkinsController>(managers);
        // SkinsController gets the same Skin objects that the skin menu's buttons select, so
        // locking and equipping act on one set.
        Game.SkinController.Skins = skins;
        Add<InputHandler>(managers);
        Add<AdManager>(managers).DeathsPerAd = 3;
        Social = Add<SocialSystem>(managers);

        Map = Obj<CloudGenerator>("Map", root);
        // ResetMap passes this as the size of the first batch.
        Map.batchSize = 5;
        Transform prefabs = Obj("Prefabs", root).transform;
        // The prefab holder is inactive, so the cloud piece template and the checkpoint row
        // template built under it never run on their own; they only serve as sources to copy or to
        // hold.
        prefabs.gameObject.SetActive(false);
        CloudPlacer piece = MakeCloudPiece(prefabs);
        // Ten copies of the template form the pool. Instantiate copies the template's inactive
        // state, so the copies start hidden.
        for (int i = 0; i < 10; i++) Map.CloudList.Add(UnityEngine.Object.Instantiate(piece.gameObject, Map.transform));
        Map.startCloud = UnityEngine.Object.Instantiate(piece, Map.transform);
        Map.startCloud.name = "StartCloud";
        Map.startCloud.gameObject.SetActive(true);
        // Passing true makes GetComponentsInChildren find inactive children too. Element 0 is the
        // ordinary cloud, made before the checkpoint cloud in MakeCloudPiece. It is switched on
        // next because MakeCloud left it off.
        Map.startCloud.cloud = Map.startCloud.GetComponentsInChildren<Cloud>(true)[0];
        Map.startCloud.cloud.gameObject.SetActive(true);

        Foreground = Obj<Foreground>("Foreground", root);
        // The foreground starts from the same start cloud the map uses.
        Foreground.InitialCloud = Map.startCloud;
        Foreground.cam = camera;
        Foreground.speed = 0.5f;
        for (int i = 0; i < 4; i++)
        {
            // Four bushes at x = 0, 15, 30 and 45, each a tall trigger 1 wide and 40 high.
            ForegroundPiece bush = Obj<ForegroundPiece>("Bush " + i, Foreground.transform, i * 15, 0);
            Collider(bush, 1, 40, true);
            Foreground.foregroundElements.Add(bush.transform);
        }

        Background = Obj<Background>("Background", root, 0, 0);
        Background.PoolSize = 3;
        Background.ElementMoveSpeed = 0.5f;
        Background.HasOffset = true;
        for (int i = 0; i < 2; i++)
        {
            SpriteRenderer hills = Obj<SpriteRenderer>("Hills " + i, Background.transform);
            hills.bounds = new Bounds(Vector3.zero, new Vector3(20, 10, 0));
            // Layer 0 gets ParallaxStrength 0.5 and layer 1 gets 1.0, and each starts with an
            // empty pool list.
            Background.BackgroundLayer.Add(new Background.ParallaxElement { BackgroundElement = hills.gameObject, ParallaxStrength = 0.5f * (i + 1), BackgroundElementPool = new List<GameObject>() });
        }
        Sun = Obj<FollowObject>("Sun", root, 5, 5);
        Sun.XSpeedFactor = Sun.YSpeedFactor = 0.5f;
        Sun.HasOffset = true;
        // RotateObject2D turns the sun about z (zAxis = 1) at Speed 20.
        RotateObject2D spin = Add<RotateObject2D>(Sun);
        spin.Speed = 20;
        spin.RotationEnabled = true;
        spin.zAxis = 1;

        // the UI: one panel per MenuState
        Game.Menu = Menu = Obj<Menu>("Menu", canvas);
        // Matches the skin stand's position at x = -20.
        Menu.skinsOffset = new Vector3(-20, 0, 0);
        GameObject mainPanel = Obj("MainMenu", canvas, ui: true);
        // CheckpointMenu lives on the main menu panel, so it is active only while that panel is
        // shown.
        CheckpointMenu = Add<CheckpointMenu>(mainPanel);
        Add<ToggleGroup>(mainPanel);
        CheckpointMenu.ContentParent = Obj("Content", mainPanel.transform, ui: true);
        CheckpointMenu.SelectTransitionTime = 0.3f;
        CheckpointMenu.SelectAudio = Add<AudioSource>(mainPanel);
        // The checkpoint row template sits under the inactive prefab holder.
        CheckpointMenu.CheckpointUIPrefab = Obj<CheckpointUI>("CheckpointUI", prefabs, ui: true);
        CheckpointMenu.CheckpointUIPrefab.CloudNumberUI = Label("CloudNumber", CheckpointMenu.CheckpointUIPrefab.transform);
        CheckpointMenu.CheckpointUIPrefab.StarCostUI = Label("StarCost", CheckpointMenu.CheckpointUIPrefab.transform);
        Add<Toggle>(CheckpointMenu.CheckpointUIPrefab);
        Add<Animator>(CheckpointMenu.CheckpointUIPrefab);
        // Play is stored as CheckpointMenu.PlayButton and calls StartGameFromCheckpoint on the
        // same component.
        PlayButton = CheckpointMenu.PlayButton = Btn("Play", mainPanel.transform, CheckpointMenu.StartGameFromCheckpoint);

        GameObject hudPanel = Obj("HUD", canvas, ui: true);
        Game.HUD = Add<HUD>(hudPanel);
        Game.HUD.textScore = Label("Score", hudPanel.transform);
        // Pause calls HUD.PauseButton. While playing, MainButton in Program falls back to this
        // button.
        PauseButton = Btn("Pause", hudPanel.transform, Game.HUD.PauseButton);
        TipText = Obj<TMPTextUpdate>("Tip", hudPanel.transform, ui: true);
        Add<TextMeshProUGUI>(TipText);
        // The tip template is a legacy UI Text holding Tap to jump. TMPTextUpdate keeps it as
        // TextTemplate, next to its own TextMeshProUGUI.
        TipText.TextTemplate = Obj<Text>("TipTemplate", hudPanel.transform, ui: true);
        TipText.TextTemplate.text = "Tap to jump";
        Game.TutorialManager = Obj<Tutorial>("Tutorial", canvas, ui: true);

        GameObject settingsPanel = Obj("Settings", canvas, ui: true);
        ResumeButton = Btn("Resume", settingsPanel.transform, Game.UnPauseGame);
        // The sound manager sits under the root, not the canvas, so it stays active whichever
        // panel Menu shows. Only its sliders live on the settings panel.
        Sound = Obj<SoundManager>("Sound", root);
        // The mixer is built with the three parameter names that the exposed fields below repeat,
        // and Program reads the same names through Mixer.GetFloat.
        Sound.masterMixer = Mixer = new AudioMixer("MasterVolume", "MusicVolume", "SfxVolume");
        Sound.exposedMaster = "MasterVolume";
        Sound.exposedMusic = "MusicVolume";
        Sound.exposedSfx = "SfxVolume";
        Sound.fadeInOnStart = true;
        Sound.onStartFadeTime = 2;
        Sound.MusicSlider = Obj<Slider>("Music", settingsPanel.transform, ui: true);
        Sound.SfxSlider = Obj<Slider>("Sfx", settingsPanel.transform, ui: true);
        // Both sliders start at full, 1.
        Sound.MusicSlider.value = Sound.SfxSlider.value = 1;
        // The listeners drop the new value v and call the SoundManager setters with no argument.
        Sound.MusicSlider.onValueChanged.AddListener(v => Sound.SetMusicVol());
        Sound.SfxSlider.onValueChanged.AddListener(v => Sound.SetSFXVol());
        Btn("MuteMusic", settingsPanel.transform, Sound.muteMusicVol);
        Btn("MuteSfx", settingsPanel.transform, Sound.muteSfxVol);

        GameObject gameoverPanel = Obj("Gameover", canvas, ui: true);
        Gameover = Add<Gameover>(gameoverPanel);
        Gameover.textScore = Label("Score", gameoverPanel.transform);
        Gameover.textRecord = Label("Record", gameoverPanel.transform);
        Gameover.AdContinuesAvaliable = 1;
        RetryButton = Btn("Retry", gameoverPanel.transform, Gameover.Retry);
        MenuButton = Btn("Menu", gameoverPanel.transform, Gameover.BackToMenu);
        SkinsButton = Btn("Skins", gameoverPanel.transform, Gameover.BackToSkinMenu);
        ContinueButton = Btn("Continue", gameoverPanel.transform, Gameover.AskToWatchAd);
        Btn("Leaderboard", gameoverPanel.transform, Social.ShowLeaderBoards);
        // Gameover gets the skins and continue buttons as GameObjects, separately from the Button
        // fields kept here for Press.
        Gameover.SkinPurchaseButton = SkinsButton.gameObject;
        Gameover.ContinueButton = ContinueButton.gameObject;

        GameObject skinPanel = Obj("SkinMenu", canvas, ui: true);
        // Each C# foreach iteration has its own skin variable, so every button selects the skin it
        // was made for.
        foreach (Skin skin in skins) Btn(skin.displayName, skinPanel.transform, () => Game.SkinController.SelectSkin(skin));
        // Back on the skin menu reuses Gameover.BackToMenu.
        BackButton = Btn("Back", skinPanel.transform, Gameover.BackToMenu);
        // The order must follow Menu.MenuState: MainMenu, PlayingMenu, SettingsMenu, GameoverMenu,
        // SkinMenu. Menu shows Panels[(int)state], so GameoverMenu, value 3, shows the gameover
        // panel.
        Menu.Panels = new[] { mainPanel, hudPanel, settingsPanel, gameoverPanel, skinPanel };

        Coins = Label("Coins", canvas);
        // Currency sits on the same object as the label that Program prints as Coins.
        Add<Currency>(Coins);

        Rewards = Obj<RewardManager>("DailyRewards", canvas, ui: true);
        Add<Animator>(Rewards);
        Rewards.RewardInterval.Days = 1;
        Rewards.ResetInterval.Days = 1;
        // GiftBox opens the reward window and Close below shuts it, both through OpenRewardWindow.
        Rewards.GiftBox = Btn("GiftBox", canvas, () => Rewards.OpenRewardWindow(true));
        Add<Animator>(Rewards.GiftBox);
        Rewards._shineAnimator = Obj<Animator>("Shine", Rewards.GiftBox.transform, ui: true);
        ClaimButton = Rewards.ClaimButton = Btn("Claim", Rewards.transform, Rewards.ClaimReward);
        Rewards.ClaimText = Label("ClaimText", Rewards.transform);
        Rewards.ClaimText.text = "Claim your reward";
        Rewards.TimeRemainingText = Label("TimeRemaining", Rewards.transform);
        Btn("Close", Rewards.transform, () => Rewards.OpenRewardWindow(false));
        // Seven day entries paying 10 per day number: day 1 gives 10 and day 7 gives 70.
        for (int day = 1; day <= 7; day++)
        {
            DailyReward reward = Obj<DailyReward>("Day " + day, Rewards.transform, ui: true);
            Add<Image>(reward);
            reward.RewardDay = day;
            reward.RewardAmount = 10 * day;
            reward.ClaimedUI = Obj("Claimed", reward.transform, ui: true);
            reward.Arrow = Obj("Arrow", reward.transform, ui: true);
        }

        Privacy = Obj<PrivacyGate>("PrivacyGate", canvas, ui: true);
        Add<Animator>(Privacy);
        Add<Image>(Privacy);
        Btn("Accept", Privacy.transform, Privacy.PrivacyGateAccept);
        Btn("TermsOfService", Privacy.transform, Privacy.TermsOfServicesLink);
        Btn("PrivacyPolicy", Privacy.transform, Privacy.PrivacyPolicyLink);

        Store = Obj<IAPProduct>("Store 100 Stars", canvas, ui: true);
        Add<Button>(Store);
        Add<ButtonLimiter>(Store).LockAfterClick = true;
        Store.ProductIdentifier = "stars_100";
        Store.ProductStarValue = 100;
        Store.DisplayPrice = Label("Price", Store.transform);

        DebugPanel = Obj<DEBUG_SaveData>("DebugSave", canvas, ui: true);
        DebugPanel.CloudManager = cloudSave;
        DebugPanel.LocalManager = Game.SaveManager;
        // Type.GetFields() with no flags returns public fields only. Each one of type
        // TextMeshProUGUI gets a label named after the field, so a new such field in
        // DEBUG_SaveData gets its label with no change here.
        foreach (var field in typeof(DEBUG_SaveData).GetFields().Where(f => f.FieldType == typeof(TextMeshProUGUI)))
            field.SetValue(DebugPanel, Label(field.Name, DebugPanel.transform));
        Btn("Refresh", DebugPanel.transform, DebugPanel.OnRefreshValues);
        Btn("ResetCalls", DebugPanel.transform, DebugPanel.OnResetCalls);
        // These two debug buttons call the save managers directly, not DEBUG_SaveData.
        Btn("LoadFromCloud", DebugPanel.transform, Game.SaveManager.PromptCloudLoad);
        Btn("RemoveCloudKeys", DebugPanel.transform, cloudSave.RemoveCloudKeys);
    }

    /// <summary>Loads the scene: Awake and OnEnable for all, then the first frame starts them.</summary>
    public GameScene Load()
    {
        // Returns this so building and loading chain, as in new GameScene(path).Load().
        Root.SetActive(true);
        return this;
    }

    /// <summary>Runs frames of FrameTime for the given time.</summary>
    public void Run(float seconds)
    {
        // The 1e-4 margin absorbs float error in t. After 60 additions of 1/60, t may sit a hair
        // below 1, and without the margin Run(1) could run a 61st frame. Run(0.5) runs 30 frames,
        // and Run(0) or a negative time runs none.
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Engine.Frame(FrameTime);
    }

    /// <summary>A tap on a button, as the event system makes it: only an active, interactable button takes it.</summary>
    public static bool Press(Button button)
    {
        // A button that is hidden or not interactable is ignored: no listener runs and false is
        // returned.
        if (!button.gameObject.activeInHierarchy || !button.interactable) return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// Shortcut to Menu.CurrentMenuState, which Program shows and uses to pick the main button.
    /// </summary>
    public Menu.MenuState Screen { get { return Menu.CurrentMenuState; } }

    /// <summary>
    /// Fixed tuning values for this scene. The three levels each offer two movement pattern
    /// indices, 0 to 5 in all.
    /// </summary>
    void SetDifficulty(DifficultyManager difficulty)
    {
        difficulty.IncreaseDifficultyCount = 5;
        difficulty.CloudMoveIncreaseFactor = 0.2f;
        difficulty.CloudMoveMaxSpeed = 0.6f;
        difficulty.CloudSinkDefaultSpeed = 0.2f;
        difficulty.CloudSinkIncreaseFactor = 0.25f;
        difficulty.CloudSinkMaxSpeed = 0.4f;
        difficulty.DifficultyLevelList = new List<DifficultyManager.DifficultyLevel>
        {
            new DifficultyManager.DifficultyLevel { MovementPatterns = new[] { 0, 1 } },
            new DifficultyManager.DifficultyLevel { MovementPatterns = new[] { 2, 3 } },
            new DifficultyManager.DifficultyLevel { MovementPatterns = new[] { 4, 5 } },
        };
        difficulty.StarSpawnStartRate = 0.2f;
        difficulty.StarSpawnRateIncrease = 0.02f;
        difficulty.StarSpawnMaxRate = 0.6f;
        difficulty.FrequencyOfValueIncrease = 10;
        difficulty.ValueIncreaseAmount = 1;
    }

    Skin MakeSkin(Transform parent, string name, string savecode, int price)
    {
        // The x argument is read before the new skin is parented, so it is twice the number of
        // earlier skins: Paca at 0, Llama at 2.
        Skin skin = Obj<Skin>(name, parent, parent.childCount * 2, 0);
        skin.displayName = name;
        skin.savecode = savecode;
        skin.price = price;
        return skin;
    }

    // CloudPlacer / holder / mover (Animator, CloudPicker, CloudMovement) / cloud and checkpoint cloud / trigger
    CloudPlacer MakeCloudPiece(Transform prefabs)
    {
        CloudPlacer piece = Obj<CloudPlacer>("CloudPiece", prefabs);
        // The template starts inactive, so copies made from it start inactive too.
        piece.gameObject.SetActive(false);
        piece.idName = "Cloud";
        piece.triggerIndex = 2;
        // The only allowed follower is this same piece, at RelativeOffset (4.65, 0.5).
        piece.allowedPieces.Add(new CloudPlacer.AllowedPieces { cloud = piece, RelativeOffset = new Vector2(4.65f, 0.5f) });
        Transform holder = Obj("Holder", piece.transform).transform;
        CloudPicker mover = Obj<CloudPicker>("Mover", holder);
        Add<Animator>(mover);
        Add<CloudMovement>(mover);
        // Each mover has one Normal group holding one ordinary cloud plus a checkpoint cloud. The
        // ordinary cloud is created first, and the start cloud's lookup of index 0 relies on that.
        mover.CloudGroupList.Add(new CloudPicker.CloudGroup
        {
            CloudType = CloudPicker.CloudType.Normal,
            Clouds = new[] { MakeCloud(mover.transform, false).gameObject },
            CheckPointCloud = MakeCloud(mover.transform, true).gameObject,
        });
        return piece;
    }

    Cloud MakeCloud(Transform mover, bool isCheckpoint)
    {
        Cloud cloud = Obj<Cloud>(isCheckpoint ? "CheckpointCloud" : "Cloud", mover);
        cloud.gameObject.SetActive(false);
        // The cloud itself is solid, 3 by 1, so bodies land on it. Its Trigger child below is a
        // trigger of the same size, raised 0.5.
        Collider(cloud, 3, 1, false);
        Add<Animator>(cloud);
        cloud.disappearDistance = 0.5f;
        cloud.StuggleTime = 0.5f;
        cloud.isCheckpointCloud = isCheckpoint;
        CloudTrigger trigger = Obj<CloudTrigger>("Trigger", cloud.transform);
        trigger.gameObject.SetActive(false);
        Collider(trigger, 3, 1, true).offset = new Vector2(0, 0.5f);
        // Only checkpoint clouds get the label, amount text, particles and audio.
        if (isCheckpoint)
        {
            cloud.CheckpointText = Obj<TextMeshPro>("CheckpointText", cloud.transform);
            cloud.CheckpointText.text = "CHECKPOINT";
            cloud.CheckpointAmountText = Obj<TextMeshPro>("Amount", cloud.transform);
            Obj<ParticleSystem>("Particles", cloud.transform);
            Obj<AudioSource>("Audio", cloud.transform);
        }
        return cloud;
    }

    static BoxCollider2D Collider(Component owner, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = Add<BoxCollider2D>(owner);
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool ui = false)
    {
        // With ui set, a RectTransform is added at creation, as objects under a canvas use.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Setting parent keeps the world position, so localPosition is assigned afterwards to
        // place the object relative to its parent.
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Obj<T>(string name, Transform parent, float x = 0, float y = 0, bool ui = false) where T : Component
    {
        return Obj(name, parent, x, y, ui).AddComponent<T>();
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
    static T Add<T>(Component owner) where T : Component { return owner.gameObject.AddComponent<T>(); }

    static TextMeshProUGUI Label(string name, Transform parent) { return Obj<TextMeshProUGUI>(name, parent, ui: true); }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button button = Obj<Button>(name, parent, ui: true);
        // A null onClick leaves the button without a listener, for owners that add their own.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }
}
