/*
 * Moves the hero from a joystick found in the scene, lets dialogue events from Dialogues freeze
 * it, and each frame keeps it inside the camera's bounds and sorts its mesh by height. OnEnable
 * hooks the joystick's move and move-end events and the dialogue start and end events, and
 * OnDisable unhooks the same handlers. The public state flags are set by other components and
 * decide in OnMove whether input moves the hero or stops it. While moving, the body is
 * non-kinematic and the root BoxCollider2D is a trigger; OnMoveEnd reverses both and zeroes
 * velocity.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 英雄控制器
/// </summary>
[RequireComponent(typeof(HeroAnimation))]
[RequireComponent(typeof(Rigidbody2D))]
public class HeroControl : MonoBehaviour
{
    private Rigidbody2D rigidbody2d;         //主刚体

    private MeshRenderer heroMesh;
    private HeroAnimation heroAnim;
    private ETCJoystick moveStick;       //移动摇杆
    private Collider2D heroCollider;

    public bool isAttacking;            //是否正在攻击
    [HideInInspector]
    public bool canMoveWithAttacking;   //是否可以攻击状态下移动
    [HideInInspector]
    public bool isHitting;              //是否正在受击
    [HideInInspector]
    public bool isDie;                  //是否死亡
    public bool isUncontrolled;         //英雄行为不受控制
    [HideInInspector]
    public bool isInvincible;			//是否无敌中

    public bool isChangeState;

    public bool isFlying;             //是否正在飞行

    [HideInInspector]
    public bool isTalking;             //是否正在对话

    [Header("左右移动速度")]
    [SerializeField]                    //左右移动速度
    private float _horizontalMoveSpeed = 5f;

    [Header("上下移动速度")]
    [SerializeField]                    //上下移动速度
    private float _verticalMoveSpeed = 3f;


    /// <summary>
    /// 初始化
    /// </summary>
    private void Awake()
    {
        rigidbody2d = GetComponent<Rigidbody2D>();

        heroMesh = GetComponentInChildren<MeshRenderer>();
        heroAnim = GetComponent<HeroAnimation>();
        // Needs a child named "Collider" that has a Collider2D; if Find returns null, the
        // GetComponent call throws.
        heroCollider = transform.Find("Collider").GetComponent<Collider2D>();
    }

    /// <summary>
    /// 为英雄行动绑定摇杆，触摸事件
    /// </summary>
    private void OnEnable()
    {
        Dialogues.onDialogueStart += DialogueStart;
        Dialogues.onDialogueEnd += DialogueEnd;

        // Takes the first ETCJoystick in the scene. OnDisable removes the listeners from this same
        // instance, so the field must not change between the two calls.
        moveStick = FindObjectOfType<ETCJoystick>();
        moveStick.onMove.AddListener(OnMove);
        moveStick.onMoveEnd.AddListener(OnMoveEnd);
    }

    public void DialogueStart()
    {
        isTalking = true;
        // Kinematic stops physics from moving the body while talking, and isTalking also makes
        // OnMove zero the velocity and return.
        rigidbody2d.isKinematic = true;
        heroAnim.PlayAnim("stand", true);
    }

    public void DialogueEnd()
    {
        rigidbody2d.isKinematic = false;
        isTalking = false;
    }

    private void OnDisable()
    {
        Dialogues.onDialogueStart -= DialogueStart;
        Dialogues.onDialogueEnd -= DialogueEnd;

        moveStick.onMove.RemoveListener(OnMove);
        moveStick.onMoveEnd.RemoveListener(OnMoveEnd);
    }

    /// <summary>
    /// 移动摇杆移动英雄
    /// </summary>
    /// <param name="direction"></param>
    private void OnMove(Vector2 direction)
    {
        //移动(获取摇杆的移动方向并换算成角色的移动方向)

        rigidbody2d.isKinematic = false;
        GetComponent<BoxCollider2D>().isTrigger = true;

        // Normalizing makes speed independent of stick tilt: with the default speeds 5 and 3,
        // direction (0.6, 0.8) becomes velocity (3, 2.4).
        direction = direction.normalized;

        // Any busy flag blocks movement unless canMoveWithAttacking is set, in which case the hero
        // keeps moving but no walk animation is played.
        if (((isAttacking || isDie || isTalking) || (isFlying || isHitting)) && !canMoveWithAttacking)
        {
            rigidbody2d.velocity = Vector2.zero;
            return;
        }

        //跟随相机
        if (Mathf.Abs(direction.x) >= 0.999f)
        {
            // Only near-pure horizontal input moves the camera: (1, 0.02) normalizes to x ≈ 0.9998
            // and is sent, while (1, 1) gives x ≈ 0.707 and is not.
            Camera.main.GetComponent<CameraFollow>().followDeltaX = direction.x;
        }

        //没有在攻击才会改变动画状态
        if (!canMoveWithAttacking)
        {
            heroAnim.PlayAnim("walk", true);
        }

        //改变朝向
        if (direction.x < 0)
        {
            // Facing left is a 180° turn around y; an x of exactly 0 leaves the facing as it was.
            if (transform.eulerAngles.y != 180)
            {
                transform.eulerAngles = new Vector3(0, 180, 0);
            }

        }
        if (direction.x > 0)
        {
            if (transform.eulerAngles.y != 0)
            {
                transform.eulerAngles = Vector3.zero;
            }
        }
        //设置角色位置
        rigidbody2d.velocity = new Vector2(_horizontalMoveSpeed * direction.x, direction.y * _verticalMoveSpeed);
    }

    void Update()
    {
        //限定该物体的坐标在摄像机视角内
        KeepRoleInCameraView();

        SetHeroZorder();

    }

    /// <summary>
    /// 摇杆移动结束执行
    /// </summary>
    private void OnMoveEnd()
    {
        GetComponent<BoxCollider2D>().isTrigger = false;
        // 相机
        Camera.main.GetComponent<CameraFollow>().followDeltaX = 0;

        rigidbody2d.velocity = Vector2.zero;
        // Kinematic with zero velocity keeps the hero fixed until the next OnMove makes the body
        // dynamic again.
        rigidbody2d.isKinematic = true;

        // 播放idle行为
        if (!isAttacking && !isFlying && !isHitting && !isDie)
        {
            // Stand is skipped while attacking, flying, being hit or dead, so those states keep
            // their current animation.
            heroAnim.PlayAnim("stand", true);
        }
    }

    /// <summary>
    /// 限定英雄的坐标在摄像机视角内
    /// </summary>
    private void KeepRoleInCameraView()
    {
        Vector2 pos = Camera.main.WorldToScreenPoint(transform.position);

        // A screen y below 10 pixels moves the hero back to 10 pixels above the bottom edge. The z
        // passed is the hero's z distance from the camera, so the point maps back onto the hero's
        // plane.
        if (pos.y - 10 < 0)
        {
            //屏幕左下角是（0,0）; 右上角是(Screen.width,Screen.height)
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, 10, transform.position.z - Camera.main.transform.position.z));
        }

        //限定x坐标的范围位于摄像机聚焦范围
        Vector3 temp = transform.position;

        // After the screen check, x is clamped between CameraFollow's left and right positions,
        // keeping the hero in the span the camera covers.
        temp.x = Mathf.Clamp(temp.x, Camera.main.GetComponent<CameraFollow>().CameraLeftPos.x, Camera.main.GetComponent<CameraFollow>().CameraRightPos.x);

        //限定y轴的移动范围
        if (Camera.main.GetComponent<CameraFollow>().limitPosY)
        {
          // y is capped only from above, and only when limitPosY is assigned.
          float maxY = Camera.main.GetComponent<CameraFollow>().limitPosY.position.y;
          temp.y = Mathf.Min(temp.y, maxY);
        }
        //是最后重设其坐标
        transform.position = temp;
    }

    /// <summary>
    /// 用于设置英雄应该所处的Sorting Order 通过所处的y坐标乘以-10映射到整形
    /// </summary>
    private void SetHeroZorder()
    {
        // Lower y draws in front: y = 1.26 gives -12.6, rounded to -13, while y = -0.5 gives 5.
        heroMesh.sortingOrder = Mathf.RoundToInt(-transform.position.y * 10);
    }


    /// <summary>
    /// 开关英雄碰撞(用于英雄死亡且播放死亡动画后没有碰撞)
    /// </summary>
    /// <param name="isOn"></param>
    public void ToggleCollider(bool isOn)
    {
        if (heroCollider)
        {
            heroCollider.enabled = isOn;
        }
    }

    /// <summary>
    /// 开关英雄网格
    /// </summary>
    /// <param name="isOn"></param>
    public void ToggleMesh(bool isOn)
    {
        if (heroMesh)
        {
            heroMesh.enabled = isOn;
        }

        // The shadow is an optional child named "shadow" and is looked up by name on each call.
        if (transform.Find("shadow"))
        {
            transform.Find("shadow").gameObject.SetActive(isOn);
        }
    }

}
