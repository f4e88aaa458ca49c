/*
 * Plays a Spine appearance-then-vanish sequence each time the object is enabled: the completion
 * callback starts the second animation four seconds after the first ends, and the end of the
 * second destroys the object.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class AppearanceGoods : MonoBehaviour
{
    SkeletonAnimation ani;
    private void Awake()
    {
        ani = GetComponent<SkeletonAnimation>();
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a re-enabled object from receiving
        // each completion twice.
        ani.state.Complete += AniComplete;

        StartCoroutine(PlayAni("chuxian", 0));
    }

    private void OnDisable()
    {
        ani.state.Complete -= AniComplete;
    }

    void AniComplete(TrackEntry trackEntry)
    {
        //播放完成回调
        switch (trackEntry.animation.name)
        {
            case "chuxian":
                //播放消失动画
                StartCoroutine(PlayAni("xiaoshi", 4f));
                break;

            case "xiaoshi":
                Destroy(gameObject);
                break;

            default:
                break;
        }
    }

    private IEnumerator PlayAni(string aniName, float delay)
    {
        yield return new WaitForSeconds(delay);
        ani.state.SetAnimation(0, aniName, false);
    }
}
