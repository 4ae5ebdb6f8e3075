/*
 * Keeps each skin's lock state and the equipped skin in line with the save. On every save file
 * load it locks each skin whose displayName is missing from UnlockedList and equips the saved
 * current skin. SelectSkin buys a locked skin when its price is no more than the coins held, then
 * equips it and stores the change. IsPurchaseAvaliable tells whether any locked skin is
 * affordable.
 */
using System;
using UnityEngine;

public class SkinsController : MonoBehaviour
{
    public Skin[] Skins;
    public Skin CurrentSkin;

    void Awake()
    {
        SaveManager.onFileLoad += _loadSkins;
    }

    void _loadSkins()
    {
        SaveManager.SaveGame save = GameManager.Instance.SaveManager.currentSave;
        foreach (Skin skin in Skins)
        {
            skin.isLocked = !save.UnlockedList.Contains(skin.displayName);
        }
        _equip(Array.Find(Skins, x => x.displayName == save.currentSkin));
    }

    public void SelectSkin(Skin skin)
    {
        if (skin.isLocked)
        {
            if (skin.price > GameManager.Instance.SaveManager.currentSave.Coins)
            {
                return;
            }
            GameManager.Instance.CurrencyManager.ChangeCoins(-skin.price);
            skin.isLocked = false;
        }
        _equip(skin);
        GameManager.Instance.SaveManager.UpdateSkins(CurrentSkin, Skins);
    }

    public bool IsPurchaseAvaliable()
    {
        return Array.Exists(Skins, x => x.isLocked && x.price <= GameManager.Instance.SaveManager.currentSave.Coins);
    }

    void _equip(Skin skin)
    {
        CurrentSkin = skin;
        GameManager.Instance.Player.EquipSkin(skin.displayName);
    }
}
