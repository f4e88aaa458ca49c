/*
 * Pickup behaviour for a dropped item: the first trigger contact with mainHero or HeroBox applies
 * the item's effect through that collider's HeroCombat and reports the item to
 * GameManager.GetBonus. Buff items are destroyed at once, while others then fly to a point above
 * the collecting hero in Update and are destroyed on arrival.
 */
using UnityEngine;

public class GameDropGoods : MonoBehaviour
{
    public DropGoodsType type;
    /// <summary>
    /// Latches on the first qualifying contact so that overlapping hero colliders cannot apply the
    /// item twice.
    /// </summary>
    private bool _isSingle;
    [Header("buff持续时间")]
    public float dur = 10;
    [Header("是否是buff物品")]
    public bool isBuffGoods;
    [Header("是否是加金币物品")]
    public bool isAddCoinGoods;
    [Header("buff物品增加的数值(例如：回血20%)")]
    public float data;

    private Transform targetTrans;

    private bool isPicked;

    private void Update()
    {
        if (isPicked)
        {
            // Moves a fixed 0.25 units each frame toward a point 1.8 above the hero; arriving
            // within 0.01 flashes the hero through ChangeColor and destroys the item.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(targetTrans.position.x, targetTrans.position.y + 1.8f, targetTrans.position.z), 0.25f);
            if (Vector3.Distance(transform.position, new Vector3(targetTrans.position.x, targetTrans.position.y + 1.8f, targetTrans.position.z)) < 0.01f)
            {
                targetTrans.GetComponent<HeroAnimation>().ChangeColor(0.1f);
                Destroy(this.gameObject);
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        var hitType = collision.tag;
        if (hitType == "mainHero" || hitType == "HeroBox")
        {
            if (_isSingle) return;
            _isSingle = true;
            // Kept so that Update can steer toward the collider that collected the item.
            targetTrans = collision.transform;

            GlobalAudioPlayer.PlaySFX("ItemPickup");

            // Types without a case here, such as the spars, change no HeroCombat value but still
            // reach GetBonus.
            switch (type)
            {
                case DropGoodsType.HP:
                    collision.GetComponent<HeroCombat>().AddHp(data);
                    break;
                case DropGoodsType.MP:
                    collision.GetComponent<HeroCombat>().AddMp(data);
                    break;
                case DropGoodsType.SHIELD:
                    collision.GetComponent<HeroCombat>().AddShield();
                    break;
                case DropGoodsType.Attack:
                    collision.GetComponent<HeroCombat>().AddAttack(data, dur);
                    break;
                case DropGoodsType.Defence:
                    collision.GetComponent<HeroCombat>().AddDefence(data, dur);
                    break;
                case DropGoodsType.Crit:
                    collision.GetComponent<HeroCombat>().AddCrit(data, dur);
                    break;
                case DropGoodsType.CD:
                    collision.GetComponent<HeroCombat>().RefreshSkills();
                    break;
            }
            
            Helper.MonoSingleton<GameManager>.Instance.GetBonus(this);
            if (!isBuffGoods)
            {
                isPicked = true;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }
}
