/*
 * Spawns dropped items. Awake stores the instance in a static field and builds a type-to-prefab
 * map from allDropGoods, and GetGoods instantiates the mapped prefab with an effect child, tosses
 * it with DOTween and enables its collider after it lands.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameDropManager : MonoBehaviour
{
    private static GameDropManager _instance;
    public static GameDropManager Instance
    {
        get
        {
            return _instance;
        }
    }
    //所有掉落物类型
    [Header("所有掉落物类型")]
    public List<GameDropData> allDropGoods = new List<GameDropData>();
    //根据类型拿掉落物预制体
    [Header("根据类型拿掉落物预制体")]
    private Dictionary<DropGoodsType, GameObject> allDropGoodsPrefab = new Dictionary<DropGoodsType, GameObject>();

    //掉落物特效
    [Header("掉落物特效")]
    public GameObject effectPrefab;


    private void Awake()
    {
        _instance = this;

        //获取所有掉落物类型列表；
        allDropGoodsPrefab.Clear();
        for (int i = 0; i < allDropGoods.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so each type may appear only once in
            // allDropGoods.
            allDropGoodsPrefab.Add(allDropGoods[i].dropGoodsType, allDropGoods[i].dropPrefab);
        }
    }

    public void GetGoods(GameDropData gameDropData,Transform transform)
    {
        // Only the type is read from gameDropData; a type missing from the map throws
        // KeyNotFoundException.
        GameObject bb = Instantiate(allDropGoodsPrefab[gameDropData.dropGoodsType]);
        GameObject effect = Instantiate(effectPrefab);
        effect.transform.SetParent(bb.transform,false);

        bb.transform.position = transform.position;
        // Disabled so the item cannot be collected mid-toss; the landing tween's callback enables
        // it again.
        bb.GetComponent<BoxCollider2D>().enabled = false;

        bb.transform.DOMoveX(bb.transform.position.x + UnityEngine.Random.Range(-5.5f, 5.5f), 0.6f);
        float lastTempY = bb.transform.position.y;
        // Both the rise and the landing are clamped to y between -3 and 0: from y -2, a rise of
        // 2.2 caps at 0, and the landing falls between -3 and -0.5.
        bb.transform.DOMoveY(Mathf.Clamp(bb.transform.position.y + UnityEngine.Random.Range(2f, 2.5f), -3, 0), 0.3f)
            .OnComplete(() =>
            {
                bb.transform.DOMoveY(Mathf.Clamp(lastTempY + UnityEngine.Random.Range(-1f, 1.5f),-3,0), 0.4f).OnComplete(() =>
                {
                    bb.GetComponent<BoxCollider2D>().enabled = true;
                });
            });
        bb.GetComponent<GameDropGoods>().type = gameDropData.dropGoodsType;
        // Items not collected within 10 seconds are destroyed.
        Destroy(bb,10f);
    }
}
