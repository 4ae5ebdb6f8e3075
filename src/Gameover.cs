/*
 * Runs the game-over screen. On GameManager.OnGameOver it fills in the score and record, and shows
 * the skin purchase button when SkinController reports a purchase is available. It shows the
 * continue button only while ad continues remain and a reward ad is ready. Continuing goes through
 * a confirmation modal, then a reward ad; a successful ad resumes play and uses up one continue.
 * Going back to the menu, retrying or opening the skin menu resets the continue count.
 */
using UnityEngine;
using TMPro;

public class Gameover : MonoBehaviour
{
    public TextMeshProUGUI textScore;
    public TextMeshProUGUI textRecord;

    public GameObject SkinPurchaseButton;
    public GameObject ContinueButton;
    /// <summary>
    /// The most ad continues allowed per run, compared against _continuesCount.
    /// </summary>
    public int AdContinuesAvaliable;


    private bool _purchaseAvalible;
    /// <summary>
    /// Set false only in Awake, so the question modal appears once for this component's lifetime.
    /// Later AskToWatchAd calls go straight to the ad.
    /// </summary>
    private bool _promptSent = false;
    /// <summary>
    /// Continues used in the current run; BackToMenu, Retry and BackToSkinMenu set it back to 0.
    /// </summary>
    private int _continuesCount = 0;

    private void Awake()
    {
        GameManager.OnGameOver += GameoverInitilize;

        _continuesCount = 0;
        _promptSent = false;
    }

    public void GameoverInitilize()
    {
        UpdateScoreUI();

        SkinPurchaseButton.SetActive(GameManager.Instance.SkinController.IsPurchaseAvaliable());

        _evaluateContinue();
    }

    public void UpdateScoreUI()
    {
        textScore.text = GameManager.Instance.ScoreManager.Score.ToString();
        textRecord.text = GameManager.Instance.ScoreManager.Record.ToString();
    }

    public void OpenLeaderboard()
    {

    }

    private void _evaluateContinue()
    {
        // With AdContinuesAvaliable = 1, the first game over (count 0) shows the button if an ad
        // is ready. After one continue (count 1), the next game over hides it.
        if (_continuesCount < AdContinuesAvaliable && AdManager.Instance.IsRewardAdAvaliable())
        {
            _configureButtons(true);
            Debug.Log("ad true");
        }
        else
        {
            _configureButtons(false);
            Debug.Log("ad false");
        }
    }

    public void AskToWatchAd()
    {
        if (_promptSent)
        {
            WatchAdContinue();
        }
        else
        {
            // Answering yes calls WatchAdContinue; the other answer calls _backToGameOverMenu.
            ModalWindow.Instance.Question("Watch an Ad and continue from here?", WatchAdContinue, _backToGameOverMenu);
            _promptSent = true;
        }
    }

    public void WatchAdContinue()
    {
        // Both failure callbacks lead to the same "couldn't find an Ad" message.
        AdManager.Instance.WatchRewardAd(_adWatchSuccess, _adWatchFail, _adWatchFail);
    }

    /// <summary>
    /// Reward type and amount are ignored; any successful reward grants one continue.
    /// </summary>
    private void _adWatchSuccess(Enhance.RewardType rewardType, int Amount)
    {
        _continue();
    }

    private void _adWatchFail()
    {
        ModalWindow.Instance.Message("We couldn't find an Ad for you.", _backToGameOverMenu);
    }

    private void _backToGameOverMenu()
    {
       
    }

    public void BackToMenu()
    {
        Camera.main.GetComponent<CameraControl>().ResetCamera();
        GameManager.Instance.Player.PlayerReset();

        GameManager.Instance.Menu.CurrentMenuState = Menu.MenuState.MainMenu;

        _continuesCount = 0;
    }

    public void Retry()
    {
        GameManager.Instance.gameReset();
        GameManager.Instance.Player.PlayerReset();
        GameManager.Instance.Menu.CurrentMenuState = Menu.MenuState.PlayingMenu;

        GameManager.Instance.StartPlaying();

        _continuesCount = 0;
    }

    /// <summary>
    /// Unlike Retry, this does not call gameReset and uses PlayerContinue rather than PlayerReset.
    /// The rainbow effect is reset before play restarts, and the continue is counted afterwards.
    /// </summary>
    private void _continue()
    {
        GameManager.Instance.Player.PlayerContinue();
        GameManager.Instance.Menu.CurrentMenuState = Menu.MenuState.PlayingMenu;
        GameManager.Instance.ScoreManager.recordRainbow.ResetRainbow();

        GameManager.Instance.StartPlaying();

        _continuesCount++;
    }

    void _configureButtons(bool canContinue)
    {
        ContinueButton.SetActive(canContinue);
    }

    public void BackToSkinMenu()
    {
        // The camera moves to the skin offset before the game and player are reset.
        Camera.main.GetComponent<CameraControl>().MoveToSkinOffset();

        GameManager.Instance.gameReset();
        GameManager.Instance.Player.PlayerReset();
        GameManager.Instance.Menu.CurrentMenuState = Menu.MenuState.SkinMenu;

        _continuesCount = 0;
    }
}
