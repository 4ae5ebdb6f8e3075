/*
 * Shows one UI panel per MenuState: setting CurrentMenuState turns on the panel at that state's
 * index and turns off the others, and entering MainMenu also recomputes the available checkpoints.
 * Start opens the main menu. StartGame places the player on the chosen cloud before switching to
 * the HUD and starting play.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public enum MenuState
    {
        MainMenu, PlayingMenu, SettingsMenu, GameoverMenu, SkinMenu
    };

    [Header("Panels, one per MenuState in its order")]
    public GameObject[] Panels;
    public Vector3 skinsOffset;

    private MenuState _currentMenuState;

    public MenuState CurrentMenuState
    {
        get { return _currentMenuState; }
        set
        {
            _currentMenuState = value;
            for (int i = 0; i < Panels.Length; i++)
            {
                Panels[i].SetActive(i == (int)value);
            }

            if (value == MenuState.MainMenu)
            {
                GameManager.Instance.CheckpointManager._calculateAvaliableCheckpoints();
            }
        }
    }

    void Start()
    {
        CurrentMenuState = MenuState.MainMenu;
    }

    public void StartGame(int CloudNumber)
    {
        GameManager.Instance.Player.PlayerStartFromCloud(CloudNumber);
        CurrentMenuState = MenuState.PlayingMenu;
        GameManager.Instance.StartPlaying(CloudNumber);
    }
}
