/*
 * Switches a hero's Spine skeleton between animations on track 0 and keeps HeroControl's hit and
 * flight flags matched to them. Start subscribes to the skeleton's animation start and complete
 * events. Start events set or clear HeroControl state. Complete events pick the next animation,
 * either at once, after a coroutine delay, or through a delayed Invoke of HitToIdel that returns
 * to the looping stand. Each complete runs a shared switch for attacks, hurt and knock-down first,
 * then a per-hero skill-chain switch chosen by heroTpye. Every animation change goes through
 * PlayAnim, which filters requests against HeroControl's death and uncontrolled flags.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroAnimation : MonoBehaviour
{
    /// <summary>
    /// Chooses which per-hero skill-chain handler runs on each animation complete; a value not
    /// covered by that switch gets only the shared transitions.
    /// </summary>
    [Header("英雄类型")]
    public HeroTpye heroTpye;
    [HideInInspector]
    public Spine.Unity.SkeletonAnimation heroAnim;
    /// <summary>
    /// Read for isDie and isUncontrolled and written for isHitting, isFlying and isAttacking; it
    /// must sit on this same GameObject because Awake uses GetComponent.
    /// </summary>
    HeroControl heroControl;

    #region
    static Dictionary<string, int> attackDic;
    static Dictionary<string, int> hitDic;
    static Dictionary<string, int> skillDic;
    static Dictionary<string, int> qteDic;
    [Header("拾取物品变化的颜色")]
    public Color color = Color.yellow;
    [Header("受伤到站立的延迟时间")]
    public float hitToIdleDelay = 0.3f;
    [Header("击倒到站立的延迟时间")]
    public float downToIdleDelay = 0.6f;

    /// <summary>
    /// Tints the whole skeleton with color and restores white after dur seconds of scaled time.
    /// Each call starts its own restore coroutine, so with overlapping calls the first coroutine to
    /// finish turns the skeleton white even while a later tint is still due.
    /// </summary>
    public void ChangeColor(float dur = 0.1f)
    {
        heroAnim.skeleton.SetColor(color);
        StartCoroutine(ClearColor(dur));
    }

    IEnumerator ClearColor(float dur)
    {
        yield return new WaitForSeconds(dur);
        heroAnim.skeleton.SetColor(Color.white);
    }
    #endregion
    void Awake()
    {
        // Searches this object and its children; PlayAnim repeats the lookup if heroAnim is still
        // null.
        heroAnim = transform.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        heroControl = GetComponent<HeroControl>();
    }

    void Start()
    {
        //播放站立动画
        heroAnim.state.Start += HeroAniStart;
        heroAnim.state.Complete += HeroAniComplete;
        // Played after both handlers are attached, so this first stand also fires HeroAniStart and
        // resets HeroControl's hit, flight and velocity state.
        PlayAnim("stand", true);
    }

    /// <summary>
    /// Runs when any animation begins on the skeleton's state, so HeroControl's flags follow the
    /// animation actually playing rather than whatever was requested.
    /// </summary>
    void HeroAniStart(TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "stand":
                //解除受击状态
                heroControl.isHitting = false;
                heroControl.isFlying = false;
                // Stops any remaining Rigidbody2D movement once stand begins; the Rigidbody2D must
                // be on this GameObject.
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                break;
            case "hurt":
                heroControl.isHitting = true;
                // Entering hurt interrupts attacking, so the attack flag is dropped at the same
                // moment the hit flag is raised.
                heroControl.isAttacking = false;
                break;
            case "dead_down":
                // Landing from a knock-up shakes the main camera and plays the fall sound;
                // Camera.main must carry a CameraFollow.
                Camera.main.GetComponent<CameraFollow>().CamShake(0.2f, 12 * 0.025f, 0.1f);
                GlobalAudioPlayer.PlaySFX("FallGround");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs each time an animation finishes a cycle. The shared switch runs first, then the
    /// heroTpye switch advances skill chains, so a name could be handled by both.
    /// </summary>
    void HeroAniComplete(TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "attack":
                HitToIdel();
                break;
            case "attack2":
                HitToIdel();
                break;
            case "attack3":
                // CancelInvoke first drops any pending HitToIdel so only this 0.1 s return
                // remains, instead of several returns firing one after another.
                CancelInvoke("HitToIdel");
                Invoke("HitToIdel", 0.1f);
                break;
            case "hurt":
                // A fresh hurt restarts the hitToIdleDelay countdown rather than adding another
                // pending return.
                CancelInvoke("HitToIdel");
                Invoke("HitToIdel", hitToIdleDelay);
                break;
            case "dead_up"://击飞上升动作播完，播放空中动作
                // Cancelling here stops a return to stand that was queued before the knock-up from
                // interrupting the airborne sequence.
                CancelInvoke("HitToIdel");
                PlayAnim("dead_air", false);
                break;
            case "dead_down"://击飞下降动作播完，播放地上动作
                PlayAnim("dead_stand", false);
                break;
            case "dead_stand":
                // A living hero gets up after downToIdleDelay; for a dead hero, dead_stand is
                // requested again as a loop.
                if (!heroControl.isDie)
                {
                    Invoke("HitToIdel", downToIdleDelay);
                }
                else
                {
                    PlayAnim("dead_stand", true);
                }
                break;
            default:
                break;
        }

        // WeiLan is routed to ShenLanAniLogic.
        switch (heroTpye)
        {
            case HeroTpye.Ultraman:
                UltramanAniLogic(trackEntry.animation.name);
                break;
            case HeroTpye.Chiyan:
                ChiYanAniLogic(trackEntry.animation.name);
                break;
            case HeroTpye.XiaoXing:
                XiaoXingAniLogic(trackEntry.animation.name);
                break;
            case HeroTpye.TieQuan:
                TieQuanAniLogic(trackEntry.animation.name);
                break;
            case HeroTpye.WeiLan:
                ShenLanAniLogic(trackEntry.animation.name);
                break;
            case HeroTpye.MeiQi:
                MeiQiAniLogic(trackEntry.animation.name);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ultraman chains: skill1_pre, skill1, a 0.2 s pause, skill1_post, then stand after 0.3 s;
    /// skill2 returns after 0.3 s; skill3 runs its pre, main and post stages back to back, then
    /// returns to stand after 1 s.
    /// </summary>
    void UltramanAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1_pre":
                PlayAnim("skill1", false);
                break;
            case "skill1":
                StartCoroutine(DelayToNextAni("skill1_post", 0.2f));
                break;
            case "skill1_post":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill2":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3_pre":
                PlayAnim("skill3", false);
                break;
            case "skill3":
                PlayAnim("skill3_post", false);
                break;
            case "skill3_post":
                Invoke("HitToIdel", 1f);
                break;
        }
    }

    /// <summary>
    /// Plays aniName once after delayTime seconds of scaled time. Nothing here stops the coroutine,
    /// so the call still reaches PlayAnim even if another animation has started in the meantime.
    /// </summary>
    IEnumerator DelayToNextAni(string aniName, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        PlayAnim(aniName, false);
    }

    /// <summary>
    /// ChiYan skills have no pre or post stages; each skill returns to stand on its own delay.
    /// </summary>
    void ChiYanAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill2":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3":
                Invoke("HitToIdel", 1f);
                break;
        }
    }

    /// <summary>
    /// TieQuan waits 1.5 to 2 s between each main skill animation and its post stage, e.g.
    /// skill1_pre, skill1, a 2 s wait, skill1_post, then stand 0.5 s later.
    /// </summary>
    void TieQuanAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1_pre":
                PlayAnim("skill1", false);
                break;
            case "skill1":
                StartCoroutine(DelayToNextAni("skill1_post", 2));
                break;
            case "skill1_post":
                Invoke("HitToIdel", 0.5f);
                break;
            case "skill2_pre":
                PlayAnim("skill2", false);
                break;
            case "skill2":
                StartCoroutine(DelayToNextAni("skill2_post", 1.5f));
                break;
            case "skill2_post":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3_pre":
                PlayAnim("skill3", false);
                break;
            case "skill3":
                StartCoroutine(DelayToNextAni("skill3_post", 1.5f));
                break;
            case "skill3_post":
                Invoke("HitToIdel", 1f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For XiaoXing only skill1 has a pre stage, and every skill returns to stand after 0.3 s.
    /// </summary>
    void XiaoXingAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1_pre":
                PlayAnim("skill1", false);
                break;
            case "skill1":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill2":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3":
                Invoke("HitToIdel", 0.3f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// skill3_pre waits 0.3 s before skill3, while skill1 runs its stages back to back; every chain
    /// returns to stand 0.3 s after its last stage.
    /// </summary>
    void ShenLanAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1_pre":
                PlayAnim("skill1", false);
                break;
            case "skill1":
                PlayAnim("skill1_post", false);
                break;
            case "skill1_post":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill2":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3_pre":
                StartCoroutine(DelayToNextAni("skill3", 0.3f));
                break;
            case "skill3":
                PlayAnim("skill3_post", false);
                break;
            case "skill3_post":
                Invoke("HitToIdel", 0.3f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For MeiQi only skill1 has pre and post stages; skill2 and skill3 return to stand after 0.3
    /// s.
    /// </summary>
    void MeiQiAniLogic(string aniName)
    {
        switch (aniName)
        {
            case "skill1_pre":
                PlayAnim("skill1", false);
                break;
            case "skill1":
                PlayAnim("skill1_post", false);
                break;
            case "skill1_post":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill2":
                Invoke("HitToIdel", 0.3f);
                break;
            case "skill3":
                Invoke("HitToIdel", 0.3f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Invoke and CancelInvoke refer to this method by its name string, so renaming it means
    /// changing every one of those strings.
    /// </summary>
    void HitToIdel()
    {
        if (heroControl.isDie)
        {
            return;
        }

        PlayAnim("stand", true);
        // Turns the colliders back on through HeroControl.ToggleCollider once the hero is
        // standing.
        heroControl.ToggleCollider(true);
    }

    /// <summary>
    /// Sets animName on track 0 unless a filter drops the request. Hurt is ignored while
    /// isUncontrolled, stand is ignored after death, and a name equal to the current animation is
    /// ignored so a running loop is not restarted. For example, PlayAnim("stand", true) while
    /// already standing does nothing.
    /// </summary>
    public void PlayAnim(string animName, bool loop = false)
    {
        if (heroControl && heroControl.isUncontrolled && animName == "hurt")
        {
            return;
        }

        if (animName == "stand" && heroControl && heroControl.isDie)
        {
            return;
        }

        if (heroAnim == null)
        {
            // Fallback lookup in case heroAnim has not been set.
            heroAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        }

        if (heroAnim && heroAnim.AnimationName != animName)
        {
            heroAnim.state.SetAnimation(0, animName, loop);
        }
    }
}
