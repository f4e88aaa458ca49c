/*
 * Drives one hero's combat: it turns UI buttons or keys into a normal-attack combo, three
 * MP-costed skills, a dragon summon and a transformation, runs cooldown, buff and shield timers,
 * and applies incoming damage through defence, shield and death. Awake caches sibling components
 * and the active ETCButtons in the scene. OnEnable binds those buttons and their cooldown widgets,
 * then subscribes to HealthSystem's static HP/MP/energy events, filtered to this GameObject.
 * OnDown checks HeroControl flags before routing, and ReleaseSkills spends MP, plays the
 * animation, hands the skill to SkillManager and schedules AttackComplete to clear the attack
 * flags. Buffs, transformation and dragon cooldown are coroutines that add to the shared bonus
 * fields and remove their share when they finish.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(HeroAnimation))]
[RequireComponent(typeof(SkillManager))]
[RequireComponent(typeof(HealthSystem))]
public class HeroCombat : MonoBehaviour {
    #region 事件
    /// <summary>
    /// Shared signature for the static counters raised by OnDown and GenerateDragon; being static,
    /// subscribers hear every HeroCombat instance.
    /// </summary>
    public delegate void OnSkillCount();
    public static event OnSkillCount onNormalAttackCount;
    public static event OnSkillCount onComboAttackCount;
    public static event OnSkillCount onSkill1Count;
    public static event OnSkillCount onSkill2Count;
    public static event OnSkillCount onSkill3Count;
    public static event OnSkillCount onDragonSkillCount;
    public delegate void OnDieEvent();
    /// <summary>
    /// Raised from RemoveHero after the death blink; with subscribers the hero is destroyed,
    /// without them GameManager.ChangeHero runs instead.
    /// </summary>
    public static event OnDieEvent onDieEvent;
    public delegate void OnHurtEvent();
    /// <summary>
    /// Raised on each hit that passes the invincible and dead checks, before defence reduces the
    /// damage.
    /// </summary>
    public static event OnHurtEvent onHurtEvent;
    #endregion

    [Header("普攻技能1")]
    public SkillInfo attack1;
    [Header("普攻技能2")]
    public SkillInfo attack2;
    [Header("普攻技能3")]
    public SkillInfo attack3;
    [Header("1技能")]
    public SkillInfo skill1;
    [Header("2技能")]
    public SkillInfo skill2;
    [Header("3技能")]
    public SkillInfo skill3;
    [Header("平A间隔")]
    public float normalAttackInterval=.5f;
    /// <summary>
    /// Gate for normal attacks: each accepted normal attack clears it, and NormalAttackCD or
    /// RefreshSkills sets it again.
    /// </summary>
    public bool allowAttack = true;
    /// <summary>
    /// Cleared on summon and restored by DragonCountDown or RefreshSkills, so at most one summon
    /// per cooldown.
    /// </summary>
    private bool allowDragonSkill = true;
    [Header("攻击力加成")]
    public float attackAddition;
    [Header("防御力加成")]
    public float defenceAddition;
    [Header("暴击率加成")]
    public float critAddtion;
    /// <summary>
    /// Combo decay counter: Update lowers it once every 50 frames and zeroes attackCount when it
    /// reaches 0, and each normal attack sets it back to 5. It counts frames, so at 60 fps the
    /// combo lapses after about 4 seconds.
    /// </summary>
    public int countDownTime = 5;
    [Header("连击重置时间")]
    public float comboResetTime = 5;
    /// <summary>
    /// Shield points; HeroHurt takes damage from them before health, and ShieldTimer drains them.
    /// </summary>
    private int shieldCount = 0;
    /// <summary>
    /// Full dragon cooldown captured at summon, used as the denominator of the dragon button fill.
    /// </summary>
    private float dragonSkillCD;

    #region 私有变量
    /// <summary>
    /// Each button's GameObject name decides its role in UpdateSkillBtns.
    /// </summary>
    private ETCButton[] skillBtns;
    private HealthSystem healthSystem;
    private SkillManager skillManager;
    private HeroAnimation heroAnimation;
    #endregion

    #region 公共变量
    public HeroControl heroControl;
    #endregion

    #region UI相关
    private Text skill1CdText;
    private Text skill2CdText;
    private Text skill3CdText;
    private Image skill1CdPic;
    private Image skill2CdPic;
    private Image skill3CdPic;
    private Image skill1Mask;
    private Image skill2Mask;
    private Image skill3Mask;
    private Text dragonCDText;
    private Image dragonCDPic;
    private Text powerCDText;
    private Image powerCDPic;
    #endregion
    #region buff相关
    /// <summary>
    /// A non-null handle means that buff is running, so a renewal stops it first.
    /// </summary>
    private Coroutine attackBuffCoroutine;
    private Coroutine defenceBuffCoroutine;
    private Coroutine critBuffCoroutine;
    private Coroutine shieldCoroutine;
    #endregion

    #region 技能相关
    /// <summary>
    /// Combo position: 1 plays attack1, 2 attack2, 3 attack3, and a fourth press runs the skill
    /// chain and returns to 0.
    /// </summary>
    public int attackCount;
    /// <summary>
    /// Scale saved before transformation and restored when TransformationCountDown ends.
    /// </summary>
    private Vector3 lastScale;
    #endregion


    private void Awake() {
        skillManager = GetComponent<SkillManager>();
        heroAnimation = GetComponent<HeroAnimation>();
        heroControl = GetComponent<HeroControl>();
        healthSystem = GetComponent<HealthSystem>();
        // Runs once, so only buttons active at Awake are found and wired.
        skillBtns = FindObjectsOfType<ETCButton>();
    }

    private void Init() {
        // UpdateSkillBtns must run before RefreshSkills so the dragon and power widgets it resets
        // already exist.
        UpdateSkillBtns();
        RefreshSkills();
        UpdateHeroEnergyGrid();
        // HP is pushed as a fraction: 1f / MaxHp * CurrentHp, e.g. 300 of 1200 gives 0.25.
        OnHpChange(1f / healthSystem.MaxHp * healthSystem.CurrentHp, gameObject);
        OnMpChange(healthSystem.CurrentMp, healthSystem.MaxMp, gameObject);
        OnEnergyChange(healthSystem.CurrentEnergy, healthSystem.MaxEnergy, gameObject);
    }

    /// <summary>
    /// Shows the first gridNum energy slots and hides the rest; e.g. gridNum 3 with 5 slots shows
    /// indices 0 to 2.
    /// </summary>
    private void UpdateHeroEnergyGrid() {
        int gridNum = UserManager.Instance.userData.heroes[GameManager.Instance.firstHeroName].energyGridNum;
        for (int i = 0; i < GamingPanel.instance.energys.Length; i++) {
            GamingPanel.instance.energys[i].gameObject.SetActive(
                i < gridNum
                );
        }
    }


    private void OnEnable() {
        // Init pushes the current values first, since the subscriptions below only react to later
        // changes.
        Init();
        HealthSystem.onHpChange += OnHpChange;
        HealthSystem.onEnergyChange += OnEnergyChange;
        HealthSystem.onMpChange += OnMpChange;
    }

    private void OnDisable() {
        HealthSystem.onHpChange -= OnHpChange;
        HealthSystem.onEnergyChange -= OnEnergyChange;
        HealthSystem.onMpChange -= OnMpChange;
        // Pairs with the AddListener in UpdateSkillBtns, which runs on every OnEnable, so
        // re-enabling does not stack listeners.
        foreach (var item in skillBtns) {
            item.onDown.RemoveListener(OnDown);
        }
    }

    private void Update() {
        // While a skill is not cooling its text and fill are blanked each frame; while cooling,
        // Skill1CD/2CD/3CD write the live values.
        if (skill1CdText != null && !skill1.isCoding) {
            skill1CdText.text = string.Empty;
            skill1CdPic.fillAmount = 0;
        }
        if (skill2CdText != null && !skill2.isCoding) {
            skill2CdText.text = string.Empty;
            skill2CdPic.fillAmount = 0;
        }
        if (skill3CdText != null && !skill3.isCoding) {
            skill3CdText.text = string.Empty;
            skill3CdPic.fillAmount = 0;
        }
        // Combo timer step described on countDownTime.
        if (Time.frameCount % 50 == 0 && countDownTime > 0) {
            countDownTime--;
            if (countDownTime <= 0 ) {
                attackCount = 0;
            }
        }
        #region PC端代码
        //平A
        if (Input.GetKeyDown(KeyCode.JoystickButton0)) {
            // The else-if chain handles one key per frame; the first match in this order wins.
            OnDown("normalAttack");
        }
        //1技能
        else if (Input.GetKeyDown(KeyCode.K)) {
            OnDown("skill1");
        }
        //2技能
        else if (Input.GetKeyDown(KeyCode.L)) {
            OnDown("skill2");
        }
        //3技能
        else if (Input.GetKeyDown(KeyCode.U)) {
            OnDown("skill3");
        }
        //龙技能
        else if (Input.GetKeyDown(KeyCode.I)) {
            OnDown("dragonSkill");
        }
        //大招
        else if (Input.GetKeyDown(KeyCode.P)) {
            OnDown("powerSkill");
        }
        #endregion
    }

    #region 按钮UI相关
    /// <summary>
    /// Wires every found button to OnDown and caches its widgets. Skill, dragon and power buttons
    /// need children named "cd" (and "cdMask" for skills), or GetComponent is called on null and
    /// throws.
    /// </summary>
    private void UpdateSkillBtns() {
        foreach (var item in skillBtns) {
            item.onDown.AddListener(OnDown);
            switch (item.name) {
                case "normalAttack":
                    if (attack1 != null) {
                        UpdateButtonIcon(new Image[] { item.GetComponent<Image>() }, attack1.icon);
                    }
                    break;
                case "skill1":
                    skill1CdText = item.GetComponentInChildren<Text>();
                    skill1CdPic = item.transform.Find("cd").GetComponent<Image>();
                    skill1Mask = item.transform.Find("cdMask").GetComponent<Image>();
                    if (skill1 != null) {
                        UpdateButtonIcon(new Image[] { item.GetComponent<Image>(), skill1CdPic, skill1Mask }, skill1.icon);
                    }
                    break;
                case "skill2":
                    skill2CdText = item.GetComponentInChildren<Text>();
                    skill2CdPic = item.transform.Find("cd").GetComponent<Image>();
                    skill2Mask = item.transform.Find("cdMask").GetComponent<Image>();
                    if (skill2 != null) {
                        UpdateButtonIcon(new Image[] { item.GetComponent<Image>(), skill2CdPic, skill2Mask }, skill2.icon);
                    }
                    break;
                case "skill3":
                    skill3CdText = item.GetComponentInChildren<Text>();
                    skill3CdPic = item.transform.Find("cd").GetComponent<Image>();
                    skill3Mask = item.transform.Find("cdMask").GetComponent<Image>();
                    if (skill3 != null) {
                        UpdateButtonIcon(new Image[] { item.GetComponent<Image>(), skill3CdPic, skill3Mask }, skill3.icon);
                    }
                    break;
                case "dragonSkill":
                    // Shown only when the user owns the dragon skill; the icon is indexed by
                    // userData.dragonSkill, the same value GenerateDragon switches on.
                    item.gameObject.SetActive(UserManager.Instance.userData.hasDragonSkill);
                    dragonCDPic = item.transform.Find("cd").GetComponent<Image>();
                    dragonCDText = item.GetComponentInChildren<Text>();
                    int skillIndex = UserManager.Instance.userData.dragonSkill;
                    UpdateButtonIcon(new Image[] { item.GetComponent<Image>(), dragonCDPic }, UserManager.Instance.DragonSkillIcons[skillIndex]);
                    break;
                case "powerSkill":
                    item.gameObject.SetActive(UserManager.Instance.userData.hasPowerSkill);
                    powerCDPic = item.transform.Find("cd").GetComponent<Image>();
                    powerCDText = item.GetComponentInChildren<Text>();
                    // The power button shows the first hero's skill icon at index 3.
                    UpdateButtonIcon(new Image[] { item.GetComponent<Image>(), powerCDPic }, UserManager.Instance.heroesSprite[GameManager.Instance.firstHeroName].skillsIcon[3]);
                    break;
                default:
                    break;
            }
        }
    }

    private void UpdateButtonIcon(Image[] icons, Sprite sprite) {
        for (int i = 0; i < icons.Length; i++) {
            // overrideSprite replaces what the Image shows without changing its assigned sprite.
            icons[i].overrideSprite = sprite;
        }
    }
    /// <summary>
    /// 刷新技能状态（切换角色时）
    /// </summary>
    public void RefreshSkills() {
        // Only flags and widgets are reset: all three skills lose isCoding and both attack gates
        // reopen; running coroutines keep going.
        if (skill1 != null)
            skill1.isCoding = false;
        if (skill2 != null)
            skill2.isCoding = false;
        if (skill3 != null)
            skill3.isCoding = false;
        if (dragonCDPic != null)
            dragonCDPic.fillAmount = 0;
        if (dragonCDText != null)
            dragonCDText.text = string.Empty;
        if (powerCDPic != null)
            powerCDPic.fillAmount = 0;
        if (powerCDText != null)
            powerCDText.text = string.Empty;
        allowAttack = true;
        allowDragonSkill = true;
    }

    /// <summary>
    /// Heals a share of MaxHp raised by the dragon effect, truncated: MaxHp 1000, percentage 0.2,
    /// effect 0.5 gives (int)(1000 × 0.2 × 1.5) = 300.
    /// </summary>
    internal void AddHp(float percentage) {
        int maxHp = healthSystem.MaxHp;
        float effect = UserManager.Instance.userData.fieryDragon.dragonAddHpEffect;
        healthSystem.AddHealth((int)(maxHp * percentage * (1f + effect)));
    }
    /// <summary>
    /// Same formula as AddHp for MP: MaxMp 200, percentage 0.1, effect 0 gives 20.
    /// </summary>
    internal void AddMp(float percentage) {
        float maxMp = healthSystem.MaxMp;
        float effect = UserManager.Instance.userData.fieryDragon.dragonAddMpEffect;
        healthSystem.AddMp((int)(maxMp * percentage * (1 + effect)));
    }
    /// <summary>
    /// On renewal the incoming data is subtracted and the old timer stopped before data is added
    /// again, so renewing with the same value keeps one copy of the bonus and restarts the
    /// duration.
    /// </summary>
    internal void AddAttack(float data, float dur) {
        if (attackBuffCoroutine != null) {
            attackAddition -= data;
            StopCoroutine(attackBuffCoroutine);
        }
        attackAddition += data;
        GamingPanel.instance.attackBuff.gameObject.SetActive(true);
        // The callback removes the bonus, clears the handle and hides the icon; it runs only when
        // the timer finishes, not when a renewal stops it.
        attackBuffCoroutine = StartCoroutine(BuffCountDown(dur, () => {
            attackAddition -= data;
            attackBuffCoroutine = null;
            GamingPanel.instance.attackBuff.gameObject.SetActive(false);
        }, GamingPanel.instance.attackBuff.Find("cd_pic").GetComponent<Image>(),
            GamingPanel.instance.attackBuff.GetComponentInChildren<Text>()));
    }

    internal void AddDefence(float data, float dur) {
        if (defenceBuffCoroutine != null) {
            defenceAddition -= data;
            StopCoroutine(defenceBuffCoroutine);
        }
        defenceAddition += data;
        GamingPanel.instance.defenceBuff.gameObject.SetActive(true);
        defenceBuffCoroutine = StartCoroutine(BuffCountDown(dur, () => {
            defenceAddition -= data;
            defenceBuffCoroutine = null;
            GamingPanel.instance.defenceBuff.gameObject.SetActive(false);
        }, GamingPanel.instance.defenceBuff.Find("cd_pic").GetComponent<Image>(),
            GamingPanel.instance.defenceBuff.GetComponentInChildren<Text>()));
    }

    /// <summary>
    /// Adds twice the current HP to the shield and restarts the timer, which scales its drain and
    /// fill to this new amount only; points left from an earlier shield stay in shieldCount.
    /// </summary>
    public void AddShield() {
        if(shieldCoroutine!=null) {
            StopCoroutine(shieldCoroutine);
        }
        shieldCount += healthSystem.CurrentHp * 2;
        shieldCoroutine = StartCoroutine(ShieldTimer(healthSystem.CurrentHp * 2));
    }

    /// <summary>
    /// Ticks once a second for up to 20 seconds, removing 10% of addCount (truncated) each tick;
    /// e.g. addCount 500 loses 50 per second and is gone after 10 ticks. It ends early once
    /// HeroHurt has drained shieldCount to 0.
    /// </summary>
    IEnumerator ShieldTimer(int addCount) {
        GamingPanel.instance.shieldBuff.gameObject.SetActive(true);
        float timer = 20;
        while (timer > 0 && shieldCount > 0) {
            yield return new WaitForSeconds(1);
            timer--;
            shieldCount -= (int)(addCount * .1f);
            // Fill is the remaining share of this shield: 300 of 500 gives 0.6.
            GamingPanel.instance.shieldBuff.Find("cd_pic").GetComponent<Image>().fillAmount = 1.0f / addCount * shieldCount;
            GamingPanel.instance.shieldBuff.GetComponentInChildren<Text>().text = shieldCount.ToString();
            GamingPanel.instance.shieldBuff.gameObject.SetActive(shieldCount>0&&timer>0);
        }
        GamingPanel.instance.shieldBuff.GetComponentInChildren<Text>().text = string.Empty;
        // Any points left when the 20 seconds expire are discarded.
        shieldCount = 0;
        shieldCoroutine = null;
    }

    internal void AddCrit(float data, float dur) {
        if (critBuffCoroutine != null) {
            critAddtion -= data;
            StopCoroutine(critBuffCoroutine);
        }
        critAddtion += data;
        GamingPanel.instance.critBuff.gameObject.SetActive(true);
        critBuffCoroutine = StartCoroutine(BuffCountDown(dur, () => {
            critAddtion -= data;
            critBuffCoroutine = null;
            GamingPanel.instance.critBuff.gameObject.SetActive(false);
        }, GamingPanel.instance.critBuff.Find("cd_pic").GetComponent<Image>(),
            GamingPanel.instance.critBuff.GetComponentInChildren<Text>()));
    }

    /// <summary>
    /// Steps about one frame at a time by waiting deltaTime and subtracting it, showing whole
    /// seconds rounded up and the remaining fraction, then runs action. E.g. dur 10 with 3.2 left
    /// shows "4" and fill 0.32.
    /// </summary>
    IEnumerator BuffCountDown(float dur, Action action, Image cdPic = null, Text skill1CdText = null) {
        float tempDur = dur;
        while (tempDur > 0) {
            yield return new WaitForSeconds(Time.deltaTime);
            tempDur -= Time.deltaTime;
            if (skill1CdText != null) {
                skill1CdText.text = tempDur > 0 ? Mathf.CeilToInt(tempDur) + string.Empty : string.Empty;
            }
            if (cdPic != null) {
                cdPic.fillAmount = 1f * tempDur / dur;
            }
        }
        action();
    }

    #endregion
    #region 释放技能
    /// <summary>
    /// Started for each accepted normal attack; WaitForSeconds uses scaled time, so the interval
    /// stretches when timeScale is lowered.
    /// </summary>
    public IEnumerator NormalAttackCD() {
        //等待平A间隔
        yield return new WaitForSeconds(normalAttackInterval);
        allowAttack = true;
    }

    /// <summary>
    /// 按键按下时
    /// </summary>
    /// <param name="s"></param>
    public void OnDown(string s) {
        //统一处理是否可以攻击
        if (GamingPanel.instance.firstHeroMp.value == 0) {
            // When the first hero's MP slider reads 0, the attacking flag is cleared here so the
            // check below does not reject the input.
            heroControl.isAttacking = false;
        }
        // All input is ignored while attacking or flying.
        if (heroControl.isAttacking || heroControl.isFlying) {
            return;
        }
        // Every case but "normalAttack" returns here; only normal attacks reach the combo logic
        // below.
        switch (s) {
            case "normalAttack":
                break;
            case "skill1":
                ReleaseSkills(skill1, Skill1CD);
                // The broadcast and counter fire even if ReleaseSkills refused the skill for MP,
                // cooldown or busy state.
                EventCenter.Broadcast("ReleaseSkills");
                if (onSkill1Count != null) {
                    onSkill1Count();
                }
                return;
            case "skill2":
                ReleaseSkills(skill2, Skill2CD);
                EventCenter.Broadcast("ReleaseSkills");
                if (onSkill2Count != null) {
                    onSkill2Count();
                }
                return;
            case "skill3":
                ReleaseSkills(skill3, Skill3CD);
                EventCenter.Broadcast("ReleaseSkills");
                if (onSkill3Count != null) {
                    onSkill3Count();
                }
                return;
            case "dragonSkill":
                GenerateDragon();
                return;
            case "powerSkill":
                Transformation();
                return;
            default:
                return;
        }
        // Normal attacks are also blocked while isHitting.
        if (heroControl.isHitting) {
            return;
        }
        //从第二个起才有cd
        if (!allowAttack) {
            return;
        }
        allowAttack = false;
        if (onNormalAttackCount != null) {
            onNormalAttackCount();
        }
        StartCoroutine(NormalAttackCD());
        // attackCount picks the step and countDownTime restarts the decay.
        attackCount++;
        countDownTime = 5;
        if (attackCount < 2) {
            ReleaseSkills(attack1, null);
        } else if (attackCount == 2) {
            ReleaseSkills(attack2, null);
        } else if (attackCount == 3) {
            ReleaseSkills(attack3, null);
            if (onComboAttackCount != null) {
                onComboAttackCount();
            }
        } else {
            // Finisher: if the MP slider is non-zero and MP strictly exceeds at least one skill's
            // cost, each affordable skill is tried in order, checking MP again each time. E.g. 100
            // MP with costs 30/40/50: skill1 leaves 70, skill2 leaves 30, skill3 is skipped.
            if (GamingPanel.instance.firstHeroMp.value != 0) {
                if (healthSystem.CurrentMp > skill1.mpExpend || healthSystem.CurrentMp > skill2.mpExpend || healthSystem.CurrentMp > skill3.mpExpend) {
                    if (healthSystem.CurrentMp > skill1.mpExpend) {
                        ReleaseSkills(skill1, Skill1CD);
                    }
                    if (healthSystem.CurrentMp > skill2.mpExpend) {
                        // Clears the flag the previous ReleaseSkills set, since ReleaseSkills
                        // returns early while isAttacking is true.
                        heroControl.isAttacking = false;
                        ReleaseSkills(skill2, Skill2CD);
                    }
                    if (healthSystem.CurrentMp > skill3.mpExpend) {
                        heroControl.isAttacking = false;
                        ReleaseSkills(skill3, Skill3CD);
                    }
                    // The flag is saved and cleared so GenerateDragon and Transformation are not
                    // blocked by it, then restored.
                    bool isAttacking = heroControl.isAttacking;
                    heroControl.isAttacking = false;
                    GenerateDragon();
                    Transformation();
                    heroControl.isAttacking = isAttacking;
                    attackCount = 0;
                    return;
                }
            }
            // Reached when the finisher could not fire; the combo still restarts.
            attackCount = 0;
        }
    }

    private void ResetCombo() {
        attackCount = 0;
    }

    /// <summary>
    /// Guard order matters: an MP shortfall plays the "SkillCantUse" sound even for a cooling
    /// skill, while null, cooling or busy returns silently.
    /// </summary>
    public void ReleaseSkills(SkillInfo skill, UnityAction<float> callback = null) {
        if (skill != null && healthSystem.CurrentMp < skill.mpExpend) {
            GlobalAudioPlayer.PlaySFX("SkillCantUse");
            return;
        }
        if (skill == null || skill.isCoding)
            return;
        if (heroControl.isAttacking) {
            return;
        }
        // Cancels every pending Invoke on this and on heroAnimation, so an earlier AttackComplete
        // cannot fire during this skill and end it early.
        CancelInvoke();
        heroAnimation.CancelInvoke();

        heroControl.isAttacking = true;
        heroControl.isUncontrolled = true;
        // While transformed skills cost no MP.
        if (!heroControl.isChangeState) {
            if (healthSystem.CurrentMp < skill.mpExpend) {
                GlobalAudioPlayer.PlaySFX("SkillCantUse");
                return;
            }
            healthSystem.SubstractMp(skill.mpExpend);
        }

        if (skill.canMoveWithAttacking) {
            heroControl.canMoveWithAttacking = true;
        }
        heroAnimation.PlayAnim(skill.skillAniName);
        // callback (Skill1CD and the like) is passed to SkillManager, which reports the remaining
        // cooldown through it.
        skillManager.ReleaseSkills(skill, callback);

        // AttackComplete clears the attack lock after the skill's attckCompleteTime seconds.
        Invoke("AttackComplete", skill.attckCompleteTime);
    }

    /// <summary>
    /// Ends the lock ReleaseSkills set, also clearing isInvincible and canMoveWithAttacking.
    /// </summary>
    private void AttackComplete() {
        heroControl.isAttacking = false;
        heroControl.isUncontrolled = false;
        heroControl.isInvincible = false;
        heroControl.canMoveWithAttacking = false;
    }

    /// <summary>
    /// Blocked while attacking or cooling. userData.dragonSkill 0, 1 or 2 picks the prefab; any
    /// other value spawns nothing, yet the cooldown still starts.
    /// </summary>
    public void GenerateDragon() {
        if (heroControl.isAttacking) {
            return;
        }
        if (!allowDragonSkill) {
            return;
        }
        EventCenter.Broadcast("CallDragon");
        allowDragonSkill = false;
        switch (UserManager.Instance.userData.dragonSkill) {
            case 0:
                GameObject smallDragon = Instantiate(UserManager.Instance.smallDragonPrefab);
                smallDragon.transform.eulerAngles = transform.eulerAngles;
                // Parenting to the main camera keeps the dragon fixed relative to the view; its
                // world rotation survives the reparent.
                smallDragon.transform.SetParent(Camera.main.transform);
                // Placed beside the view by the copied yaw: a hero yaw of 180 gives local x 10, a
                // yaw of 0 gives -10.
                smallDragon.transform.localPosition = new Vector3(smallDragon.transform.eulerAngles.y != 0 ? 10 : -10, 2.5f, smallDragon.transform.localPosition.z);
                break;
            case 1:
                GameObject middleDragon = Instantiate(UserManager.Instance.middleDragonPrefab);
                middleDragon.transform.eulerAngles = transform.eulerAngles;
                middleDragon.transform.SetParent(Camera.main.transform);
                middleDragon.transform.localPosition = new Vector3(middleDragon.transform.eulerAngles.y != 0 ? 12 : -12, 1.8f, middleDragon.transform.localPosition.z);
                break;
            case 2:
                GameObject bigDragon = Instantiate(UserManager.Instance.bigDragonPrefab);
                bigDragon.transform.eulerAngles = transform.eulerAngles;
                bigDragon.transform.SetParent(Camera.main.transform);
                // The big dragon's local y uses the hero's world y instead of a fixed height.
                bigDragon.transform.localPosition = new Vector3(bigDragon.transform.eulerAngles.y != 0 ? 15 : -15, transform.position.y, bigDragon.transform.localPosition.z);
                break;
        }
        if (onDragonSkillCount != null) {
            onDragonSkillCount();
        }
        dragonSkillCD = UserManager.Instance.userData.fieryDragon.dragonSkillCD;
        StartCoroutine(DragonCountDown(dragonSkillCD));
    }

    /// <summary>
    /// Same stepping as BuffCountDown; dragonCDText and dragonCDPic must have been found on the
    /// dragon button, or the first step throws.
    /// </summary>
    private IEnumerator DragonCountDown(float cd) {
        while (cd > 0) {
            yield return new WaitForSeconds(Time.deltaTime);
            cd -= Time.deltaTime;
            dragonCDText.text = cd > 0 ? Mathf.CeilToInt(cd) + string.Empty : string.Empty;
            dragonCDPic.fillAmount = 1f * cd / dragonSkillCD;
        }
        allowDragonSkill = true;
    }

    /// <summary>
    /// Ignored once isCoding is false, e.g. after RefreshSkills. cd 2.3 with skill1.cd 8 shows "3"
    /// and fill 0.2875.
    /// </summary>
    public void Skill1CD(float cd) {
        if (!skill1.isCoding) {
            return;
        }
        if (skill1CdText != null) {
            skill1CdText.text = cd > 0 ? Mathf.CeilToInt(cd) + string.Empty : string.Empty;
        }
        if (skill1CdPic != null) {
            skill1CdPic.fillAmount = 1f * cd / skill1.cd;
        }
    }

    /// <summary>
    /// Same as Skill1CD for skill2's widgets and cd.
    /// </summary>
    public void Skill2CD(float cd) {
        if (!skill2.isCoding) {
            return;
        }
        if (skill2CdText != null) {
            skill2CdText.text = cd > 0 ? Mathf.CeilToInt(cd) + string.Empty : string.Empty;
        }
        if (skill2CdPic != null) {
            skill2CdPic.fillAmount = 1f * cd / skill2.cd;
        }
    }

    /// <summary>
    /// Same as Skill1CD for skill3's widgets and cd.
    /// </summary>
    public void Skill3CD(float cd) {
        if (!skill3.isCoding) {
            return;
        }
        if (skill3CdText != null) {
            skill3CdText.text = cd > 0 ? Mathf.CeilToInt(cd) + string.Empty : string.Empty;
        }
        if (skill3CdPic != null) {
            skill3CdPic.fillAmount = 1f * cd / skill3.cd;
        }
    }

    /// <summary>
    /// UI更新HP条
    /// </summary>
    /// <param name="percentage">百分比</param>
    /// <param name="GO"></param>
    private void OnHpChange(float percentage, GameObject GO) {
        // HealthSystem's events are static and shared, so the GameObject check drops other heroes'
        // changes.
        if (GO == gameObject && GamingPanel.instance) {
            GamingPanel.instance.UpdateHp(percentage, gameObject);
        }
    }
    private void OnMpChange(float current, float max, GameObject GO) {
        if (GO == gameObject) {
            if (GamingPanel.instance) {
                GamingPanel.instance.UpdateMp(current, max, gameObject);
            }
            if (skill1Mask != null) {
                // A mask shows on each skill costing more than current MP; e.g. 20 MP against cost
                // 30 turns it on.
                skill1Mask.gameObject.SetActive(current < skill1.mpExpend);
            }
            if (skill2Mask != null) {
                skill2Mask.gameObject.SetActive(current < skill2.mpExpend);
            }
            if (skill3Mask != null) {
                skill3Mask.gameObject.SetActive(current < skill3.mpExpend);
            }
            //变身时
            if (heroControl.isChangeState) {
                // While transformed all masks are hidden, matching ReleaseSkills not charging MP
                // then.
                if (skill1Mask != null) {
                    skill1Mask.gameObject.SetActive(false);
                }
                if (skill2Mask != null) {
                    skill2Mask.gameObject.SetActive(false);
                }
                if (skill3Mask != null) {
                    skill3Mask.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// UI更新Energy条
    /// </summary>
    /// <param name="current"></param>
    /// <param name="max"></param>
    /// <param name="GO"></param>
    private void OnEnergyChange(float current, float max, GameObject GO) {
        if (GO == gameObject) {
            if (GamingPanel.instance) {
                GamingPanel.instance.UpdateEnergy(current, max, gameObject);
            }
            // 50 matches Transformation's energy threshold; the power button is enabled only when
            // its cd overlay's parent is active.
            if (current >= 50) {
                if (powerCDPic != null && powerCDPic.transform.parent.gameObject.activeSelf) {
                    powerCDPic.gameObject.SetActive(false);
                    powerCDPic.GetComponentInParent<ETCButton>().activated = true;
                }
            }
        }
    }

    /// <summary>
    /// Puts the overlay back and disables the power button; powerCDPic must already be set.
    /// </summary>
    public void ResetPowerCD() {
        powerCDPic.gameObject.SetActive(true);
        powerCDPic.GetComponentInParent<ETCButton>().activated = false;
    }

    /// <summary>
    /// Needs energy of at least 50 and no attack or transformation in progress. Energy drain per
    /// second is energyExpendSpeed cut by the dragon effect: 10 × (1 − 0.2) = 8, so 80 energy lasts
    /// 10 ticks.
    /// </summary>
    public void Transformation() {
        //如果正在攻击，点击变身按钮，走那个攻击协程。会控制不了角色
        if(heroControl.isAttacking || heroControl.isChangeState || healthSystem.CurrentEnergy < 50) {
            return;
        }
        EventCenter.Broadcast("TransforSkill");
        if (powerCDPic) {
            powerCDPic.GetComponentInParent<ETCButton>().activated = false;
        }
        if (transform.Find("Kuangnu")) {
            transform.Find("Kuangnu").gameObject.SetActive(true);
        }
        // Saved before the grow tween so the later shrink returns to it.
        lastScale = transform.localScale;
        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), .5f);
        // HP and MaxHp grow fourfold, and isChangeState makes skills free and suppresses hurt
        // animations.
        healthSystem.MaxHp *= 4;
        healthSystem.CurrentHp *= 4;
        attackAddition += 3;
        defenceAddition += 3;
        critAddtion += .2f;
        heroControl.isChangeState = true;
        float exSpeed = UserManager.Instance.userData.heroes[GameManager.Instance.firstHeroName].energyExpendSpeed;
        float effect = UserManager.Instance.userData.fieryDragon.dragonAddHeroTransDur;
        exSpeed *= (1 - effect);
        StartCoroutine(TransformationCountDown(exSpeed));
    }

    IEnumerator TransformationCountDown(float exSpeed) {
        // Runs until energy reaches 0, then reverses every change Transformation made.
        while (healthSystem.CurrentEnergy > 0) {
            yield return new WaitForSeconds(1f);
            healthSystem.SubstractEnergy(exSpeed);
        }
        if (transform.Find("Kuangnu")) {
            transform.Find("Kuangnu").gameObject.SetActive(false);
        }
        transform.DOScale(lastScale, .5f).SetUpdate(true);
            // HP is integer-divided, so damage taken while transformed carries over scaled: MaxHp
            // 1000 raised to 4000 and damaged to 2000 ends at 500.
            GetComponent<HealthSystem>().MaxHp /= 4;
            GetComponent<HealthSystem>().CurrentHp /= 4;
            attackAddition -= 3;
            defenceAddition -= 3;
            critAddtion -= .2f;
            heroControl.isChangeState = false;
        if (powerCDPic) {
            powerCDPic.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 角色被攻击
    /// </summary>
    public void HeroHurt(int damage, float direction = 1, DamageInfo damageInfo = null) {
        // Dead or invincible heroes take nothing and raise no event.
        if (heroControl.isInvincible || heroControl.isDie) {
            return;
        }
        if (onHurtEvent != null) {
            onHurtEvent();
        }
        int level = UserManager.Instance.userData.heroes[GameManager.Instance.firstHeroName].heroLevel;
        float minDefence = UserManager.Instance.userData.heroes[GameManager.Instance.firstHeroName].minDefence *
            (1 + defenceAddition);
        float maxDefence = UserManager.Instance.userData.heroes[GameManager.Instance.firstHeroName].maxDefence *
            (1 + defenceAddition);
        float dfDailyEff = UserManager.Instance.userData.fieryDragon.dragonAddMinDefence;
        float dfWeeklyEff = UserManager.Instance.userData.fieryDragon.dragonAddMaxDefence;
        minDefence *= (1 + dfDailyEff);
        maxDefence *= (1 + dfWeeklyEff);
        // Reduction is 1.5 × defence / (defence + 4 × level + 2500). Min defence 500 at level 10
        // gives 750 / 3040 ≈ 0.247, max defence 1000 gives 1500 / 3540 ≈ 0.424.
        float reduceDamagePercentageMin = 1.5f * minDefence / (minDefence + 4 * level + 2500);
        float reduceDamagePercentageMax = 1.5f * maxDefence / (maxDefence + 4 * level + 2500);
        // A fraction drawn between the two, e.g. 0.3, turns 100 damage into (int)70.
        float currentReduceDamagePercentage = UnityEngine.Random.Range(reduceDamagePercentageMin, reduceDamagePercentageMax);
        damage = (int)(damage * (1 - currentReduceDamagePercentage));
        // The tip shows damage after defence but before the shield absorbs any.
        GameManager.Instance.ShowHpTip(transform, damage.ToString(), false);
        // No reaction animation while uncontrolled, transformed or flying; damage still applies
        // below.
        if (heroControl.isUncontrolled || heroControl.isChangeState || heroControl.isFlying) {
            //根本不播放受击动画
        } else if (damageInfo != null) {
            // JiTui leads to BeRepelled, JiFei to BeFly, and JiangZhi and JinGu play nothing.
            switch (damageInfo.impactType) {
                case SkillType.Null:
                    heroAnimation.PlayAnim("hurt");
                    break;
                case SkillType.JiTui:
                    BeRepelled(direction, damageInfo.reapelDis, damageInfo.reapelSpeed);
                    break;
                case SkillType.JiFei:
                    BeFly(damageInfo.flyDis, damageInfo.flyHeight, damageInfo.flySpeed, direction);
                    break;
                case SkillType.JiangZhi:
                    break;
                case SkillType.JinGu:
                    break;
            }

        } else {
            heroAnimation.PlayAnim("hurt");
        }

        // A hit removes children of "Effect" and stops SkillManager's coroutines and this hero's
        // audio.
        if (transform.Find("Effect")) {
            for (int i = 0; i < transform.Find("Effect").childCount; i++) {
                Destroy(transform.Find("Effect").GetChild(i).gameObject);
            }
        }
        skillManager.StopCoroutines();
        if (GetComponent<AudioSource>()) {
            GetComponent<AudioSource>().Stop();
        }
       
        // Shield absorbs first: shield 80 against 70 leaves 10 and no HP loss; shield 50 against
        // 70 empties it and takes 20 from HP.
        if (shieldCount >= damage) {
            shieldCount -= damage;
        } else {
            damage -= shieldCount;
            shieldCount = 0;
            GetComponent<HealthSystem>().SubstractHealth(damage);
            if (GetComponent<HealthSystem>().CurrentHp <= 0) {
                HeroDie();
            }
        }

    }

    /// <summary>
    /// isDie blocks further hits; the knock-back goes +1 when yaw is non-zero, else -1.
    /// </summary>
    public void HeroDie() {
        heroControl.isDie = true;
        float direction = transform.eulerAngles.y != 0 ? 1 : -1;
        BeFly(3, 2, 2, direction);
        StartCoroutine(RemoveHero());
    }

    /// <summary>
    /// After one second the animation object blinks on the sign of a sine whose rate climbs 15 per
    /// second from 3, passing 15 after about 0.8 seconds and ending the loop.
    /// </summary>
    IEnumerator RemoveHero() {
        float speed = 3f;
        float startTime = Time.time;
        yield return new WaitForSeconds(1f);
        while (true) {
            float osc = Mathf.Sin((Time.time - startTime) * speed);
            speed += Time.deltaTime * 15;
            heroAnimation.heroAnim.gameObject.SetActive(osc > 0);
            if (speed > 15) {
                if (onDieEvent != null) {
                    onDieEvent();
                    Destroy(gameObject);
                    yield break;
                }
                GameManager.Instance.ChangeHero();
                yield break;
            }
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Pushes along x over .1f / repelSpeed seconds, e.g. 0.05 s at speed 2; SetUpdate(true)
    /// ignores timeScale.
    /// </summary>
    public void BeRepelled(float direction, float repelDis, float repelSpeed) {
        heroAnimation.PlayAnim("hurt");
        transform.DOMoveX(transform.position.x + direction * repelDis, .1f / repelSpeed)
                .SetUpdate(true);
    }

    /// <summary>
    /// The hero moves sideways over 1 / flySpeed seconds while the animation object rises for the
    /// first half and falls for the second. In HeroDie that is 3 units in 0.5 s, up 2 in 0.25 s and
    /// back down.
    /// </summary>
    public void BeFly(float moveDis, float flyHeight, float flySpeed, float direction) {
        if (heroControl.isFlying) {
            return;
        }
        heroControl.ToggleCollider(false);
        heroControl.isFlying = true;
        heroAnimation.PlayAnim("dead_up");
        transform.DOMoveX(transform.position.x + direction * moveDis, 1 / flySpeed).SetUpdate(true);
        ToggleCollider(false);
        heroAnimation.heroAnim.transform.DOLocalMoveY(flyHeight, 1 / flySpeed / 2).SetEase(Ease.OutCubic).SetUpdate(true).OnComplete(() => {
            heroAnimation.heroAnim.transform.DOLocalMoveY(0, 1 / flySpeed / 2).SetEase(Ease.InCubic).SetUpdate(true).OnComplete(() => {
                heroAnimation.PlayAnim("dead_down");
                ToggleCollider(true);
            });
        });
    }

    /// <summary>
    /// Only the first Collider found under the animation object is switched.
    /// </summary>
    private void ToggleCollider(bool isOn) {
        if (heroAnimation.GetComponentInChildren<Collider>() != null) {
            heroAnimation.GetComponentInChildren<Collider>().enabled = isOn;
        }
    }

}
