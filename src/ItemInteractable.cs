/*
 * Base class for level items: Start puts each child renderer on the "Item" sorting layer, ordered
 * by the object's y so that lower items draw in front.
 */
using UnityEngine;

/// <summary>
/// 所有关卡道具交互的基类
/// </summary>
public class ItemInteractable : MonoBehaviour
{

    [Header("层级增量")]
    public int sortingOrderAdd;

    /// <summary>
    /// 设置层级
    /// </summary>
    internal virtual void Start()
    {
        SetSortingOrder();
    }

    /// <summary>
    /// 设置层级遮挡关系
    /// </summary>
    private void SetSortingOrder()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
            return;
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].sortingLayerName = "Item";
            // For y = 1.26 and sortingOrderAdd 5, (int)(-12.6) truncates to -12, so the renderers
            // get -7, -8, and so on in child order.
            renderers[i].sortingOrder = (int)(transform.position.y * -10) + sortingOrderAdd - i;
        }
    }

}
