/*
 * Drives a summoned dragon through its entry flight, attack and exit according to dragonType.
 * Start picks the opening animation, and DragonMove flies the dragon forward with DOTween before
 * DragonAttack plays the skill animation and releases the skill through SkillManager. Spine
 * completion events then chain the next animation, and the isSingle flag makes a looping attack
 * start its exit sequence only once. Each exit sequence here ends by destroying the object, and
 * the big variant keeps CameraFollow disabled for its whole run.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Spine;
using DG.Tweening;

public class DragonCombat : MonoBehaviour
{
    [Header("火龙类型")]
    public DragonType dragonType;
    [Header("大火龙技能持续时间")]
    public float bigDragonSkillDur = 3;
    [Header("小火龙释放火球次数")]
    public int fireballCount = 10;
    public SkillInfo dragonSkill;

    private SkeletonAnimation dragonAni = null;
    private SkillManager skillManager;
    /// <summary>
    /// True when the dragon starts unrotated. Such a dragon flies toward +x and leaves in the
    /// matching direction.
    /// </summary>
    private bool isLeft;
    /// <summary>
    /// Guards the looping attck-2 and attack-1 animations. Their Complete event fires on every
    /// loop, so without this flag the exit sequence would start repeatedly.
    /// </summary>
    private bool isSingle;

    private void Awake()
    {
        dragonAni = transform.Find("DragonAni").GetComponent<SkeletonAnimation>();
        skillManager = GetComponent<SkillManager>();
    }

    private void Start()
    {
        if (dragonSkill != null)
        {
            dragonSkill.isCoding = false;
        }
        isLeft = transform.eulerAngles.y == 0 ? true : false;
        dragonAni.state.Complete += DragonAniComplete;
        // Keeps the animation the prefab was set to start with: a stand setting loops stand, and
        // anything else plays attack-start once.
        if (dragonAni.AnimationName.Contains("stand"))
        {
            dragonAni.state.SetAnimation(0, "stand",true);
        }
        else
        {
            dragonAni.state.SetAnimation(0, "attack-start", false);
        }
        
        DragonMove();
    }

    private void DragonAniComplete(TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "attack":
                // Each finished attack spends one count and fires again. With a count of 10,
                // DragonMove spends the first and the completions spend nine more, so ten attacks
                // play. The dragon then faces its starting direction, flies 10 units ahead and 5
                // up over 3 seconds, and is destroyed.
                if (fireballCount != 0)
                {
                    fireballCount--;
                    DragonAttack();
                    break;
                }
                else
                {
                    dragonAni.state.SetAnimation(0, "stand", true);
                    transform.eulerAngles = isLeft ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
                    transform.DOMove(new Vector2(isLeft ? transform.position.x + 10 : transform.position.x - 10, transform.position.y + 5), 3).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                }
                break;
            case "attck-pre":
                dragonAni.state.SetAnimation(0, "attck-2", true);
                break;
            case "attck-2":
                if (isSingle)
                {
                    return;
                }
                isSingle = true;
                Vector3 lastPos = transform.position;
                // Sweeps 18 units forward over 3 seconds, turns around and returns to where the
                // sweep began. It then hides the Effect child and leaves 5 units back and 5 up.
                transform.DOMoveX(isLeft ? transform.position.x + 18 : transform.position.x - 18, 3).OnComplete(() =>
                {
                    transform.eulerAngles = isLeft ? new Vector3(0, 180, 0) : new Vector3(0, 0, 0);
                    transform.DOMove(lastPos, 3).OnComplete(() =>
                    {
                        dragonAni.state.SetAnimation(0, "stand", true);
                        if (transform.Find("Effect") != null)
                        {
                            transform.Find("Effect").gameObject.SetActive(false);
                        }
                        transform.DOMove(new Vector2(isLeft ? transform.position.x - 5 : transform.position.x + 5, transform.position.y + 5), 2).OnComplete(() =>
                        {
                            Destroy(gameObject);
                        });
                    });
                });
                break;
            case "attack-pre":
                dragonAni.state.SetAnimation(0, "attack-1", true);
                break;
            case "attack-1":
                if (isSingle)
                {
                    return;
                }
                isSingle = true;
                StartCoroutine(BigDragonStopAttack());
                break;
        }
    }

    /// <summary>
    /// Lets the big attack loop run for bigDragonSkillDur seconds, then hides the effect, backs off
    /// 7 units and hands the camera back to CameraFollow before removal.
    /// </summary>
    private IEnumerator BigDragonStopAttack()
    {
        yield return new WaitForSeconds(bigDragonSkillDur);
        if (transform.Find("Effect") != null)
        {
            transform.Find("Effect").gameObject.SetActive(false);
        }
        dragonAni.state.SetAnimation(0, "attack-end", false);
        transform.DOMoveX(isLeft ? transform.position.x - 7 : transform.position.x + 7, 1).OnComplete(() =>
        {
            Camera.main.GetComponent<CameraFollow>().enabled = true;
            Destroy(gameObject);
        });
    }

    private void DragonMove()
    {
        switch (dragonType)
        {
            case DragonType.Small:
                // After moving 6 units, the dragon faces the nearest Enemy-tagged object. The <=
                // comparison lets a later enemy at an equal distance win.
                transform.DOMoveX(isLeft ? transform.position.x + 6 : transform.position.x - 6, 2).OnComplete(() =>
                {
                    GameObject[] targets = GameObject.FindGameObjectsWithTag("Enemy");
                    float distance = float.MaxValue;
                    for (int i = 0; i < targets.Length; i++)
                    {
                        if (Vector2.Distance(transform.position, targets[i].transform.position) <= distance)
                        {
                            distance = Vector2.Distance(transform.position, targets[i].transform.position);
                            LookAtTarget(targets[i].transform);
                        }
                    }
                    if (0 < fireballCount)
                    {
                        fireballCount--;
                        DragonAttack();
                    }
                });
                break;
            case DragonType.Middle:
                transform.DOMoveX(isLeft ? transform.position.x + 5 : transform.position.x - 5, 2).OnComplete(() =>
                {
                    DragonAttack();
                });
                break;
            case DragonType.Big:
                // Camera following stays off until BigDragonStopAttack turns it back on.
                Camera.main.GetComponent<CameraFollow>().enabled = false;
                transform.DOMoveX(isLeft ? transform.position.x + 7 : transform.position.x - 7, 1).OnComplete(() =>
                {
                    DragonAttack();
                });
                break;
        }
    }

    private void DragonAttack()
    {
        dragonAni.state.SetAnimation(0, dragonSkill.skillAniName, false);
        // The animation still plays, so the small dragon's completion loop keeps counting. No
        // skill is released when no enemy exists.
        if (dragonType == DragonType.Small && GameObject.FindGameObjectsWithTag("Enemy").Length == 0)
        {
            return;
        }
        skillManager.ReleaseSkills(dragonSkill);
    }

    /// <summary>
    /// Turns to 180 degrees on Y when the target is to the left, and to 0 otherwise.
    /// </summary>
    private void LookAtTarget(Transform target)
    {
        if (transform.position.x > target.transform.position.x)
        {
            transform.eulerAngles = new Vector3(0, 180, 0);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }
}
