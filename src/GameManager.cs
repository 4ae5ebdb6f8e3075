/*
 * Central scene singleton holding the managers, UI and player, so other code reaches them through
 * GameManager.Instance. Tracks whether a run is in progress and raises static events on game over
 * and reset. Switches menu state and time scale for pausing, and shows the tutorial only on a
 * fresh start.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public delegate void GameStart();
    public delegate void GameEnd();
    public delegate void GameReset();
    public static event GameStart OnGameStart;
    public static event GameEnd OnGameOver;
    public static event GameReset OnGameReset;

    [Header("UI")]
    public Menu Menu;
    public HUD HUD;

    [Header("Managers")]
    public DifficultyManager DifficultyManager;
    public ScoreManager ScoreManager;
    public SaveManager SaveManager;
    public CurrencyManager CurrencyManager;
    public SkinsController SkinController;
    public CheckpointManager CheckpointManager;
    public Tutorial TutorialManager;

    [Header("Player")]
    public Player Player;
    public bool isPlaying;

    private static GameManager _instance;

    public static GameManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GameManager>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Duplicates destroy their own object. The kept instance is cached lazily by the Instance
        // getter.
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
            return;
        }

        
      Application.targetFrameRate=60;

      TutorialManager.gameObject.SetActive(false);
    }

    public void StartPlaying()
    {
        isPlaying = true;
        ScoreManager.isNewRecordSet = false;

        // The tutorial shows only when the score is below 1, meaning a run starting from zero.
        TutorialManager.gameObject.SetActive(ScoreManager.Score<1);

    }

    public void StartPlaying(int CloudNumber)
    {
        isPlaying = true;
        ScoreManager.isNewRecordSet = false;

        // A checkpoint start uses the chosen cloud instead of the score, so cloud 0 still shows
        // the tutorial.
        TutorialManager.gameObject.SetActive(CloudNumber < 1);

    }

    public void PauseGame()
    {
      Menu.CurrentMenuState = Menu.MenuState.SettingsMenu;
      // A time scale of 0 stops scaled time; UnPauseGame restores it to 1.
      Time.timeScale = 0;
    }

    public void UnPauseGame()
    {
      Menu.CurrentMenuState = Menu.MenuState.PlayingMenu;
      Time.timeScale = 1;
    }

    public void EndGame()
    {
        isPlaying = false;
    }

    public void Gameover()
    {
        // Listeners run before the menu switches and before isPlaying is cleared. The event needs
        // a subscriber.
        OnGameOver();

        Menu.CurrentMenuState = Menu.MenuState.GameoverMenu;

        TutorialManager.gameObject.SetActive(false);

        EndGame();
    }

    public void gameReset()
    {
        isPlaying = false;
        // isPlaying is cleared before listeners run, so handlers already see the game as stopped.
        OnGameReset();

        TutorialManager.gameObject.SetActive(false);
    }

}
