/*
 * Pairs an item icon with a count, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class BonusItem
{
    public Sprite itemIcon;
    public int itemNum;

    public BonusItem(Sprite itemIcon, int itemNum)
    {
        this.itemIcon = itemIcon;
        this.itemNum = itemNum;
    }
}
