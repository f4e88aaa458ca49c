/*
 * Builds and refreshes the chapter and level selection screen. Awake asks every chapter page's
 * LevelScroll to build its level list. OnEnable animates the frame and start button in, moves to
 * the stored chapter and refreshes it. Each press of the left or right button reads the page index
 * from chapterPage again. That refresh finds the first locked level, updates the ad-unlock flags
 * and writes the chosen chapter and level into GameManager. It then fills each level row with its
 * title, stars and lock. The return button animates everything out, hides the parent and sometimes
 * shows an ad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ChoiceLevelPanel : MonoBehaviour
{
    [HideInInspector]
    public List<Button> levelBtns = new List<Button>();

    public Text chapterTitle;

    public Transform chapterScroll;

    public ScrollPage chapterPage;

    public Button leftBtn;

    public Button rightBtn;

    /// <summary>
    /// Chapter page index that UpdatePageInfo last read from chapterPage. It picks which child of
    /// the chapter content is filled.
    /// </summary>
    private int index;

    public Transform fream;

    public Button returnBtn;

    public Transform map;

    public GameObject gameStartBtn;

    public Transform levelInfoBg;

    public static ChoiceLevelPanel instance;

    [Header("各种奖励物的图片")]
    public Sprite[] bonusPic;

    public GameObject bonusItem;

    /// <summary>
    /// Chapter and level of the first locked level found by GetAdsUnluckLevel. UpdatePageInfo
    /// passes them to LevelScroll.ShowLevelInfo.
    /// </summary>
    private int tempChapterIndex;

    private int tempLevelIndex;

    private void Awake()
    {
        // The static instance is set in Awake, so other scripts can reach the panel before its
        // Start runs.
        instance = this;
        UpdateLevels();
    }

    private void Start()
    {
        returnBtn.onClick.AddListener(() =>
        {
            // The parent is deactivated only after the 0.3 s shrink finishes, so the panel is
            // hidden at the end of the close animation.
            fream.transform.DOScale(0.0f, 0.3f).OnComplete(() => 
            {
                transform.parent.gameObject.SetActive(false);

                #region 回到大厅界面的banner广告
                if (AdsManager.Instance != null)
                {
                    print("回到大厅界面的banner广告");
                    System.Random random = new System.Random();
                    // Next(0, 100) gives 0..99, and num < 20 matches 20 of those 100 values.
                    // Depending on the current SDK type, either a timed full video or an
                    // interstitial is shown.
                    int num = random.Next(0, 100);

                    //概率应该是20%
                    if (num < 20)
                    {
                        //不固定类型广告
                        if (CytarenSdk.Instance.CurrentSdkType == AdSdkType.ERSANSAN)
                        {
                            CytarenSdk.PlayFullVideoTime();
                        }
                        else
                        {
                            CytarenSdk.Instance.ShowInterstitial();
                        }
                    }
                }
                #endregion
            });
            // -800 slides the start button out of view; OnEnable slides it back to -325 and
            // reactivates it first.
            gameStartBtn.transform.DOLocalMoveY(-800.0f, 0.3f).OnComplete(() => 
            {
                gameStartBtn.SetActive(false);
            });
           
        });

        // Both arrows use the same handler because it reads the page index from chapterPage
        // instead of stepping it.
        leftBtn.onClick.AddListener(UpdatePageInfo);
        rightBtn.onClick.AddListener(UpdatePageInfo);
    }

    /// <summary>
    /// 更新界面信息
    /// </summary>
    private void UpdatePageInfo()
    {
        index = (int)chapterPage.nowindex;

        GameManager.Instance.choicedChapterIndex = index;
        // Changing chapter always resets the chosen level to 1.
        GameManager.Instance.choicedLevelIndex = 1;

        // These defaults stay in place when every level is unlocked, because GetAdsUnluckLevel
        // only overwrites them when it finds a locked level.
        tempChapterIndex = UserManager.Instance.userData.chapters.Length - 1;
        tempLevelIndex = 4;
        GetAdsUnluckLevel();

        chapterTitle.text = UserManager.Instance.userData.chapters[index].chapterName;
        for (int i = 0; i < UserManager.Instance.userData.chapters[index].levels.Length; i++)
        {
            // Rows are found by child order, so the LevelScroll content must hold level rows in
            // the same order as the chapter's levels array.
            Transform levelInfo = chapterScroll.Find("Viewport/Content").GetChild(index).Find("LevelScroll/Viewport/Content").GetChild(i);
            //标题
            (levelInfo.Find("LevelTitle")).GetComponent<Text>().text = UserManager.Instance.userData.chapters[index].chapterID +"-"+ UserManager.Instance.userData.chapters[index].levels[i].level_id + " " + UserManager.Instance.userData.chapters[index].levels[i].levelName;
            
            //设置星星背景透明
            for (int j = 0; j < levelInfo.Find("getStars").childCount; j++)
            {
                // All star toggles are cleared first, then the first getStarCount are switched on.
                // For example, 2 stars turns on children 0 and 1. The count must not exceed the
                // number of star children.
                levelInfo.Find("getStars").GetChild(j).GetComponent<Toggle>().isOn = false;
            }
            
            //处理背景星星
            for (int j = 0; j < UserManager.Instance.userData.chapters[index].levels[i].getStarCount; j++)
            {
                levelInfo.Find("getStars").GetChild(j).GetComponent<Toggle>().isOn = true;
            }
            
            //显示锁
            levelInfo.Find("lock").gameObject.SetActive(!UserManager.Instance.userData.chapters[index].levels[i].isUnlucked);

            //定位到距离要解锁的关卡最近的关卡
            chapterScroll.Find("Viewport/Content").GetChild(index).Find("LevelScroll").GetComponent<LevelScroll>().ShowLevelInfo(tempChapterIndex + "_" + tempLevelIndex);
        }
    }

    /// <summary>
    /// 得到与广告解锁的关卡
    /// </summary>
    private void GetAdsUnluckLevel()
    {
        for (int i = 0; i < UserManager.Instance.userData.chapters.Length; i++)
        {
            for (int j = 0; j < UserManager.Instance.userData.chapters[i].levels.Length; j++)
            {
                // Each level writes its lock state onto the level before it. At j = 0, Max keeps
                // the index at 0, so level 0 gets its own value. For example, with levels 0 and 1
                // unlocked and level 2 locked, level 1 gets canReadAdsUnluck true. The scan then
                // stops at (0, 2).
                UserManager.Instance.userData.chapters[i].levels[Mathf.Max(0, j - 1)].canReadAdsUnluck = !UserManager.Instance.userData.chapters[i].levels[j].isUnlucked;
                if (!UserManager.Instance.userData.chapters[i].levels[j].isUnlucked)
                {
                    tempChapterIndex = i;
                    tempLevelIndex = j;
                    // The return ends the scan at the first locked level, so flags on later levels
                    // and chapters are left as they were.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 更新关卡列表
    /// </summary>
    private void UpdateLevels()
    {
        for (int i = 0; i < chapterScroll.Find("Viewport/Content").childCount; i++)
        {
            // Each chapter page is given its child index as the chapter number, so page order must
            // match the chapter order.
            chapterScroll.Find("Viewport/Content").GetChild(i).Find("LevelScroll").GetComponent<LevelScroll>().UpdateLevels(i);
        }
    }

    public void OnEnable()
    {
       // The frame starts at zero scale so it grows from nothing to 1.1 each time the panel is
       // shown.
       fream.localScale = new Vector3(0.0f, 0.0f, 0.0f);
       fream.transform.DOScale(1.1f, 0.3f);

       gameStartBtn.SetActive(true);
       gameStartBtn.transform.DOLocalMoveY(-325.0f, 0.3f);
       // The page is moved before UpdatePageInfo, which reads its index back from chapterPage.
       chapterPage.ChangePageByIndex(GameManager.Instance.choicedChapterIndex);
       UpdatePageInfo();
    }

    private void OnDisable()
    {
    }
}
