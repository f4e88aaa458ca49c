/*
 * Drives a Spine marker that appears two units above the object tagged mainHero, plays chuxian
 * then zhuandong, and follows that hero until a delayed callback plays yujing. Awake caches the
 * animation and hero, OnEnable restarts the sequence, and the Complete handler advances it.
 */
using Spine;
using Spine.Unity;
using UnityEngine;


public class EnemyAim : MonoBehaviour
{

    public float delay = 1f;
    public float speed = 1f;

    SkeletonAnimation ani;
    Transform target;
    bool needFollow;

    void Awake()
    {
        ani = GetComponent<SkeletonAnimation>();
        target = GameObject.FindGameObjectWithTag("mainHero").transform;
    }

    void Start()
    {
        // Subscribing in Start rather than OnEnable adds the handler once, so re-enabling the
        // object does not chain it twice.
        ani.state.Complete += AnimationComplete;
    }

    void OnEnable()
    {
        if (ani != null && ani.state != null)
            ani.state.SetAnimation(0, "chuxian", false);
        if (target != null)
            transform.position = new Vector3(target.position.x, target.position.y + 2, target.position.z);
    }

    void AnimationComplete(TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "chuxian":
                ani.state.SetAnimation(0, "zhuandong", false);
                break;
            case "zhuandong":
                needFollow = true;
                // needFollow stays true until the callback passed with delay runs, which stops
                // following and plays yujing.
                StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
                {
                    needFollow = false;
                    ani.state.SetAnimation(0, "yujing", false);
                }, delay));
                break;
            case "yujing":
                break;
        }
    }


    void FixedUpdate()
    {
        // Time.deltaTime inside FixedUpdate returns the fixed step, so speed is in units per
        // second.
        if (needFollow)
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.position.x, target.position.y + 2, target.position.z), speed * Time.deltaTime);
    }
}
