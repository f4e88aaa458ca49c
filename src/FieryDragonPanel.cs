/*
 * Runs the fire dragon screen. It shows the dragon's stage, level and experience, lets the player
 * feed five colors of blocks or one diamond at a time, and lets them pick unlocked skills and
 * level-gated buffs. Feeding lowers the stock in UserManager's user data, stores the level before
 * the change in lastLevel and starts the SliderTween coroutine, which adds the experience in small
 * steps and calls UpdateInfo after each one. When a step lands on level 4, 8, 12, 20, 24, 28 or
 * 36, the coroutine stops game time and opens a two-choice buff frame. At levels 1, 16 and 31 it
 * shows a new-skill popup, and PlayerPrefs keys let each of these open only once per level. A main
 * frame and an upgrade frame slide in and out horizontally, and updatePanelIsOn tells the return
 * button which one is showing.
 */
using DG.Tweening;
using Helper;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FieryDragonPanel : BasePanel
{
    /// <summary>
    /// Both labels get the same stage-and-level text in UpdateInfo.
    /// </summary>
    public Text dragonLevel_1;
    public Text dragonLevel_2;
    public Slider dragonExp;
    public Text dragonExpCount;
    /// <summary>
    /// Each entry needs a Toggle, a child named "tip", and an Image at child 0 of child 0, because
    /// UpdateDragonSkills relies on all three.
    /// </summary>
    public GameObject[] skills;

    public Text greenBlockCount;
    public Text blueBlockCount;
    public Text redBlockCount;
    public Text purpleBlockCount;
    public Text yellowBlockCount;

    public Button returnGreenBlockBtn;
    public Button useGreenBlockBtn;
    public Button useAllGreenBlockBtn;
    public Button returnBlueBlockBtn;
    public Button useBlueBlockBtn;
    public Button useAllBlueBlockBtn;
    public Button returnRedBlockBtn;
    public Button useRedBlockBtn;
    public Button useAllRedBlockBtn;
    public Button returnPurpleBlockBtn;
    public Button usePurpleBlockBtn;
    public Button useAllPurpleBlockBtn;
    public Button returnYellowBlockBtn;
    public Button useYellowBlockBtn;
    public Button useAllYellowBlockBtn;

    /// <summary>
    /// Each press spends one diamond for diamondsAddExp experience, and a diamond cannot be taken
    /// back.
    /// </summary>
    public Button useDiamondsBtn;

    [Header("升级动画")]
    public SkeletonGraphic upgradeAni;

    private CanvasGroup canvasGroup;
    private Button returnBtn;

    private Button updateBtn;

    /// <summary>
    /// Awake overwrites the Inspector value with BG/Fream. The frame sits at x 286 when shown and x
    /// -1900 when hidden.
    /// </summary>
    public RectTransform fream;
    /// <summary>
    /// Awake also fills this from the hierarchy. The frame rests at x 0 when shown and is parked at
    /// x 1900 before sliding in.
    /// </summary>
    public RectTransform updateFream;

    public GameObject dragonAbilityFream;

    /// <summary>
    /// This frame and dragonAbilityFream take turns in the same spot, swapped by a flip around the
    /// X axis.
    /// </summary>
    public GameObject choiceBuffFream;

    public GameObject getNewSkillTip;
    public Image newSkillIcon;
    public Text newSkillName;

    [Header("选择的buff")]
    public Button[] choiseBuffsBtn;
    [Header("用于buff显示的预制体")]
    public Text buffPrefab;
    [Header("火龙当前buff")]
    public Transform currentBuffs_1;
    [Header("火龙当前buff")]
    public Transform currentBuffs_2;
    [Header("当前buff提示")]
    public Text currentBuffTip;
    [Header("图片置灰材质")]
    public Material grayMaterial;



    private void Awake()
    {
        // The children are found by fixed paths, so if one is renamed or moved, Find returns null
        // and the GetComponent call throws.
        returnBtn = transform.Find("BG/ReturnBtn").GetComponent<Button>();

        updateBtn = transform.Find("BG/Fream/UpdateBtn").GetComponent<Button>();
        fream = transform.Find("BG/Fream").GetComponent<RectTransform>();
        updateFream = transform.Find("BG/UpdateDragonFream").GetComponent<RectTransform>();
    }

    /// <summary>
    /// Handle of the most recently started SliderTween, set back to null when it finishes; the
    /// return button uses it with sliderTween to finish the tween at once.
    /// </summary>
    public Coroutine updateSliderCor = null;
    /// <summary>
    /// The enumerator behind updateSliderCor, kept so its remaining steps can be run by hand.
    /// </summary>
    IEnumerator sliderTween;
    /// <summary>
    /// Dragon level before the latest experience step. SliderTween compares against it to spot a
    /// level-up, and the buff frame uses it to choose which pair of buffs to offer.
    /// </summary>
    int lastLevel;
    /// <summary>
    /// True while the upgrade frame is on screen; updateBtn sets it, and it is cleared when the
    /// return slide-out completes.
    /// </summary>
    public bool updatePanelIsOn = false;

    private void Start()
    {
        // Also fetched in OnEnter, so whichever of the two runs first sets it.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        // Hooked up before the object is hidden, so the two-clip level-up effect in
        // UpgradeComplete is ready before SliderTween first shows it.
        upgradeAni.AnimationState.Complete += UpgradeComplete;
        upgradeAni.gameObject.SetActive(false);

        // Clears the record of fed blocks so they can no longer be returned and finishes any
        // running experience tween. It then either slides back from the upgrade frame to the main
        // frame or slides the main frame out and pops the panel.
        returnBtn.onClick.AddListener(() => {
            InitUsedBlockNum();
            if (updateSliderCor != null)
            {
                // Stopping the coroutine first keeps Unity from stepping it too. MoveNext then
                // runs every remaining step at once, because the yielded WaitForSeconds objects
                // are ignored when iterated by hand.
                StopCoroutine(updateSliderCor);
                while (sliderTween.MoveNext()) { }  // 返回时立即加完剩余的经验
            }

            if (updatePanelIsOn == true)
            {
                // Refreshes the skills and the main frame's buff list so that choices made on the
                // upgrade frame show after coming back.
                UpdateDragonSkills();
                ShowBuffs(currentBuffs_1);
                fream.DOLocalMoveX(286f, 0.3f);
                updateFream.DOLocalMoveX(1900, 0.3f).OnComplete(() =>
                {
                    updateFream.gameObject.SetActive(false);
                    updatePanelIsOn = false;
                } );
                // Returning here keeps the panel open; a second press closes it.
                return;
            }


            // The panel is popped only after the slide-out finishes.
            fream.DOLocalMoveX(-1900, 0.3f).OnComplete(() =>
            {
                OnClosePanel();
            });
        });

        for (int j = 0; j < skills.Length; j++)
        {
            // Copies j so each listener keeps its own index rather than the loop's final value.
            int skillIndex = j;
            skills[j].GetComponent<Toggle>().onValueChanged.AddListener((a) => {

                // Only a toggle turning on is stored, so the last toggle switched on wins.
                if (a == true)
                {
                    UserManager.Instance.userData.dragonSkill = skillIndex;
                }
            });
        }


        for (int k = 0; k < choiseBuffsBtn.Length; k++)
        {
            int index = k;
            choiseBuffsBtn[k].onClick.AddListener(() => {
                ConfirmChoiseBuff(index);
            });
        }


        updateBtn.onClick.AddListener(() => {

            // The main frame slides out to the left while the upgrade frame is placed at x 1900
            // and slides in to 0; both moves take 0.3 seconds.
            fream.DOLocalMoveX(-1900f, 0.3f);
            updateFream.gameObject.SetActive(true);
            Vector3 temp = updateFream.localPosition;
            temp.x = 1900f;
            updateFream.localPosition = temp;
            updateFream.DOLocalMoveX(0f, 0.3f);
            updatePanelIsOn = true;

            UpdateInfo();

            ShowBuffs(currentBuffs_2);

            ShowCurrentBuffTip();

        });

        InitBtns();
    }

    /// <summary>
    /// Rebuilds the buff list under the given parent from scratch. Each of seven PlayerPrefs keys,
    /// if present, adds one line: a stored 1 picks the first wording and any other value picks the
    /// second. The amount comes from fieryDragon and is scaled by 100 to a percent, so a stored 0.5
    /// reads as 50 followed by %.
    /// </summary>
    public void ShowBuffs(Transform buffs)
    {
        for(int i = 0; i < buffs.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed and indexing
            // by i reaches every old child.
            Destroy(buffs.GetChild(i).gameObject);
        }

        if(PlayerPrefs.HasKey("dragonAttackAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonAttackAddition") == 1) ? "全员最小攻击力提升" + UserManager.Instance.userData.fieryDragon.dragonAddMinAttack*100f:
                "全员最大攻击力提升" + UserManager.Instance.userData.fieryDragon.dragonAddMaxAttack * 100f;

            buff.text += "%";
        }

        if (PlayerPrefs.HasKey("dragonDropProAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonDropProAddition") == 1) ? "资源掉率提升" + UserManager.Instance.userData.fieryDragon.dragonAddGoodsDropPro * 100f :
                "道具掉率提升" + UserManager.Instance.userData.fieryDragon.dragonAddBuffsDropPro * 100f;

            buff.text += "%";
        }

        if (PlayerPrefs.HasKey("dragonDefenceAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonDefenceAddition") == 1) ? "全员最小防御力提升" + UserManager.Instance.userData.fieryDragon.dragonAddMinDefence * 100f :
                "全员最大防御力提升" + UserManager.Instance.userData.fieryDragon.dragonAddMaxDefence * 100f;

            buff.text += "%";
        }

        if (PlayerPrefs.HasKey("dragonCritAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            // The crit-chance option shows its raw value as a multiplier with no scaling, while
            // crit damage is scaled to a percent. This branch adds its own suffix and so skips the
            // shared % line.
            buff.text = (PlayerPrefs.GetInt("dragonCritAddition") == 1) ? "全员暴击几率提升" + UserManager.Instance.userData.fieryDragon.dragonAddCritPro + "倍" :
                "全员暴击伤害提升" + UserManager.Instance.userData.fieryDragon.dragonAddCritDamage * 100f + "%";
        }

        if (PlayerPrefs.HasKey("dragonEffectAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonEffectAddition") == 1) ? "生命药剂使用效果提升" + UserManager.Instance.userData.fieryDragon.dragonAddHpEffect * 100f :
                "能量药剂使用效果提升" + UserManager.Instance.userData.fieryDragon.dragonAddMpEffect * 100f;

            buff.text += "%";
        }

        if (PlayerPrefs.HasKey("dragonTransAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonTransAddition") == 1) ? "全员变身持续时间提升" + UserManager.Instance.userData.fieryDragon.dragonAddHeroTransDur * 100f :
                "变身能量积累速度提升" + UserManager.Instance.userData.fieryDragon.dragonAddEnergyRecovery * 100f;

            buff.text += "%";
        }

        if (PlayerPrefs.HasKey("dragonLimitAddition"))
        {
            var buff = Instantiate(buffPrefab, buffs, false);
            buff.text = (PlayerPrefs.GetInt("dragonLimitAddition") == 1) ? "全员生命上限提升" + UserManager.Instance.userData.fieryDragon.dragonAddHeroHpLimit * 100f :
                "全员能量上限提升" + UserManager.Instance.userData.fieryDragon.dragonAddHeroMpLimit * 100f;

            buff.text += "%";
        }
    }

    /// <summary>
    /// Finds the smallest buff level above the current one. For example, level 10 gives 12, and
    /// level 4 gives 8 because the comparisons are strict. From 36 up, nextLevel stays 0 and the
    /// tip says every ability is obtained; these thresholds line up with those in SliderTween.
    /// </summary>
    public void ShowCurrentBuffTip()
    {
        int level = UserManager.Instance.userData.fieryDragon.dragonLevel;
        int nextLevel = 0;

        if (level < 4)
        {
            nextLevel = 4;
        }
        else if (level < 8)
        {
            nextLevel = 8;
        }
        else if (level < 12)
        {
            nextLevel = 12;
        }
        else if (level < 20)
        {
            nextLevel = 20;
        }
        else if (level < 24)
        {
            nextLevel = 24;
        }
        else if (level < 28)
        {
            nextLevel = 28;
        }
        else if (level < 36)
        {
            nextLevel = 36;
        }
        else
        {
            nextLevel = 0;
        }

        currentBuffTip.text = "当前已获得的能力：(下一次获得新能力在 " + nextLevel + " 级)";

        if(nextLevel == 0)
        {
            currentBuffTip.text = "当前已获得的能力：(已获得全部能力)";
        }
    }

    /// <summary>
    /// Shows a popup for the skill that comes with the current stage, using the stage string to
    /// pick both the icon index and the name text. A stage not listed in the switch leaves the
    /// index at 0 and keeps the previous name text.
    /// </summary>
    private void OpenNewSkillTip()
    {
        getNewSkillTip.SetActive(true);

        string dragonStage = UserManager.Instance.userData.fieryDragon.dragonStage;
        int index = 0;

        switch (dragonStage)
        {
            case "幼年期":
                index = 0;
                newSkillName.text = " 小火龙学会了新技能: 愤怒火球！";
                break;

            case "成长期":
                index = 1;
                newSkillName.text = " 小火龙学会了新技能: 烬化烈焰！";
                break;
            case "成年期":
                index = 2;
                newSkillName.text = " 小火龙学会了新技能: 魔龙吐息！";
                break;
        }

        newSkillIcon.overrideSprite = UserManager.Instance.DragonSkillIcons[index];

        // Starts with zero height and grows to full size over 0.5 seconds. SetUpdate(true) runs it
        // on unscaled time, so it plays even while the buff frame has stopped game time.
        getNewSkillTip.transform.localScale = new Vector3(1, 0, 0);
        getNewSkillTip.transform.DOScale(Vector3.one, 0.5f).SetUpdate(true);

        // The close listener removes itself and all others, so opening the popup again does not
        // stack handlers.
        getNewSkillTip.GetComponentInChildren<Button>().onClick.AddListener(()=> {
            getNewSkillTip.SetActive(false);
            getNewSkillTip.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        });
    }

    /// <summary>
    /// Sets timeScale to 0, which halts SliderTween because it waits on scaled-time WaitForSeconds,
    /// until a buff is picked. The flip tweens use unscaled time so they still run.
    /// </summary>
    private void OpenChoiceBuffFream()
    {
        Time.timeScale = 0;
        // The choice frame starts edge-on at 90 degrees on X. The ability frame turns edge-on,
        // then the two swap and the choice frame turns flat.
        choiceBuffFream.transform.eulerAngles = new Vector3(90, 0, 0);
        dragonAbilityFream.transform.DORotate(new Vector3(90, 0, 0), 0.3f).SetUpdate(true).OnComplete(()=> {
            dragonAbilityFream.SetActive(false);
            choiceBuffFream.SetActive(true);
            choiceBuffFream.transform.DORotate(new Vector3(0, 0, 0), 0.3f).SetUpdate(true);
        });

        string firstBuff = string.Empty;
        string secondBuff = string.Empty;

        // lastLevel is the level just reached. Reaching 12 fails both the < 8 and < 12 tests and
        // lands on the defence pair, and reaching 36 falls through to the last pair. The pair
        // order follows the key order in ShowBuffs.
        if (lastLevel < 8)
        {
            firstBuff = "全员最小攻击力提升2%";
            secondBuff = "全员最大攻击力提升1.5%";
        }
        else if (lastLevel < 12)
        {
            firstBuff = "资源掉率提升2%";
            secondBuff = "道具掉率提升1%";
        }
        else if (lastLevel < 20)
        {
            firstBuff = "全员最小防御力提升3%";
            secondBuff = "全员最大防御力提升1.5%";
        }
        else if (lastLevel < 24)
        {
            firstBuff = "全员暴击几率提升1.3倍";
            secondBuff = "全员暴击伤害提升50%";
        }
        else if (lastLevel < 28)
        {
            firstBuff = "生命药剂使用效果提升50%";
            secondBuff = "能量药剂使用效果提升30%";
        }
        else if (lastLevel < 36)
        {
            firstBuff = "全员变身持续时间提升10%";
            secondBuff = "变身能量积累速度提升30%";
        }
        else
        {
            firstBuff = "全员生命值上限提升40%";
            secondBuff = "全员能量值上限提升20%";
        }

        choiseBuffsBtn[0].GetComponentInChildren<Text>().text = firstBuff;
        choiseBuffsBtn[1].GetComponentInChildren<Text>().text = secondBuff;
    }

    /// <summary>
    /// Buttons 0 and 1 become choices 1 and 2, passed to UserManager along with the level the buff
    /// was earned at. After flipping back, it refreshes the buff list and tip and sets time back to
    /// normal, which lets SliderTween continue.
    /// </summary>
    private void ConfirmChoiseBuff(int btnIndex)
    {
        int choisedIndex = btnIndex + 1;

        UserManager.Instance.ChoiseDragonBuff(choisedIndex, lastLevel);
        OpenDragonAbilityFream();

        ShowBuffs(currentBuffs_2);

        ShowCurrentBuffTip();
        Time.timeScale = 1;
    }

    /// <summary>
    /// The reverse of the flip in OpenChoiceBuffFream, also on unscaled time.
    /// </summary>
    private void OpenDragonAbilityFream()
    {
        dragonAbilityFream.transform.eulerAngles = new Vector3(90, 0, 0);
        choiceBuffFream.transform.DORotate(new Vector3(90, 0, 0), 0.3f).SetUpdate(true).OnComplete(() => {
            choiceBuffFream.SetActive(false);
            dragonAbilityFream.SetActive(true);
            dragonAbilityFream.transform.DORotate(new Vector3(0, 0, 0), 0.3f).SetUpdate(true);
        });
    }

    /// <summary>
    /// Restores visibility and input, snaps the main frame off screen to x -1900 and slides it to
    /// 286, then refreshes the numbers and the main buff list.
    /// </summary>
    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;

        fream.localPosition = new Vector3(-1900f,0f,0f);
        fream.DOLocalMoveX(286f, 0.3f);
        UpdateInfo();

        ShowBuffs(currentBuffs_1);
    }

    /// <summary>
    /// Hides the panel by alpha and turns off raycasts instead of deactivating it, so the object
    /// and its listeners stay alive.
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    /// <summary>
    /// Each color gets three buttons: return one (-1), use one (+1), and use all, which passes the
    /// stock read at click time.
    /// </summary>
    private void InitBtns()
    {
        returnGreenBlockBtn.onClick.AddListener(() => {
            UseBlocks("green", -1);
        });

        useGreenBlockBtn.onClick.AddListener(() => {
            UseBlocks("green", 1);
        });

        useAllGreenBlockBtn.onClick.AddListener(() => {
            // With none in stock this passes 0, so no blocks move and the tween adds nothing.
            UseBlocks("green", UserManager.Instance.userData.greenBlockCount);
        });

        returnBlueBlockBtn.onClick.AddListener(() => {
            UseBlocks("blue", -1);
        });

        useBlueBlockBtn.onClick.AddListener(() => {
            UseBlocks("blue", 1);
        });

        useAllBlueBlockBtn.onClick.AddListener(() => {
            UseBlocks("blue", UserManager.Instance.userData.blueBlockCount);
        });

        returnRedBlockBtn.onClick.AddListener(() => {
            UseBlocks("red", -1);
        });

        useRedBlockBtn.onClick.AddListener(() => {
            UseBlocks("red", 1);
        });

        useAllRedBlockBtn.onClick.AddListener(() => {
            UseBlocks("red", UserManager.Instance.userData.redBlockCount);
        });

        returnPurpleBlockBtn.onClick.AddListener(() => {
            UseBlocks("purple", -1);
        });

        usePurpleBlockBtn.onClick.AddListener(() => {
            UseBlocks("purple", 1);
        });

        useAllPurpleBlockBtn.onClick.AddListener(() => {
            UseBlocks("purple", UserManager.Instance.userData.purpleBlockCount);
        });

        returnYellowBlockBtn.onClick.AddListener(() => {
            UseBlocks("yellow", -1);
        });

        useYellowBlockBtn.onClick.AddListener(() => {
            UseBlocks("yellow", 1);
        });

        useAllYellowBlockBtn.onClick.AddListener(() => {
            UseBlocks("yellow", UserManager.Instance.userData.yellowBlockCount);
        });

        useDiamondsBtn.onClick.AddListener(UseDiamonds);
    }

    //用于临时存储使用过的，还未返回的方块数量
    private int usedGreenBlockNum = 0, usedBlueBlockNum = 0, usedRedBlockNum = 0, usedPurpleBlockNum = 0, usedYellowBlockNum = 0;

    /// <summary>
    /// Called by the return button; after that, blocks already fed cannot be taken back.
    /// </summary>
    public void InitUsedBlockNum()
    {
        usedGreenBlockNum = 0;
        usedBlueBlockNum = 0;
        usedRedBlockNum = 0;
        usedPurpleBlockNum = 0;
        usedYellowBlockNum = 0;
    }

    /// <summary>
    /// A positive useNum feeds blocks and -1 takes one back; the level-45 cap blocks only feeding.
    /// The used-count check stops more returns than feeds since the last reset, and the stock check
    /// always passes for a negative count. For example, with 2 green fed, a return leaves 1 fed,
    /// adds 1 to stock and gives exp -greenBlockAddExp. An unknown type leaves exp at 0.
    /// </summary>
    public void UseBlocks(string blockType, int useNum)
    {
        if(UserManager.Instance.userData.fieryDragon.dragonLevel >= 45 && useNum > 0)
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("火龙等级已满，无需继续升级！");
            return;
        }
            

        int exp = 0;
        switch (blockType)
        {
            case "green":
                if (usedGreenBlockNum + useNum < 0)
                    return;

             if (UserManager.Instance.userData.greenBlockCount < useNum)
                    return;
                usedGreenBlockNum += useNum;
                UserManager.Instance.userData.greenBlockCount -= useNum;
                exp = UserManager.Instance.userData.fieryDragon.greenBlockAddExp * useNum;
                break;

            case "blue":
                if (usedBlueBlockNum + useNum < 0)
                    return;

                if (UserManager.Instance.userData.blueBlockCount < useNum)
                    return;
                usedBlueBlockNum += useNum;
                UserManager.Instance.userData.blueBlockCount -= useNum;
                exp = UserManager.Instance.userData.fieryDragon.blueBlockAddExp * useNum;
                break;

            case "red":
                if (usedRedBlockNum + useNum < 0)
                    return;

                if (UserManager.Instance.userData.redBlockCount < useNum)
                    return;
                usedRedBlockNum += useNum;
                UserManager.Instance.userData.redBlockCount -= useNum;
                exp = UserManager.Instance.userData.fieryDragon.redBlockAddExp * useNum;
                break;

            case "purple":
                if (usedPurpleBlockNum + useNum < 0)
                    return;

                if (UserManager.Instance.userData.purpleBlockCount < useNum)
                    return;
                usedPurpleBlockNum += useNum;
                UserManager.Instance.userData.purpleBlockCount -= useNum;
                exp = UserManager.Instance.userData.fieryDragon.purpleBlockAddExp * useNum;
                break;

            case "yellow":
                if (usedYellowBlockNum + useNum < 0)
                    return;

                if (UserManager.Instance.userData.yellowBlockCount < useNum)
                    return;
                usedYellowBlockNum += useNum;
                UserManager.Instance.userData.yellowBlockCount -= useNum;
                exp = UserManager.Instance.userData.fieryDragon.yellowBlockAddExp * useNum;
                break;
        }

        // Records the level before the change so the tween can detect level-ups against it.
        lastLevel = UserManager.Instance.userData.fieryDragon.dragonLevel;
        updateSliderCor = StartCoroutine(sliderTween = SliderTween(exp));
    }

    /// <summary>
    /// The same flow for one diamond: it checks the cap and the stock, then spends the diamond and
    /// starts the tween.
    /// </summary>
    private void UseDiamonds()
    {
        if (UserManager.Instance.userData.fieryDragon.dragonLevel >= 45)
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("火龙等级已满，无需继续升级！");
            return;
        }

        if (UserManager.Instance.userData.userDiamondsCount < 1)
            return;

        lastLevel = UserManager.Instance.userData.fieryDragon.dragonLevel;

        UserManager.Instance.userData.userDiamondsCount -= 1;
        updateSliderCor = StartCoroutine(sliderTween = SliderTween(UserManager.Instance.userData.fieryDragon.diamondsAddExp));
    }

    /// <summary>
    /// Maps the stage to the number of unlocked skill slots (0 to 3). Unlocked slots get an enabled
    /// toggle and plain images, and locked slots show their tip and use the gray material. Every
    /// toggle is switched off first, then the saved skill is selected again.
    /// </summary>
    public void UpdateDragonSkills()
    {
        string dragonStage = UserManager.Instance.userData.fieryDragon.dragonStage;
        int gotSkillID = UserManager.Instance.userData.dragonSkill;
        int skillCount = 0;

        switch (dragonStage)
        {
            case "孵化期":
                skillCount = 0;
                break;
            case "幼年期":
                skillCount = 1;
                break;
            case "成长期":
                skillCount = 2;
                break;
            case "成年期":
                skillCount = 3;
                break;
        }
        
        for(int i = 0; i < skills.Length; i++)
        {
            skills[i].gameObject.SetActive(true);
            skills[i].GetComponent<Toggle>().enabled = i < skillCount;
            skills[i].GetComponent<Toggle>().isOn = false;
            skills[i].transform.Find("tip").gameObject.SetActive(i >= skillCount);

            if (i < skillCount)
            {
                skills[i].GetComponentInChildren<Image>().material = null;
                skills[i].transform.GetChild(0).GetChild(0).GetComponent<Image>().material = null;
            }
            else
            {
                skills[i].GetComponentInChildren<Image>().material = grayMaterial;
                skills[i].transform.GetChild(0).GetChild(0).GetComponent<Image>().material = grayMaterial;
            }
        }

        // Skipped in the stage with no unlocked slot. Once Start's listener is attached, setting
        // isOn also writes the clamped index back: a saved 2 with two unlocked slots selects slot
        // 1 and stores 1.
        if(skillCount != 0)
            skills[Mathf.Clamp(gotSkillID, 0, skillCount - 1)].GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// Pulls everything from user data. The slider's maximum is the experience needed for the next
    /// level, and the label reads (current/needed). It also refreshes the skills, which SliderTween
    /// triggers after every step.
    /// </summary>
    public void UpdateInfo()
    {
        int level = UserManager.Instance.userData.fieryDragon.dragonLevel;
        dragonLevel_1.text = dragonLevel_2.text = UserManager.Instance.userData.fieryDragon.dragonStage + level + "级";
        dragonExp.maxValue = UserManager.Instance.userData.fieryDragon.upgradeNeedExp;
        dragonExp.value = UserManager.Instance.userData.fieryDragon.dragonExp;
        dragonExpCount.text = "(" + dragonExp.value + "/" + dragonExp.maxValue + ")";

        greenBlockCount.text = "x" + UserManager.Instance.userData.greenBlockCount;
        blueBlockCount.text = "x" + UserManager.Instance.userData.blueBlockCount;
        redBlockCount.text = "x" + UserManager.Instance.userData.redBlockCount;
        purpleBlockCount.text = "x" + UserManager.Instance.userData.purpleBlockCount;
        yellowBlockCount.text = "x" + UserManager.Instance.userData.yellowBlockCount;

        UpdateDragonSkills();
    }

    /// <summary>
    /// Plays the level-up effect as two clips: when "chuxian" completes, "xiaoshi" starts on track
    /// 0, and when that completes the object is hidden. Other clips are ignored.
    /// </summary>
    private void UpgradeComplete(Spine.TrackEntry trackEntry)
    {
        switch (trackEntry.animation.name)
        {
            case "chuxian":
                upgradeAni.AnimationState.SetAnimation(0, "xiaoshi", false);
                break;
            case "xiaoshi":
                upgradeAni.gameObject.SetActive(false);
                break;
        }
    }

    private IEnumerator SliderTween(int addExp)
    {
        // Once |addExp| exceeds 50, a step is a 50th of the total; otherwise it is one unit. For
        // example, 525 gives a speed of 10, so 52 steps of 10 and a final 5; 30 gives 30 steps of
        // 1; -3 gives a speed of -1.
        int speed = Mathf.Abs(addExp) > 50f? (int)(addExp/50f) : (addExp > 0 ? 1 : -1); 
        while (addExp > 0)
        {
            // Waits about one frame per step in scaled time, so with timeScale at 0 the tween
            // pauses.
            yield return new WaitForSeconds(Time.deltaTime);

            if(addExp< speed)
            {
                UserManager.Instance.userData.fieryDragon.dragonExp += addExp;
                addExp = 0;
            }
            else
            {
                addExp -= speed;
                UserManager.Instance.userData.fieryDragon.dragonExp += speed;
            }

            UpdateInfo();

            // Compared with the level before this step; lastLevel then advances, so the effect
            // plays once per level-up.
            if (UserManager.Instance.userData.fieryDragon.dragonLevel > lastLevel)
            {
                upgradeAni.gameObject.SetActive(true);
                upgradeAni.AnimationState.SetAnimation(0, "chuxian", false);
            }

            lastLevel = UserManager.Instance.userData.fieryDragon.dragonLevel;



            // The key is set before the frame opens, so each level's buff choice opens once, even
            // across sessions.
            if (lastLevel == 4 || lastLevel == 8 || lastLevel == 12 || lastLevel == 20 || lastLevel == 24 || lastLevel == 28 || lastLevel == 36)
            {
                if (!PlayerPrefs.HasKey("hasChoisedBuffAtLevel" + lastLevel))
                {
                    PlayerPrefs.SetInt("hasChoisedBuffAtLevel" + lastLevel, 1);
                    OpenChoiceBuffFream();
                }
            }

            // True at levels 1, 16 and 31 within the level-45 cap.
            if(lastLevel % 15 == 1)
            {
                if (!PlayerPrefs.HasKey("gotNewSkillAtLevel" + lastLevel))
                {
                    PlayerPrefs.SetInt("gotNewSkillAtLevel" + lastLevel, 1);
                    OpenNewSkillTip();
                }
            }
        }

        // Handles returned blocks. Here speed is negative and addExp > speed marks the last
        // partial step, and no level checks are made.
        while (addExp < 0)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            if (addExp > speed)
            {
                UserManager.Instance.userData.fieryDragon.dragonExp += addExp;
                addExp = 0;
            }
            else
            {
                addExp -= speed;
                UserManager.Instance.userData.fieryDragon.dragonExp += speed;
            }

            UpdateInfo();
        }

        UpdateInfo();

        // Cleared so the return button skips the stop-and-finish step once the tween is done.
        updateSliderCor = null;
    }

    private void ChoiceBuffGuide()
    {
        // Shows the "dragon3" dialogue and starts the "DragonGuide3" guide from its completion
        // callback.
        Dialogues.instance.ShowDialogue("dragon3", () => {
            GuideManager.Instance.StartGuide("DragonGuide3");
        });
    }

    private void ChoiceSkillGuide()
    {
        // Shows the "dragon4" dialogue and starts the "DragonGuide4" guide from its completion
        // callback.
        Dialogues.instance.ShowDialogue("dragon4", () => {
            GuideManager.Instance.StartGuide("DragonGuide4");
        });
    }

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }

    private IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject _objset = updateFream.gameObject;
    }

    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        // Delegates the lookup to UIManager.
        return UIManager.Instance.GetPanel(panelType);
    }

    public BasePanel GetCurPanel(string panelTypeString)
    {
        // Enum.Parse is case-sensitive and throws ArgumentException for a name not in UIPanelType.
        UIPanelType panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);
        return UIManager.Instance.GetPanel(panelType);
    }
}
