/*
 * Data for one player skin: shown name, save code, lock state and coin price.
 */
using UnityEngine;

public class Skin : MonoBehaviour
{
    public string displayName;
    public string savecode;
    public bool isLocked;
    public int price;
}
