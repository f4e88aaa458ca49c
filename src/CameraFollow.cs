/*
 * Moves the camera toward a follow target each physics step, clamped horizontally between two x
 * bounds and floored at y 0. On top of that it offers effects: DOTween shakes, a black overlay
 * timed in scaled time, a slow-motion window timed in real time, a boss-kill effect and a focus
 * pan. The target defaults to the object tagged mainHero and falls back to it whenever the current
 * target is missing or inactive. CamFocus clears needFollowTarget so FixedUpdate stops writing the
 * position while its tweens run, and sets it again when they finish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [Header("相机跟随目标")] public GameObject followTarget;
    public AnimationCurve camShakeCurve;

    [Header("相机左侧固定位置")]
    public float LeftClampX;

    [Header("相机右侧侧固定位置")]
    public float RightClampX;

    [Header("相机跟随主角速度")]
    public float followSpeed = 5f;

    [Header("相机跟随其他速度")]
    public float followOtherSpeed = 1f;

    [Header("相机跟随焦点的x轴偏移系数")]
    public float offsetRatio;

    [Header("是否允许回退")]
    public bool allowBacktrack = true;

    [Header("相机上下跟随的偏移值")]
    public float followDeltaY = 1.5f;

    /// <summary>
    /// Raw horizontal lead. The property returns it scaled by offsetRatio, for example 2 times 0.5
    /// gives 1.
    /// </summary>
    private float _followDeltaX;

    public float followDeltaX
    {
        get { return _followDeltaX * offsetRatio; }
        set { _followDeltaX = value; }
    }

    [HideInInspector]
    public Transform limitPosY;

    private void Start()
    {
        SetPlayerAsTarget();
    }

    /// <summary>
    /// 相机左侧点
    /// </summary>
    /// <returns></returns>
    public Vector3 CameraLeftPos
    {
        get
        {
            // Converts the left bound to screen space, moves half a screen width left and converts
            // back. The result is the world position of the left screen edge when the camera
            // centre sits at LeftClampX.
            Vector3 leftPos = new Vector3(LeftClampX, transform.position.y, transform.position.z);
            Vector3 worldToScreenPointLeft = Camera.main.WorldToScreenPoint(leftPos);
            worldToScreenPointLeft.x -= Screen.width / 2f;
            worldToScreenPointLeft = Camera.main.ScreenToWorldPoint(worldToScreenPointLeft);
            return worldToScreenPointLeft;
        }
    }

    /// <summary>
    /// 相机右侧点
    /// </summary>
    /// <returns></returns>
    public Vector3 CameraRightPos
    {
        get
        {
            Vector3 rightPos = new Vector3(RightClampX, transform.position.y, transform.position.z);
            Vector3 worldToScreenPointRight = Camera.main.WorldToScreenPoint(rightPos);
            worldToScreenPointRight.x += Screen.width / 2f;
            worldToScreenPointRight = Camera.main.ScreenToWorldPoint(worldToScreenPointRight);
            return worldToScreenPointRight;
        }
    }

    /// <summary>
    /// 恢复摄像头
    /// </summary>
    public void ResumeCamera()
    {
        // Clearing the target makes the next FixedUpdate fall back to the object tagged mainHero.
        followTarget = null;
    }

    public void StartSlowMotionDelay(float duration, float delay = 0f)
    {
        StartCoroutine(SlowMotionRoutine(duration, delay));
    }

    private IEnumerator SlowMotionRoutine(float duration, float delay)
    {
        // Real time is needed because the scaled clock would itself be slowed by the time scale
        // being set here.
        yield return new WaitForSecondsRealtime(delay);  // 用 realtime，而不是 scaled

        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < startTime + duration)
        {
            // Reapplied every frame for the whole window, for example 0.08 for 0.5 real seconds.
            // Afterwards the scale is reset to 1, not to whatever it was before.
            Time.timeScale = slowMotionTimeScale;
            yield return null;
        }

        Time.timeScale = 1;
    }
    [Header("boss被击杀的屏幕特效")]
    public GameObject bossKilledEffect;
    /// <summary>
    /// boss被击杀后屏幕特效
    /// </summary>
    public void ShowBossKilledEffect()
    {
        if (!bossKilledEffect)
        {
            return;
        }
        bossKilledEffect.gameObject.SetActive(true);
        // Hides the effect again through DelayToInvoke with a delay argument of 2.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { bossKilledEffect.gameObject.SetActive(false); }, 2));
    }

    #region 

    /// <summary>
    /// Vertical offset added both to the follow target's height and again directly to the position
    /// after the lerp.
    /// </summary>
    private float additionalOffset;

    private float speed;

    /// <summary>
    /// 跟随玩家的位置
    /// </summary>
    private void FixedUpdate()
    {
        // Searches each physics step until an object tagged LimitPosY exists, then keeps the
        // cached transform.
        if (!limitPosY && GameObject.FindGameObjectWithTag("LimitPosY"))
        {
            limitPosY = GameObject.FindGameObjectWithTag("LimitPosY").transform;
        }

        if (!needFollowTarget)
        {
            return;
        }

        if (followTarget == null || !followTarget.activeSelf)
        {
            SetPlayerAsTarget();
        }
        else
        {
            if (followTarget.tag != "mainHero")
            {
                speed = followOtherSpeed;
            }
            else
            {
                speed = followSpeed;
            }
            float targetXPos = followTarget.transform.position.x + followDeltaX;
            float targetYPos = followTarget.transform.position.y + additionalOffset;
            // FixedUpdate's deltaTime is the fixed step, so the lerp closes a fixed share of the
            // gap each step, for example 0.02 times 5 gives 10 percent. Because min can exceed max
            // here, Unity's Clamp turns a negative height into 0 and leaves positive heights
            // unchanged.
            transform.position = Vector3.Lerp(transform.position, new Vector3(
                Mathf.Clamp(targetXPos, LeftClampX, RightClampX),
                Mathf.Clamp(targetYPos + followDeltaY, 0, targetYPos + followDeltaY),
                transform.position.z), Time.deltaTime * speed);
            transform.position += Vector3.up * additionalOffset;
            // Ratchets the left bound up to the target as it advances, no further than the right
            // bound. For example, LeftClampX 0 and target x 3 makes the bound 3, so the view cannot
            // move back left.
            if (!allowBacktrack && targetXPos > LeftClampX && LeftClampX < RightClampX)
            {
                LeftClampX = Mathf.Min(targetXPos, RightClampX);
            }
        }
    }

    private bool needFollowTarget = true;

    #endregion

    /// <summary>
    /// 设置左侧固定x轴坐标
    /// </summary>
    /// <param name="x"></param>
    public void SetLeftClampX(float x)
    {
        LeftClampX = x;
    }

    /// <summary>
    /// 设置右侧侧固定x轴坐标
    /// </summary>
    /// <param name="x"></param>
    public void SetRightClampX(float x)
    {
        RightClampX = x;
    }

    private void SetPlayerAsTarget()
    {
        followTarget = GameObject.FindGameObjectWithTag("mainHero");
    }

    /// <summary>
    /// 设置跟随对象
    /// </summary>
    /// <param name="target"></param>
    public void SetOthersAsTarget(GameObject target)
    {
        followTarget = target;
    }

    [Header("慢动作时的timeScale")]
    public float slowMotionTimeScale = 0.08f;

    public void CamShake(float shakeDur, float shakeForce, float shakeDelay = 0f)
    {
        Camera camera = GetComponent<Camera>();
        // Shake strength is scaled per axis, so a force of 2 gives 1 horizontally and 2
        // vertically, with 10 vibrations eased by camShakeCurve.
        camera.DOShakePosition(shakeDur, new Vector3(0.5f, 1, 0) * shakeForce, 10).SetEase(camShakeCurve)
            .SetDelay(shakeDelay);
        // Shakes the child camera named EnviromentCamera alongside the main one, with full
        // strength kept to the end because fadeOut is off.
        var enviroCamera = transform.Find("EnviromentCamera");
        enviroCamera.DOShakePosition(shakeDur, new Vector3(0.5f, 0.8f, 0) * shakeForce, 10,fadeOut:false).SetEase(camShakeCurve)
            .SetDelay(shakeDelay);
    }

    IEnumerator DoCamShake(float speed, float intensity, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        float t = 0;
        float dampValue = 1;
        additionalOffset = 0;
        while (t < 1)
        {
            additionalOffset = Mathf.Sin(t * speed) * intensity * dampValue;
            print("additionalOffset" + additionalOffset);
            dampValue = MathUtilities.Sinerp(1, 0, t);
            t += (Time.deltaTime / duration);
            yield return null;
        }

        additionalOffset = 0;
    }

    [Header("屏幕变黑的遮罩")]
    public GameObject black;

    public void CamBlack(float dur)
    {
        black.SetActive(true);
        // Fades the overlay's material alpha to 0.8 over 0.1 seconds.
        black.GetComponent<SpriteRenderer>().material.DOFade(0.8f, 0.1f);
        StartCoroutine(CloseBlack(dur));
    }

    IEnumerator CloseBlack(float dur)
    {
        // Scaled wait, so slow motion stretches how long the overlay stays dark.
        yield return new WaitForSeconds(dur);
        black.GetComponent<SpriteRenderer>().material.DOFade(0, 0.3f).OnComplete(() => { black.SetActive(false); });
    }

    /// <summary>
    /// 摄像机自动聚焦
    /// </summary>
    /// <param name="direction">摄像机聚焦方向</param>
    /// <param name="distance">摄像机聚焦距离</param>
    /// <param name="speed">移动速度</param>
    /// <param name="delay">聚焦延迟</param>
    /// <param name="dur">返回延迟</param>
    public void CamFocus(float direction, float distance, float speed, float delay, float dur, float focusDegree = 0.2f)
    {
        needFollowTarget = false;
        // The pan target is measured from the follow target's current x, so followTarget must be
        // set before this is called. It is then clamped to the same bounds used in FixedUpdate.
        float targetXPos = followTarget.transform.position.x + distance * direction;
        transform.DOMoveX(Mathf.Clamp(targetXPos, LeftClampX, RightClampX),
            distance / speed).
            SetDelay(delay).OnComplete(() =>
            {
                // The destination is the camera's x when the first tween completes, so this tween
                // holds the camera in place for dur plus distance divided by speed seconds before
                // following resumes.
                transform.DOMoveX(transform.position.x,
                    distance / speed).
                    SetDelay(dur).OnComplete(() =>
                    {
                        needFollowTarget = true;
                    });
            });
    }
}
