/*
 * Disables the Button on this object after each click when LockAfterClick is set, and a coroutine
 * turns it back on LockTime seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonLimiter : MonoBehaviour
{
    public bool LockAfterClick;
    public float LockTime = 1f;
    Button _myButton;
    float _elapsedTime;



    // Start is called before the first frame update
    void Start()
    {
        _myButton = GetComponent<Button>();
        _myButton.onClick.AddListener(_lockOnClick);
    }

    void _lockOnClick()
    {
        if (LockAfterClick)
        {
            StartCoroutine(_lockAndWait());
        }
    }

    IEnumerator _lockAndWait()
    {
        _myButton.interactable = false;
        // WaitForSeconds uses scaled time, so with Time.timeScale at zero the button stays locked.
        yield return new WaitForSeconds(LockTime);
        _myButton.interactable = true;
    }
}
