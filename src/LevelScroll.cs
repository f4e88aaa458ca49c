/*
 * Fills a chapter's level list and shows details of the chosen level. UpdateLevels creates one
 * button per level, registers it in ChoiceLevelPanel.instance.levelBtns and routes its click to
 * ShowLevelInfo by button name. ShowLevelInfo highlights that button, stores the level for the
 * game manager and fills the info panel from user data.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelScroll : MonoBehaviour
{
    public Transform content;
    public GameObject levelPrefab;

    public void UpdateLevels(int chapterIndex)
    {
        for (int i = 0; i < UserManager.Instance.userData.chapters[chapterIndex].levels.Length; i++)
        {
            var go = Instantiate(levelPrefab);

            // The name encodes the chapter and the 1-based level, so chapter 2 at level index 0
            // gives "2_1"; ShowLevelInfo parses it back.
            go.name = chapterIndex + "_" + (i + 1);
            go.transform.SetParent(content);
            go.transform.localScale = levelPrefab.transform.localScale;

            var button = go.GetComponent<Button>();
            ChoiceLevelPanel.instance.levelBtns.Add(button);

            button.onClick.AddListener(() =>
            {
                ShowLevelInfo(button.name);
            });
        }
    }

    public void ShowLevelInfo(string buttonName)
    {
        for (int i = 0; i < ChoiceLevelPanel.instance.levelBtns.Count; i++)
        {
            var btn = ChoiceLevelPanel.instance.levelBtns[i];
            btn.transform.Find("choicedFream").gameObject.SetActive(btn.name==buttonName);
        }

        // For "2_3" the chapter is 2, the level index is 2 and choicedLevelIndex becomes 3; Max
        // keeps a level number of 0 from giving -1.
        var chapterIndex = int.Parse(buttonName.Split('_')[0]);
        var levelIndex = Mathf.Max(0, int.Parse(buttonName.Split('_')[1]) - 1);

        // 选通关标记传到游戏数据中
        Helper.MonoSingleton<GameManager>.Instance.choicedLevelIndex = levelIndex + 1;

        // 关卡具体信息面板
        var infoBg = ChoiceLevelPanel.instance.levelInfoBg;
        infoBg.Find("monsterLevel").GetComponent<Text>().text = "怪物等级   :   " + 
            UserManager.Instance.userData.chapters[chapterIndex].levels[levelIndex].monsterLevel + "  级";

        // 战利品列表清空
        for (int i = 0; i < infoBg.Find("bonus").transform.childCount; i++)// parent
        {
            for (int j = 0; j < infoBg.Find("bonus").transform.GetChild(i).childCount; j++)// item
            {
                Destroy(infoBg.Find("bonus").transform.GetChild(i).GetChild(j).gameObject);
            }
        }

        // The i-th bonus goes into slot i and its number indexes bonusPic, so a level needs no
        // more bonuses than there are slots.
        for (int i = 0; i < UserManager.Instance.userData.chapters[chapterIndex].levels[levelIndex].bonusNums.Count; i++)
        {
            var item = Instantiate(ChoiceLevelPanel.instance.bonusItem);
            item.transform.SetParent(infoBg.Find("bonus").transform.GetChild(i));
            item.GetComponent<Image>().overrideSprite = ChoiceLevelPanel.instance.bonusPic[
                UserManager.Instance.userData.chapters[chapterIndex].levels[levelIndex].bonusNums[i]];
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
        }

        // 推荐战力
        infoBg.Find("RecommendAttack").GetComponent<Text>().text = "推荐战斗力：<color=yellow>5000</color><color=white>/" +
            UserManager.Instance.userData.chapters[chapterIndex].levels[levelIndex].recommendSword + "</color>";
    }
}
