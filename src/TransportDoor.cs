/*
 * Teleport door pair for the hero. Opening a start door shows its arrow and, after its opening
 * animation or at once if it has no animation, arms it. Update then counts time while the hero
 * stands within 2 units of the door point. After 2 s it fades out, starts hero dialogue and, 2 s
 * later, calls TransportHero. That runs the stored callback, hides the hero's mesh and opens the
 * target door with the same callback. A target door shows the hero after its animation, or at once
 * without one. It moves the hero and camera to its point and, 2 s later, plays its animation in
 * reverse.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Spine.Unity;
using Helper;

public class TransportDoor : MonoBehaviour
{
    /// <summary>
    /// 动画名称集合
    /// </summary>
    public enum DoorAniName
    {
        /// <summary>
        /// Names must match Spine animation names, because ToString() of the value is passed to
        /// SetAnimation.
        /// </summary>
        zhengmianmenkai = 0,
        menkai1 = 1,
        menkai2 = 2,
    }
    [Header("传送目标门")]
    public Transform targetDoor;

    [Header("是传送开始门")]
    public bool isStartDoor;

    [Header("上箭头")]
    public GameObject upArow;

    [Header("右箭头")]
    public GameObject rightArow;

    [Header("传送进度条")]
    public Slider transSlider;

    [Header("传送门动画")]
    public SkeletonAnimation doorAni;

    [Header("传送门动画名")]
    public DoorAniName doorAniName;

    [Header("开始点或结束点")]
    public Transform startOrTargetPos;

    [Header("是否是上箭头")]
    public bool isUpArow;

    [Header("用于触发开门动画的触发框")]
    public GameObject triggerFream;

    /// <summary>
    /// 是否可以传送
    /// </summary>
    private bool canTransport;

    /// <summary>
    /// 英雄
    /// </summary>
    private Transform hero;

    /// <summary>
    /// 回调事件
    /// </summary>
    private Action callback;

    /// <summary>
    /// 传送时间
    /// </summary>
    private float transTime;

    /// <summary>
    /// 开门
    /// </summary>
    public void OpenDoor(Action action = null)
    {
        // A start door with no animation can transport as soon as it is opened, since no
        // completion event will arm it.
        if (doorAni == null && isStartDoor)
        {
            canTransport = true;
        }

        if (doorAni)
        {
            // When a trigger frame exists, opening only enables it, and the animation is not
            // started here.
            if (triggerFream)
            {
                triggerFream.SetActive(true);
            }
            else
            {
                doorAni.state.SetAnimation(0, doorAniName.ToString(), false);
            }
        }
        else
        {
            if (!isStartDoor)
            {
                ShowHero();
            }
        }
       
        if (isStartDoor)
        {
            if (isUpArow)
            {
                upArow.SetActive(true);
            }
            else
            {
                rightArow.SetActive(true);
            }
        }

        // A null action keeps any callback stored earlier.
        if (action != null)
        {
            callback = action;
        }
    }

    /// <summary>
    /// 开始
    /// </summary>
    private void Start()
    {
        if (upArow)
        {
            upArow.SetActive(false);
        }

        if (rightArow)
        {
            rightArow.SetActive(false);
        }

        if (triggerFream)
        {
            triggerFream.SetActive(false);
        }

        if (doorAni)
        {
            doorAni.gameObject.SetActive(true);
            // Completion events arm a start door or reveal the hero at a target door.
            doorAni.state.Complete += DoorAniComplete;
        }
    }

    /// <summary>
    /// 动画完成回调
    /// </summary>
    private void DoorAniComplete(Spine.TrackEntry trackEntry)
    {
        // The timeScale check ignores the reversed closing playback started in ShowHero, so
        // closing does not re-arm the door or move the hero again.
        if (trackEntry.animation.name == doorAniName.ToString() && doorAni.timeScale==1.0f)
        {
            if (!isStartDoor)
            {
                ShowHero();
            }
            else
            {
                canTransport = true;
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (!canTransport || !targetDoor)
        {
            return;
        }

        if (!GameManager.Instance || !GameManager.Instance.mainHero)
        {
            return;
        }

        // The hero reference is taken again if it is missing or inactive, and counting starts on
        // the next frame.
        if (!hero || !hero.gameObject.activeSelf)
        {
            hero = GameManager.Instance.mainHero.transform;
            return;
        }

        if (Vector2.Distance(startOrTargetPos.position, hero.position) < 2.0f)
        {
            transTime += Time.deltaTime;

            transSlider.gameObject.SetActive(true);

            // The slider fills over 2 s; after 1 s inside range it reads 0.5.
            transSlider.value = transTime/ 2.0f;

            if (transTime>= 2.0f)
            {
                // Disarming here stops Update from starting the transport again during the 2 s
                // delay.
                canTransport = false;
                UIFader.Instance.DoFadeOut(1.0f, 1.0f);
                hero.GetComponent<HeroControl>().DialogueStart();
                Invoke("TransportHero", 2.0f);

                transSlider.gameObject.SetActive(false);
            }
        }
        else
        {
            // Leaving the 2-unit range resets progress, so the 2 s must be spent in range without
            // a break.
            transTime = 0.0f;
            transSlider.gameObject.SetActive(false);
            transSlider.value = 0.0f;
        }
    }

    /// <summary>
    /// 传送英雄
    /// </summary>
    private void TransportHero()
    {
        if (callback != null)
        {
            callback();
        }
        // The mesh stays hidden until the target door's ShowHero turns it back on.
        hero.GetComponent<HeroControl>().ToggleMesh(false);
        targetDoor.GetComponent<TransportDoor>().OpenDoor(callback);
    }

    /// <summary>
    /// 显示英雄
    /// </summary>
    public void ShowHero()
    {
        if (!hero)
        {
            if (GameManager.Instance.mainHero)
            {
                hero = GameManager.Instance.mainHero.transform;
            }
        }

        UIFader.Instance.DoFadeIn(1.0f, 0.0f);
        // Only x and y are moved; the hero keeps its z, and the camera moves only on x.
        Vector3 heroPos = hero.position;
        heroPos.x = startOrTargetPos.position.x;
        heroPos.y = startOrTargetPos.position.y;
        hero.position = heroPos;

        Vector3 cameraPos = Camera.main.transform.position;
        cameraPos.x = startOrTargetPos.position.x;
        Camera.main.transform.position = cameraPos;
        GameManager.Instance.ShowSpawnEffect();
        hero.GetComponent<HeroControl>().ToggleMesh(true);
        hero.GetComponent<HeroControl>().DialogueEnd();

        StartCoroutine(DelayToInvoke.DelayToInvokeDo(()=> 
        {
            if (doorAni)
            {
                // A timeScale of -1 plays the door animation backwards.
                doorAni.timeScale = -1.0f;
                doorAni.state.SetAnimation(0, doorAniName.ToString(), false);
            }
        }, 2.0f));
    }
}
