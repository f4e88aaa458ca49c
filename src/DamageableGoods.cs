/*
 * Makes a breakable scene object that takes hits, shows the damage, and on death swaps its sprite,
 * can explode to hurt and knock back nearby hero and enemies, and then removes itself. Hurt lowers
 * HP and calls Die once HP reaches zero. With a Spine skeleton, the completed hurt and dead
 * animations drive the next step: a burning countdown at 100 HP or less, or final destruction with
 * a loot drop. Without a skeleton, hits shake the object and flash its renderer red, and gear
 * objects also die when the hero touches them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using Helper;
using DG.Tweening;

public class DamageableGoods : ItemInteractable
{
    /// <summary>
    /// Starting hit points. Hurt subtracts from this value, and GoodsAniComplete switches to the
    /// burning state once it is 100 or less.
    /// </summary>
    [SerializeField, Header("物体血量")]
    private int HP = 200;
    [Space(5), Header("销毁后的状态图")]
    public Sprite destroyedSprite = null;
    [Header("是否销毁爆炸特效")]
    public bool destroyBoomEffect = true;
    [Header("爆炸特效")]
    public GameObject boomEffect = null;
    [Header("燃烧特效")]
    public GameObject boomPreEffect = null;
    [Header("燃烧时自动销毁的延迟时间")]
    public float destroyDelay = 3;
    [Space(5), Header("爆炸时是否有伤害")]
    public bool hasBoomDamage = true;
    [Header("爆炸的伤害")]
    public float boomDamage = 20;
    [Space(5), Header("爆炸声音名字")]
    public string boomVoiceName = string.Empty;
    [Header("受伤声音")]
    public string hurtVoiceName = string.Empty;
    [Header("销毁声音")]
    public string destoryVoiceName = string.Empty;
    [Space(5), Header("判定起始点x偏移")]
    public float xDelta = -3.0f;
    [Header("判定起始点y偏移")]
    public float yDelta = -0.2f;
    [Header("判定x范围")]
    public float xRange = 4.0f;
    [Header("判定y范围")]
    public float yRange = 0.2f;
    /// <summary>
    /// Gear objects die as soon as a mainHero-tagged collider enters their trigger. Without a
    /// skeleton they are destroyed inside Die.
    /// </summary>
    [Space(5), Header("是否是机关物体")]
    public bool isGear = false;
    [Header("漂浮方向")]
    public FloatingDirection floatingDirection = FloatingDirection.None;
    [Header("漂浮速度")]
    public float floatingSpeed = 5;

    /// <summary>
    /// Optional Spine skeleton found among the children. When it is present, its animation
    /// completions drive the hurt, burning and dead phases.
    /// </summary>
    private SkeletonAnimation goodsAni = null;
    private TextMesh tip;

    private void Awake()
    {
        if (transform.Find("Tip"))
        {
            tip = transform.Find("Tip").GetComponent<TextMesh>();
        }
        if (GetComponentInChildren<SkeletonAnimation>())
        {
            goodsAni = GetComponentInChildren<SkeletonAnimation>();
        }
    }

    /// <summary>
    /// Subscribes after the base setup, so every completed animation on the skeleton reaches
    /// GoodsAniComplete.
    /// </summary>
    internal override void Start()
    {
        base.Start();
        if (goodsAni)
        {
            goodsAni.state.Complete += GoodsAniComplete;
        }
    }

    private void FixedUpdate()
    {
        if (floatingDirection != FloatingDirection.None)
        {
            GetComponent<Rigidbody2D>().velocity = ReturnDirection() * floatingSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Maps the drift direction to the transform's local axes, so a rotated object drifts along its
    /// own up or right. Any other value falls back to left.
    /// </summary>
    private Vector3 ReturnDirection()
    {
        switch (floatingDirection)
        {
            case FloatingDirection.Up: return transform.up;
            case FloatingDirection.Down: return -transform.up;
            case FloatingDirection.Left: return -transform.right;
            case FloatingDirection.Right: return transform.right;
            default: return -transform.right;
        }
    }

    private void GoodsAniComplete(TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "hurt":
                if (HP <= 100 && goodsAni.skeleton.data.FindAnimation("stand2") != null)
                {
                    goodsAni.state.SetAnimation(0, "stand2", true);
                    if (boomPreEffect != null)
                    {
                        GameObject effect = Instantiate(boomPreEffect);
                        effect.transform.position = transform.position;
                        effect.transform.SetParent(transform, true);
                    }
                    StartCoroutine(DelayAutoDestroy(destroyDelay));
                }
                else
                {
                    goodsAni.state.SetAnimation(0, "stand", true);
                }
                break;
            case "dead":
                // Destroy only takes effect at the end of the frame, so the GameDrop call that
                // follows still runs on a live object.
                Destroy(gameObject);
                if (GetComponent<GameDrop>())
                {
                    GetComponent<GameDrop>().GetGameDrop();
                }
                break;
        }
    }

    /// <summary>
    /// Counts down in whole seconds and then calls Die. The collider is disabled first, so the
    /// burning object takes no more hits. With a delay of 3 the tip shows 3, then 2, then 1 at
    /// one-second steps, then goes blank, and Die runs after about three seconds.
    /// </summary>
    private IEnumerator DelayAutoDestroy(float delay)
    {
        GetComponent<BoxCollider2D>().enabled = false;
        if (tip != null)
        {
            tip.gameObject.SetActive(true);
            tip.text = delay.ToString();
        }
        while (delay > 0)
        {
            yield return new WaitForSeconds(1);
            delay--;
            if (tip != null)
            {
                tip.gameObject.SetActive(true);
                tip.text = delay > 0 ? delay.ToString() : string.Empty;
            }
        }
        Die();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("mainHero") && isGear)
        {
            Die();
        }
    }

    /// <summary>
    /// With a skeleton, the hurt animation plays and its completion decides between burning and
    /// standing. Otherwise the object shakes for 0.1 s and its material flashes red and then back
    /// to white.
    /// </summary>
    public void Hurt(int damage, bool isCrit)
    {
        HP -= damage;
        MonoSingleton<GameManager>.Instance.ShowHpTip(transform, damage.ToString(), isCrit);

        if (goodsAni != null)
        {
            goodsAni.state.SetAnimation(0, "hurt", false);
        }
        else
        {
            transform.DOShakePosition(0.1f, 0.1f, 10);
            if (GetComponent<Renderer>() != null)
            {
                GetComponent<Renderer>().material.DOColor(Color.red, 0.1f).OnComplete(() =>
                {
                    GetComponent<Renderer>().material.DOColor(Color.white, 0.1f);
                });
            }
        }

        if (hurtVoiceName != string.Empty)
        {
            GlobalAudioPlayer.PlaySFX(hurtVoiceName);
        }

        if (HP <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// Moves the object and its direct children to the Default layer; deeper descendants keep their
    /// layer. Removal then happens through the dead animation or, for gears without a skeleton, at
    /// once. A non-gear without a skeleton stays in place showing its destroyed sprite.
    /// </summary>
    private void Die()
    {
        if(GetComponent<SpriteRenderer>()&&destroyedSprite)
        {
            GetComponent<SpriteRenderer>().sprite = destroyedSprite;
        }
        gameObject.layer = LayerMask.NameToLayer("Default");
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
        }
        // The boom sound, the camera shake and the blast damage all happen only when an explosion
        // effect is assigned.
        if (boomEffect != null)
        {
            if (boomVoiceName != string.Empty)
            {
                GlobalAudioPlayer.PlaySFX(boomVoiceName);
            }
            GameObject effect = Instantiate(boomEffect);
            effect.transform.position = transform.position;
            Camera.main.GetComponent<CameraFollow>().CamShake(1.0f, 0.3f, 0);
            if (hasBoomDamage)
            {
                // The blast box spans the corners (x + xDelta, y + yDelta) and (x + xRange, y +
                // yRange) around the effect. With the defaults that is x - 3 to x + 4 and y - 0.2
                // to y + 0.2, searched only on the Enemy and Hero layers.
                Collider2D[] cols = Physics2D.OverlapAreaAll(new Vector2(effect.transform.position.x + xDelta, effect.transform.position.y + yDelta), new Vector2(effect.transform.position.x + xRange, effect.transform.position.y + yRange), (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Hero")));
                for (int i = 0; i < cols.Length; i++)
                {
                    if (cols[i].CompareTag("mainHero"))
                    {
                        cols[i].GetComponent<HeroCombat>().HeroHurt((int)boomDamage, 1.0f);
                        // Knockback strength is 5 divided by the distance, so a hero 2 units away
                        // gets 2.5. The last argument pushes left (-1) when this object is at or
                        // right of the target, and right otherwise.
                        cols[i].GetComponent<HeroCombat>().BeFly(5 / Vector2.Distance(transform.position, cols[i].transform.position), 3, 1.5f, transform.position.x >= cols[i].transform.position.x ? -1 : 1);
                    }
                    if (cols[i].CompareTag("Enemy"))
                    {
                        cols[i].GetComponent<EnemyControl>().EnemyHurt((int)boomDamage, false, 1.0f);
                        cols[i].GetComponent<EnemyControl>().BeFly(5 / Vector2.Distance(transform.position, cols[i].transform.position), 3, 1.5f, transform.position.x >= cols[i].transform.position.x ? -1 : 1);

                    }
                }
            }

            if (destroyBoomEffect)
            {
                Destroy(effect, 2.0f);
            }
        }

        // The completion of the dead animation destroys the object and triggers its drop in
        // GoodsAniComplete.
        if (goodsAni)
        {
            goodsAni.state.SetAnimation(0, "dead", false);
        }
        else
        {
            if (isGear)
            {
                Destroy(gameObject);
            }
        }

        if (destoryVoiceName != string.Empty)
        {
            GlobalAudioPlayer.PlaySFX(destoryVoiceName);
        }
    }
}
