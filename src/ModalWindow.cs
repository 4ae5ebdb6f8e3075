/*
 * One shared dialog that shows either a message with OK or a question with Yes and No. Message and
 * Question store the callbacks and set which buttons are visible. Awake wires each button to hide
 * the window and then run its stored callback, so a callback may open the next dialog itself.
 * Question replaces both Yes and No callbacks, storing null for No when none is given, while
 * Message replaces only the OK callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ModalWindow : MonoBehaviour
{
    public GameObject Window;
    public TextMeshProUGUI MessageText;
    public Button OkButton;
    public Button YesButton;
    public Button NoButton;

    private UnityAction _onOk;
    private UnityAction _onYes;
    private UnityAction _onNo;

    private static ModalWindow _instance;

    public static ModalWindow Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ModalWindow>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        OkButton.onClick.AddListener(() => _close(_onOk));
        YesButton.onClick.AddListener(() => _close(_onYes));
        NoButton.onClick.AddListener(() => _close(_onNo));
        Window.SetActive(false);
    }

    public void Message(string text, UnityAction onOk = null)
    {
        _onOk = onOk;
        _open(text, true);
    }

    public void Question(string text, UnityAction onYes, UnityAction onNo = null)
    {
        _onYes = onYes;
        _onNo = onNo;
        _open(text, false);
    }

    void _open(string text, bool isMessage)
    {
        MessageText.text = text;
        OkButton.gameObject.SetActive(isMessage);
        YesButton.gameObject.SetActive(!isMessage);
        NoButton.gameObject.SetActive(!isMessage);
        Window.SetActive(true);
    }

    void _close(UnityAction callback)
    {
        Window.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }
}
