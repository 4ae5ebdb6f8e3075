/*
 * Turns input into a per-frame jump flag, _hasJump, which Player reads while grounded. With
 * touches present, a jump is set only in a frame where the first touch has just begun and no touch
 * still down is over a UI element. Without touches, a Space key press sets it. The flag is
 * recomputed in LateUpdate and left unchanged while Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class InputHandler : MonoBehaviour
{
    public bool _hasJump;

    private static InputHandler _instance;
    /// <summary>
    /// Lazy singleton: reuses the first InputHandler found in the scene, or creates one on a new
    /// empty GameObject if none exists.
    /// </summary>
    public static InputHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InputHandler>();
            }
            if (_instance == null)
            {
                GameObject container = new GameObject();
                _instance = container.AddComponent<InputHandler>();
            }
            else
            {

             

            }
            return _instance;
        }
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        _handleInput();
    }

    private void _handleInput()
    {
        // While time is stopped, the flag keeps its last value.
        if (Time.timeScale != 0)
        {
            if (Input.touchCount > 0)
            {
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    bool hasTouchUI = false;
                  
                    Debug.Log("touchphase 0 = began");
                    for (int i = 0; i < Input.touchCount; i++)
                    {

                        Touch touch = Input.touches[i];

                        // Only touches still down can mark the input as being over UI.
                        if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                        {
                            Debug.Log("touchphase not ended");
                            if (EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId))
                            {
                                Debug.Log("over ui");
                                hasTouchUI = true;
                                break;
                            }

                        }
                        if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            Debug.Log("new touch type detected");
                        }
                    }
                    Debug.Log("has ui touch = " + hasTouchUI);
                    // A single touch over UI cancels the jump for the whole frame.
                    _hasJump = !hasTouchUI;
                }
                else
                {
                    // A held or moving first touch gives no jump, so holding a finger down jumps
                    // just once.
                    _hasJump = false;
                }
            }
            else
            {
                // GetKeyDown is true only in the frame the key goes down.
                _hasJump = Input.GetKeyDown(KeyCode.Space);

            }
        }
    }
}
