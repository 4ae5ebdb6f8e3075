/*
 * Sends coin changes to listeners through static events. OnCurrencyChange carries the amount, then
 * OnUpdateCurrencyUI fires so displays refresh after the value changes. IAPCoinPurchase does the
 * same and also marks the current save ad-free.
 */
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{
    public delegate void ChangeCurrency(int amount);
    public delegate void UpdateCurrencyUI();

    public static event ChangeCurrency OnCurrencyChange;
    public static event UpdateCurrencyUI OnUpdateCurrencyUI;

    void Awake()
    {
        
    }

    public void ChangeCoins(int CoinValue)
    {
        // Both events are invoked directly, so each needs at least one subscriber before this
        // runs.
        OnCurrencyChange(CoinValue);
        OnUpdateCurrencyUI();
    }

    //tmp in app purchase funcs
    public void IAPCoinPurchase(int CoinValue)
    {
        GameManager.Instance.SaveManager.currentSave.isAdFree = true;

        OnCurrencyChange(CoinValue);
        OnUpdateCurrencyUI();
        
    }
}
