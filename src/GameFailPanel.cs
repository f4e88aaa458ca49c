/*
 * Shows the defeat screen as two sliding pages, and the give-up button swaps the first page for
 * the second. OnEnter makes the CanvasGroup visible and clickable, slides page one in, fills the
 * recommended power from the saved level data and shows the bonus items. OnExit hides the panel,
 * resets both pages and destroys those items. Every slide tween uses SetUpdate(true), so the pages
 * move even while Time.timeScale is zero.
 */
using DG.Tweening;
using Helper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameFailPanel : BasePanel
{
    public Button giveUpBtn;
    public Button rebornBtn;
    public Button tryAgainBtn;
    public Button exitBtn;

    [Header("推荐战力")]
    public Text swardCount;

    public Transform bonus;
    //页面1
    public Transform failPanel_1;

    public Transform failPanel_2;
    /// <summary>
    /// Fetched in both Start and OnEnter, whichever runs first, so either can use it.
    /// </summary>
    private CanvasGroup canvasGroup;

    private void Start()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        giveUpBtn.onClick.AddListener(GiveUp);
        rebornBtn.onClick.AddListener(HeroReborn);
        tryAgainBtn.onClick.AddListener(TryAgain);
        exitBtn.onClick.AddListener(ExitToMenu);
    }

    private void TryAgain()
    {
        OnClosePanel();
        SceneManager.LoadScene("Loading");
    }

    private void ExitToMenu()
    {
        OnClosePanel();
        ReturnToMenu();
        MonoSingleton<AdsManager>.Instance.YouMengTally("deathWithoutRebornTimes");
    }

    private void ReturnToMenu()
    {
        UIManager.Instance.PushPanel(UIPanelType.MainMenu);
        MonoSingleton<EnemyWaveSystem>.Instance.ClearEnemys();
        MonoSingleton<TipManager>.Instance.ShowEncourageTip();
    }

    private void HeroReborn()
    {
        // The revive is not done here: the callback given to PlayVideo passes the key
        // forRebornHeros to AdsManager.doAdsCallback.
        CytarenSdk.PlayVideo(() => { MonoSingleton<AdsManager>.Instance.doAdsCallback("forRebornHeros"); });
    }

    private void GiveUp()
    {
        // Page one leaves to x=-1600 while page two is activated, placed at x=1600 and slid to 0,
        // both in 0.3 s.
        failPanel_1.DOLocalMoveX(-1600, 0.3f).SetUpdate(true);
        failPanel_2.gameObject.SetActive(true);
        failPanel_2.localPosition = new Vector3(1600, failPanel_2.localPosition.y,
            failPanel_2.localPosition.z);
        failPanel_2.DOLocalMoveX(0, 0.3f).SetUpdate(true);
    }

    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        // Page one starts at x=1600 and slides to 0 in 0.3 s; its y and z are copied from page
        // two.
        failPanel_1.localPosition =
            new Vector3(1600, failPanel_2.localPosition.y, failPanel_2.localPosition.z);
        failPanel_1.DOLocalMoveX(0, 0.3f).SetUpdate(true);
        // choicedLevelIndex is used 1-based here: level 3 of chapter index 1 reads
        // chapters[1].levels[2].
        swardCount.text = UserManager.Instance.userData
            .chapters[MonoSingleton<GameManager>.Instance.choicedChapterIndex]
            .levels[MonoSingleton<GameManager>.Instance.choicedLevelIndex - 1]
            .recommendSword.ToString();

        MonoSingleton<GameManager>.Instance.ShowBonus(bonus);
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        failPanel_1.DOLocalMoveX(0, 0.3f).SetUpdate(true);
        // Page two is switched off only once its slide back to x=1600 completes.
        failPanel_2.DOLocalMoveX(1600, 0.3f).SetUpdate(true).OnComplete(() =>
        {
            failPanel_2.gameObject.SetActive(false);
        });
        // Unity's Destroy takes effect at the end of the frame, so childCount stays fixed during
        // the loop and every child is reached.
        for (int i = 0; i < bonus.childCount; i++)
        {
            Destroy(bonus.GetChild(i).gameObject);
        }
    }

    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }
}
