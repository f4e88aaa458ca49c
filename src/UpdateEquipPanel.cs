/*
 * Drives the equipment upgrade screen for the hero named in the hero field. It reads coins,
 * diamonds, colored block counts and per-hero equipment stats from UserManager.Instance.userData,
 * takes sprites from heroesSprite, and writes them into the bound UI elements. OnEnter loads the
 * hero chosen in GameManager, refreshes the display and slides the frames in; the return button
 * plays the reverse animation before popping the panel. The two upgrade buttons spend either three
 * of the hero's blocks plus coins, or one diamond, then go through UpdateAllEquip, which adds exp
 * and redraws everything. The left and right buttons cycle through unlocked heroes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Helper;
using UnityEngine.UI;

/// <summary>
/// 升级装备界面
/// </summary>
public class UpdateEquipPanel : BasePanel
{
    /// <summary>
    /// Key into both userData.heroes and heroesSprite; it stays empty until OnEnter copies the
    /// chosen hero, so every lookup that uses it relies on OnEnter having run first.
    /// </summary>
    private string hero = string.Empty;

    [Header("英雄信息")]
    public Image heroName;
    public Transform heroImage;

    [Header("玩家的金币和钻石数量")]

    public Text userCoinCount;
    public Text userDiamondsCount;

    [Header("各种颜色的晶石数量")]
    public Text redBlockCount;
    public Text blueBlockCount;
    public Text yellowBlockCount;
    public Text purpleBlockCount;
    public Text greenBlockCount;
    
    [Header("英雄的装备图")]

    public Image heroArmor;
    public Image heroArm;
    public Image heroArmMax;
    public Image heroArmMaxName;
    public Image heroEnergyStone;
    public Text heroArmMaxDetail;

    [Header("三个装备的属性")]
    public Slider energyStoneHp;
    public Slider energyStoneExp;
    public Slider armAttack;
    public Slider armExp;
    public Slider armorDefence;
    public Slider armorExp;

    public Text energyHpNum;
    public Text armAttackNum;
    public Text armorDefenceNum;
    public Text armExpCount;
    public Text armorExpCount;
    public Text energyStoneExpCount;

    [Header("升级按钮")]
    public ETCButton updateAllBtn;
    public ETCButton updateAllByDiaBtn;

    [Header("切换英雄的左右按钮")]
    public Button leftBtn;
    public Button rightBtn;

    /// <summary>
    /// When on, the arm upgrade panel is shown and the armor panel hidden; off shows the reverse
    /// (wired in Start).
    /// </summary>
    public Toggle ugArmToggle;
    public Transform ugArmPanel;
    public Transform ugArmorPanel;

    private CanvasGroup canvasGroup;

    private RectTransform leftFream;
    private RectTransform rightFream;

    private Button returnBtn;

    /// <summary>
    /// Seconds each upgrade button has been held; reset to zero on release so the next hold starts
    /// its delay again.
    /// </summary>
    private float pressedTime1 = 0f;
    private float pressedTime2 = 0f;

    /// <summary>
    /// 获取子控件
    /// </summary>
    private void Awake()
    {
        // Paths are relative to this panel; these two frames are animated in by OnEnter and out by
        // the return button.
        leftFream = transform.Find("BG/Left_Fream").GetComponent<RectTransform>();
        rightFream = transform.Find("BG/Right_Fream").GetComponent<RectTransform>();
        returnBtn = transform.Find("BG/Right_Fream/returnBtn").GetComponent<Button>();
    }

    // Use this for initialization
    void Start()
    {
        //获取组件
        if (canvasGroup == null)
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
        }

        ugArmToggle.onValueChanged.AddListener(
            (bool isOn) =>
            {
                ugArmPanel.gameObject.SetActive(isOn);
                ugArmorPanel.gameObject.SetActive(!isOn);
            }
            );

        // Closing runs in sequence: the right frame collapses vertically, then the left frame
        // slides to x = -1300, and only when both tweens finish is the panel popped, so the exit
        // animation is seen before UIManager removes it.
        returnBtn.onClick.AddListener
            (
            () =>
            {
                rightFream.DOScaleY(0, 0.3f).OnComplete
                (
                    () =>
                    {
                        leftFream.DOLocalMoveX(-1300, 0.3f).OnComplete(
                           () =>
                           {
                              OnClosePanel();
                           }
                            );
                    }
                );
            }
            );


        // Left steps forward through the unlocked list and right steps back; see SwitchHero for
        // the wrap-around.
        leftBtn.onClick.AddListener(
            () =>
            {
                SwitchHero(1);
            }
            );

        rightBtn.onClick.AddListener(
            () =>
            {
                SwitchHero(-1);
            }
            );

        // A press upgrades once immediately. Holding adds to pressedTime1 each time onPressed
        // fires, and once the total reaches 0.3 s UpdateAll runs on every further call, not once
        // per 0.3 s, because the timer is only reset in onUp.
        updateAllBtn.onDown.AddListener(
             (string s) =>
             {
                 UpdateAll();
             }
            );

        updateAllBtn.onPressed.AddListener(
          () =>
          {
              pressedTime1 += Time.deltaTime;
              if (pressedTime1 >= 0.3f)
              {
                  UpdateAll();
              }
          }
          );

        updateAllBtn.onUp.AddListener(
            () =>
            {
                pressedTime1 = 0f;
            }
            );


        // UpdateAllByDiamonds takes a string so it can be passed straight to onDown; the
        // hold-to-repeat logic below mirrors the coin button using pressedTime2.
        updateAllByDiaBtn.onDown.AddListener(
             UpdateAllByDiamonds
            );

        updateAllByDiaBtn.onPressed.AddListener(
          () =>
          {
              pressedTime2 += Time.deltaTime;
              if (pressedTime2 >= 0.3f)
              {
                  UpdateAllByDiamonds(string.Empty);
              }
          }
          );

        updateAllByDiaBtn.onUp.AddListener(
            () =>
            {
                pressedTime2 = 0f;
            }
            );
    }

    /// <summary>
    /// Builds the unlocked heroes in dictionary order, finds the current one and steps by delta
    /// with wrap-around. Example with three unlocked heroes and the current one at index 0: delta
    /// -1 gives (0 - 1 + 3) % 3 = 2, the last one. If the current hero is not in the list, index
    /// stays 0, so the step starts from the first entry.
    /// </summary>
    private void SwitchHero(int delta)
    {
        List<HeroAttri> list = new List<HeroAttri>();

        foreach (var item in UserManager.Instance.userData.heroes)
        {
            if (item.Value.isUnlucked == true)
            {
                list.Add(item.Value);
            } 
        }

        int index = 0;

        for (int i = 0; i < list.Count; i++)
        {
            if (hero == list[i].name)
            {
                index = i;
            }
        }

        // Adding list.Count keeps the left operand non-negative for delta -1, since C# % keeps the
        // sign of the left side.
        hero = list[(index + delta + list.Count) % list.Count].name;

        UpdateHeroInfo(hero);


    }

    /// <summary>
    /// Maps the current hero to the color of block it spends. Two names share the blue count, and
    /// an unmatched name yields 0, which makes UpdateAll refuse the upgrade.
    /// </summary>
    private int ReturnHeroBlockCount()
    {
        switch (hero)
        {
            case "weilan":
                return UserManager.Instance.userData.blueBlockCount;
            case "xiaoxing":
                return UserManager.Instance.userData.purpleBlockCount;
            case "tiequan":
                return UserManager.Instance.userData.greenBlockCount;
            case "meiqi":
                return UserManager.Instance.userData.yellowBlockCount;
            case "chiyan":
                return UserManager.Instance.userData.redBlockCount;
            case "ultraman":
                return UserManager.Instance.userData.blueBlockCount;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Checks run before anything is spent: at least 3 blocks of the hero's color, then enough
    /// coins for the sum of the three equipment costs. Example: costs 100 + 80 + 50 = 230 with 200
    /// coins shows the coin tip, whose callback offers coins through an ad, and nothing changes.
    /// </summary>
    private void UpdateAll()
    {
        AdsManager.Instance.YouMengTally("clickUpgradeEquipTimes");

        if (ReturnHeroBlockCount() < 3)
        {
            TipManager.Instance.ShowTip("所需能量块不足");
            return;
        }
        else if (UserManager.Instance.userData.userCoinCount < UserManager.Instance.userData.heroes[hero].armUpExpendCoin + UserManager.Instance.userData.heroes[hero].armorUpExpendCoin + UserManager.Instance.userData.heroes[hero].energyUpExpendCoin)
        {
            TipManager.Instance.ShowTip("所需金币不足", () =>
            {
                AdsManager.Instance.GetFreeCoinByAds();
            });
            return;
        }

        // Deduction happens only after both checks pass, so a refused upgrade leaves blocks and
        // coins untouched. UseEnergyBlock must use the same mapping as ReturnHeroBlockCount, or
        // the check would guard a different count from the one spent.
        UseEnergyBlock();
        UserManager.Instance.userData.userCoinCount -= (UserManager.Instance.userData.heroes[hero].armUpExpendCoin + UserManager.Instance.userData.heroes[hero].armorUpExpendCoin + UserManager.Instance.userData.heroes[hero].energyUpExpendCoin);
        UpdateAllEquip();
    }

    private void UseEnergyBlock()
    {
        switch (hero)
        {
            case "weilan":
                UserManager.Instance.userData.blueBlockCount -= 3;
                break;
            case "xiaoxing":
                UserManager.Instance.userData.purpleBlockCount -= 3;
                break;
            case "tiequan":
                UserManager.Instance.userData.greenBlockCount -= 3;
                break;
            case "meiqi":
                UserManager.Instance.userData.yellowBlockCount -= 3;
                break;
            case "chiyan":
                UserManager.Instance.userData.redBlockCount -= 3;
                break;
            case "ultraman":
                UserManager.Instance.userData.blueBlockCount -= 3;
                break;
        }
    }

    /// <summary>
    /// Costs a single diamond and no blocks or coins; with zero diamonds it shows a tip whose
    /// callback offers diamonds through an ad.
    /// </summary>
    private void UpdateAllByDiamonds(string s)
    {
        AdsManager.Instance.YouMengTally("clickUpgradeEquipTimes");
        if (UserManager.Instance.userData.userDiamondsCount < 1)
        {
            TipManager.Instance.ShowTip("您的创世晶石不足！", () =>
            {
                AdsManager.Instance.GetFreeDiamondsByAds();
            });
            return;
        }

        UserManager.Instance.userData.userDiamondsCount--;
        UpdateAllEquip();
    }

    /// <summary>
    /// Both upgrade paths end here: each of the three equipment exps rises by one, then the hero
    /// and user displays are redrawn so the new counts and bars show at once.
    /// </summary>
    private void UpdateAllEquip()
    {
        UserManager.Instance.userData.heroes[hero].energyStoneExp++;
        UserManager.Instance.userData.heroes[hero].armExp++;
        UserManager.Instance.userData.heroes[hero].armorExp++;

        //更新英雄信息
        UpdateHeroInfo(hero);
        UpdateUserInfo();
    }

    /// <summary>
    /// 更新升级按钮提示
    /// </summary>
    /// <param name="btnTrans"></param>
    /// <param name="tips"></param>
    private void UpdateBtnTip(Transform btnTrans, string tips)
    {
        //展示金币不足

        GameObject coinLessTip = btnTrans.Find("coinLessTip").gameObject;

        // Each call clones the hidden template, so several tips can float at once; SetParent with
        // false keeps the template's local layout rather than its world position.
        Text newTipText = UnityEngine.Object.Instantiate(coinLessTip).GetComponent<Text>();

        newTipText.transform.SetParent(coinLessTip.transform.parent, false);

        newTipText.gameObject.SetActive(true);
        newTipText.text = tips;
        newTipText.GetComponent<RectTransform>().localPosition = new Vector3(0, -120, 0);
        Color c = newTipText.color;
        c.a = 1f;
        newTipText.color = c;
        // The tip stays fully opaque at y = -120 for one second, then rises to -50 while fading
        // over 0.5 s, and is destroyed when the fade completes.
        newTipText.GetComponent<RectTransform>().DOLocalMoveY(-50, 0.5f).SetDelay(1.0f);
        newTipText.DOFade(0, 0.5f).SetDelay(1.0f).OnComplete(
            () =>
            {
                newTipText.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(newTipText.gameObject);
            }
            );

    }

    public override void OnEnter()
    {
        // Repeats the lazy lookup from Start so entering works even if the panel is entered before
        // Start has run.
        if (canvasGroup == null)
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;

        // Reloads the hero from GameManager on every entry, discarding any switch made with the
        // arrow buttons during the previous visit.
        hero = GameManager.Instance.choicedHeroName;

        UpdateHeroInfo(hero);

        //更新玩家信息
        UpdateUserInfo();

        //左侧框和右侧框动画
        leftFream.localPosition = new Vector3(-1300f, leftFream.localPosition.y, leftFream.localPosition.z);
        rightFream.localScale = new Vector3(rightFream.localScale.x, 0, rightFream.localScale.z);

        // The frames were just placed in their closed state (left at x = -1300, right with zero Y
        // scale); the left now slides to -600, and only after it arrives does the right frame grow
        // to full height.
        leftFream.DOLocalMoveX(-600, 0.3f).OnComplete(
            () =>
            {
                rightFream.DOScaleY(1, 0.3f);
            }
            );

        print("升级装备界面的插屏广告");
    }

    /// <summary>
    /// Only the child of heroImage whose object name equals the hero name stays active, so each
    /// hero's picture must be a child named exactly like its key.
    /// </summary>
    private void UpdateHeroInfo(string name)
    {
        heroName.overrideSprite = UserManager.Instance.heroesSprite[name].heroNameInUpHero;

        for (int i = 0; i < heroImage.childCount; i++)
        {

            heroImage.GetChild(i).gameObject.SetActive(heroImage.GetChild(i).name == name ? true : false);
        }

        heroArm.overrideSprite = UserManager.Instance.heroesSprite[name].heroArm;
        heroArmMax.overrideSprite = UserManager.Instance.heroesSprite[name].heroArmMax;
        heroArmMaxName.overrideSprite = UserManager.Instance.heroesSprite[name].heroArmMaxName;
        heroArmMaxDetail.text = UserManager.Instance.userData.heroes[name].armDetail;

        heroArmor.overrideSprite = UserManager.Instance.heroesSprite[name].heroArmor;
        heroEnergyStone.overrideSprite = UserManager.Instance.heroesSprite[name].heroEnergyStone;

        // Attack, defence and HP bars share one scale: max is stat / level * 100 and value is the
        // stat, so the filled fraction equals level / 100. Example: attack 50 at level 5 gives max
        // 1000 and value 50, a 5% bar.
        armAttack.maxValue = (float)(UserManager.Instance.userData.heroes[name].armMaxAttack) / UserManager.Instance.userData.heroes[name].armLevel * 100;
         
        armAttack.value = (float)(UserManager.Instance.userData.heroes[name].armMaxAttack);

        armExp.maxValue = (float)(UserManager.Instance.userData.heroes[name].armUpNeedExp);
        armExp.value = (float)UserManager.Instance.userData.heroes[name].armExp;

        // Exp is shown as a floored percentage of the exp needed for the next level; 7 of 20 gives
        // 35%.
        armExpCount.text = Math.Floor(armExp.value / armExp.maxValue * 100) + "%";

        armAttackNum.text = UserManager.Instance.userData.heroes[name].armMaxAttack.ToString();

        armorDefence.maxValue = (float)(UserManager.Instance.userData.heroes[name].armorMaxDefence) / UserManager.Instance.userData.heroes[name].armorLevel * 100;
        armorDefence.value = (float)(UserManager.Instance.userData.heroes[name].armorMaxDefence);

        armorExp.maxValue = (float)(UserManager.Instance.userData.heroes[name].armorUpNeedExp);
        armorExp.value = (float)UserManager.Instance.userData.heroes[name].armorExp;

        armorExpCount.text = Math.Floor(armorExp.value / armorExp.maxValue * 100) + "%";
        armorDefenceNum.text = UserManager.Instance.userData.heroes[name].armorMaxDefence.ToString();

        energyStoneHp.maxValue = (float)(UserManager.Instance.userData.heroes[name].energyStoneHp) / UserManager.Instance.userData.heroes[name].energyStoneLevel * 100;
        energyStoneHp.value = (float)(UserManager.Instance.userData.heroes[name].energyStoneHp);

        energyStoneExp.maxValue = UserManager.Instance.userData.heroes[name].energyUpNeedExp;
        energyStoneExp.value = (float)(UserManager.Instance.userData.heroes[name].energyStoneExp);

        energyStoneExpCount.text = Math.Floor(energyStoneExp.value / energyStoneExp.maxValue * 100) + "%";

        energyHpNum.text = UserManager.Instance.userData.heroes[name].energyStoneHp.ToString();
    }

    /// <summary>
    /// 更新玩家的信息，包含玩家的金币、钻石和各种石头数量
    /// </summary>
    private void UpdateUserInfo()
    {
        userCoinCount.text = UserManager.Instance.userData.userCoinCount.ToString();
        userDiamondsCount.text = UserManager.Instance.userData.userDiamondsCount.ToString();
        redBlockCount.text = UserManager.Instance.userData.redBlockCount.ToString();
        blueBlockCount.text = UserManager.Instance.userData.blueBlockCount.ToString();
        yellowBlockCount.text = UserManager.Instance.userData.yellowBlockCount.ToString();
        purpleBlockCount.text = UserManager.Instance.userData.purpleBlockCount.ToString();
        greenBlockCount.text = UserManager.Instance.userData.greenBlockCount.ToString();
    }

    /// <summary>
    /// Hides the panel without deactivating it: zero alpha and no raycast blocking, both undone in
    /// OnEnter.
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0f;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Called by the return button after its closing tweens, so the pop happens once the animation
    /// has finished.
    /// </summary>
    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }


}//class_end
