/*
 * Rolls an enemy's loot in four independent categories (buffs, spars, experience cards and coin
 * items), each passing its own category chance before picking one entry. Within a category the
 * list is sorted by probability, every entry is rolled against the running sum of probabilities up
 * to itself, and one passing entry is chosen uniformly and spawned through
 * GameDropManager.GetGoods at this transform. Spar chances are rewritten from GameManager's
 * firstHeroName just before their roll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDrop : MonoBehaviour
{
    [Header("Buff道具")]
    public List<GameDropData> buffGoods = new List<GameDropData>();

    [Header("掉落晶石")]
    public List<GameDropData> gameDropSpar = new List<GameDropData>();

    [Header("掉落经验卡")]
    public List<GameDropData> dropExpCards = new List<GameDropData>();

    [Header("加金币道具")]
    public List<GameDropData> addCoinGoods = new List<GameDropData>();

    /// <summary>
    /// Each category chance is a separate gate; a roll from 0 to 1 at or below it lets that
    /// category try to drop.
    /// </summary>
    [Header("关卡道具基础掉落率")] public float buffGoodsProbability = 0.3f;
    [Header("晶石基础掉落率")] public float sparProbability = 0.3f;
    [Header("经验卡基础掉落率")] public float expCardProbability = 0.3f;
    [Header("加金币道具基础掉落率")] public float addCoinGoodsProbability = 0.3f;
    [Header("加金币道具掉落的数量")] public int coinGoodsCount = 10;

    /// <summary>
    /// Every spar starts at 0.15 and only the spar type paired with the current firstHeroName case
    /// rises to 0.4; any other name leaves all spars at 0.15.
    /// </summary>
    private void InitSparsProbability()
    {
        for (int i = 0; i < gameDropSpar.Count; i++)
        {
            gameDropSpar[i].probability = 0.15f;

            switch (Helper.MonoSingleton<GameManager>.Instance.firstHeroName)
            {
                case "weilan":
                    if (gameDropSpar[i].dropGoodsType == DropGoodsType.BlueSpar)
                    {
                        gameDropSpar[i].probability = 0.4f;
                    }
                    break;

                case "chiyan":
                    if (gameDropSpar[i].dropGoodsType == DropGoodsType.RedSpar)
                    {
                        gameDropSpar[i].probability = 0.4f;
                    }
                    break;

                case "xiaoxing":
                    if (gameDropSpar[i].dropGoodsType == DropGoodsType.PurpleSpar)
                    {
                        gameDropSpar[i].probability = 0.4f;
                    }
                    break;

                case "meiqi":
                    if (gameDropSpar[i].dropGoodsType == DropGoodsType.YellowSpar)
                    {
                        gameDropSpar[i].probability = 0.4f;
                    }
                    break;

                case "tiequan":
                    if (gameDropSpar[i].dropGoodsType == DropGoodsType.GreenSpar)
                    {
                        gameDropSpar[i].probability = 0.4f;
                    }
                    break;

                default:
                    break;
            }

        }
    }



    /// <summary>
    /// The four categories are rolled independently, so one call can spawn items from all of them
    /// or from none.
    /// </summary>
    public void GetGameDrop()
    {
        // An empty list skips the category before any roll.
        if (buffGoods.Count != 0 && UnityEngine.Random.Range(0f, 1f) <= buffGoodsProbability)
        {
            // Sorting reorders the list itself, so the new order persists between calls.
            SortForList(buffGoods);
            List<GameDropData> tempGameDrops = new List<GameDropData>();
            for (int i = 0; i < buffGoods.Count; i++)
            {
                // Sums grow with i, so later entries pass more often: chances 0.1, 0.2 and 0.3
                // give thresholds 0.1, 0.3 and 0.6.
                if (UnityEngine.Random.Range(0f, 1f) <= GetSum(buffGoods, i))
                {
                    tempGameDrops.Add(buffGoods[i]);
                }
            }
            if (tempGameDrops.Count != 0)
            {
                // The int overload of Random.Range excludes its maximum, so index always falls
                // inside tempGameDrops.
                int index = UnityEngine.Random.Range(0, tempGameDrops.Count);
                GameDropManager.Instance.GetGoods(tempGameDrops[index],transform);
            }
        }

        // Runs before the spar sort so that both the order and the running sums use the hero-based
        // chances.
        InitSparsProbability();

        if (gameDropSpar.Count != 0 && UnityEngine.Random.Range(0f, 1f) <= sparProbability)
        {
            SortForList(gameDropSpar);
            List<GameDropData> tempGameDrops = new List<GameDropData>();
            for (int i = 0; i < gameDropSpar.Count; i++)
            {
                if (UnityEngine.Random.Range(0f, 1f) <= GetSum(gameDropSpar, i))
                {
                    tempGameDrops.Add(gameDropSpar[i]);
                }
            }
            if (tempGameDrops.Count != 0)
            {
                int index = UnityEngine.Random.Range(0, tempGameDrops.Count);
                // Spars spawn only from objects tagged Enemy, which must also carry EnemyControl
                // for the level read.
                if (transform.CompareTag("Enemy"))
                {
                    int level = GetComponent<EnemyControl>().enemyAttri.enemyLevel;
                    // One copy per five levels plus one: level 12 spawns 3 copies of the same
                    // chosen spar.
                    for (int i = level / 5 + 1; i > 0; i--)
                    {
                        GameDropManager.Instance.GetGoods(tempGameDrops[index], transform);
                    }
                }
            }
        }

        if (dropExpCards.Count != 0 && UnityEngine.Random.Range(0f, 1f) <= expCardProbability)
        {
            SortForList(dropExpCards);
            List<GameDropData> tempGameDrops = new List<GameDropData>();
            for (int i = 0; i < dropExpCards.Count; i++)
            {
                if (UnityEngine.Random.Range(0f, 1f) <= GetSum(dropExpCards, i))
                {
                    tempGameDrops.Add(dropExpCards[i]);
                }
            }
            if (tempGameDrops.Count != 0)
            {
                int index = UnityEngine.Random.Range(0, tempGameDrops.Count);
                GameDropManager.Instance.GetGoods(tempGameDrops[index], transform);
            }
        }

        if (addCoinGoods.Count != 0 && UnityEngine.Random.Range(0f, 1f) <= addCoinGoodsProbability)
        {
            SortForList(addCoinGoods);
            List<GameDropData> tempGameDrops = new List<GameDropData>();
            for (int i = 0; i < addCoinGoods.Count; i++)
            {
                if (UnityEngine.Random.Range(0f, 1f) <= GetSum(addCoinGoods, i))
                {
                    tempGameDrops.Add(addCoinGoods[i]);
                }
            }
            if (tempGameDrops.Count != 0)
            {
                int index = UnityEngine.Random.Range(0, tempGameDrops.Count);
                // The chosen coin item spawns coinGoodsCount times; a count of zero or less spawns
                // none.
                for (int i = coinGoodsCount; i > 0; i--)
                {
                    GameDropManager.Instance.GetGoods(tempGameDrops[index], transform);
                }
            }
        }
    }

    /// <summary>
    /// Ascending by probability, so the smallest chance gets the first and lowest threshold.
    /// </summary>
    private void SortForList(List<GameDropData> gameDrops)
    {
        gameDrops.Sort((GameDropData gameDropData1, GameDropData gameDropData2) =>
        {
            return gameDropData1.probability.CompareTo(gameDropData2.probability);
        });
    }

    /// <summary>
    /// The sum includes index itself: GetSum(list, 0) is the first entry's own probability.
    /// </summary>
    private float GetSum(List<GameDropData> list, int index)
    {
        float sum = 0;
        for (int i = 0; i <= index; i++)
        {
            sum += list[i].probability;
        }
        return sum;
    }
}
