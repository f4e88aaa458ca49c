/*
 * An inspector-editable drop entry pairing a type with a chance and prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class GameDropData
{
    [Header("掉落物类型")] public DropGoodsType dropGoodsType;
    [Header("掉落物概率")] public float probability;
    [Header("掉落物预制体")] public GameObject dropPrefab;
}
