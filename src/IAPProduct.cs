/*
 * Ties a UI button to one in-app product. It shows the product's display price from Enhance
 * Purchases, and on click starts a purchase of ProductIdentifier. A successful purchase credits
 * ProductStarValue through CurrencyManager; a failed one shows a modal message.
 */
using UnityEngine;
using TMPro;
using static Enhance;

public class IAPProduct : MonoBehaviour
{
    [Header("Product Details")]
    public string ProductIdentifier;
    public int ProductStarValue;

    [Header("Display Components")]
    public TextMeshProUGUI DisplayPrice;

    private UnityEngine.UI.Button _mybutton;

    private void Awake()
    {
        _mybutton = GetComponent<UnityEngine.UI.Button>();
        InAppStore.OnInitIAP += _initPurchase;
    }

    private void OnDestroy()
    {
        InAppStore.OnInitIAP -= _initPurchase;
    }

    // Start is called before the first frame update
    void Start()
    {
        _initPurchase();
    }

    /// <summary>
    /// Runs from Start and again each time InAppStore.OnInitIAP fires, so the price can be
    /// refreshed. RemoveAllListeners stops repeated runs from stacking handlers, so one click
    /// starts one purchase.
    /// </summary>
    private void _initPurchase()
    {
        if (_mybutton == null)
        {
            _mybutton = GetComponent<UnityEngine.UI.Button>();
        }

        _mybutton.onClick.RemoveAllListeners();
        _mybutton.onClick.AddListener(PurchaseProduct);

        DisplayPrice.text = Purchases.GetDisplayPrice(ProductIdentifier, "Price");
    }

    public void PurchaseProduct()
    {
        // When purchases are not supported, the click does nothing.
        if (Purchases.IsSupported())
        {
            Purchases.AttemptPurchase(ProductIdentifier, _purchaseSuccess, _purchaseFail);
        }
    }

    void _purchaseSuccess()
    {
        GameManager.Instance.CurrencyManager.IAPCoinPurchase(ProductStarValue);
    }

    void _purchaseFail()
    {
        ModalWindow.Instance.Message("Something went wrong with the purchase");
    }

}
