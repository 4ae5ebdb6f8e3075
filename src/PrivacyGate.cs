/*
 * Shows a data-consent window on Awake only when Enhance.RequiresDataConsentOptIn reports that
 * consent is required. _ToggleWindow drives the window's animator and turns on raycast blocking on
 * the background image while it shows, so input behind it is held back. Accepting hides the window
 * and calls the service-terms opt-in; the two link methods open the terms and privacy pages.
 */
using UnityEngine;
using UnityEngine.UI;
public class PrivacyGate : MonoBehaviour
{
    private Animator _myAnimator;
    private Image _backgroundImage;
    void Awake()
    {
        _myAnimator = GetComponent<Animator>();
        _backgroundImage = GetComponent<Image>();
        // Starts hidden until the consent query answers.
        _ToggleWindow(false);
        _queryDataConsent();
    }
    private void _queryDataConsent()
    {
        Enhance.RequiresDataConsentOptIn(_dataConsentRequired,_dataConsentNotRequired);
    }
    private void _dataConsentRequired()
    {
        _ToggleWindow(true);
    }
    private void _dataConsentNotRequired()
    {
        _ToggleWindow(false);
    }
    public void PrivacyGateAccept()
    {
        _ToggleWindow(false);
        Enhance.ServiceTermsOptIn();
    }
    private void _ToggleWindow(bool isActive)
    {
    _myAnimator.SetBool("activeWindow",isActive);
    _backgroundImage.raycastTarget = isActive;
    }
    public void TermsOfServicesLink()
    {
    Application.OpenURL("https://www.fgl.com/tos.php");
    }
    public void PrivacyPolicyLink()
    {
    Application.OpenURL("https://www.fgl.com/pp.php");
    }
}
