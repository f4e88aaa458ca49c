/*
 * Drives the main menu through the host's Boot calls and checks its effects on UserData, the tip
 * text, the Screen dump and the active scene. Run boots a process on the test's save folder and
 * adds the hero sprites and hero buttons that the scene holds. It then clicks the cover page's
 * start button. ToMenu boots once before Run so that the intro flag is already set. Tests call Run
 * again midway to check that coins, power, day counters and missions carry over into a new
 * process. BuildLevelSelect reads Menu, so it must come after the menu is up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>Main menu (coins, diamonds, power, daily reset), team choice, level select, progress across runs.</summary>
    public class MenuTests : Play
    {
        /// <summary>
        /// These read the UserManager, TipManager and UIManager singletons on each access, so after
        /// every Start they point at the new run's objects.
        /// </summary>
        static UserData Data => UserManager.Instance.userData;
        static string Tip => TipManager.Instance.tipDetailText.text;
        static MainPanel Menu => (MainPanel)UIManager.Instance.GetPanel(UIPanelType.MainMenu);
        /// <summary>
        /// The 0.2 s wait gives the next tip or panel game time to appear before the caller asserts
        /// on it.
        /// </summary>
        static void Confirm() { Click("confirmBtn"); Wait(0.2f); }

        /// <summary>A run on this save (intro seen) up to the main menu, with what the scene holds: UserManager's hero
        /// sprites and the hero buttons, named after the heroes, in the hidden hero-choice panel.</summary>
        protected void Run()
        {
            // This is a new process on the same Save folder, so everything the earlier runs stored
            // is loaded again.
            Start();
            // Each hero key in the save gets a sprite entry with four empty skill-icon slots,
            // matching the four skill icons that the hero panel shows.
            foreach (var h in Data.heroes.Keys) UserManager.Instance.heroesSprite[h] = new HeroSprite { name = h, skillsIcon = new Sprite[4] };
            // The hero buttons are named after their hero keys, which lets Click("chiyan") find
            // them. They follow the dictionary's key order, and tests index roleBtns in that same
            // order.
            var list = Engine.BlankChild(Menu.choiceHeroPanel.gameObject, "heroList");
            Menu.roleBtns = Data.heroes.Keys.Select(h => Engine.BlankChild(list, h).AddComponent<Button>()).ToArray();
            // The panel starts hidden so that choiseHeroBtn has to open it, as in the scene.
            Menu.choiceHeroPanel.gameObject.SetActive(false);
            Click("startBtn");
            Wait(1);
        }

        /// <summary>First run leaves the cover page unclicked; the intro counts as seen, so the next run is the menu.</summary>
        protected void ToMenu()
        {
            Start();
            // The flag is written between the two boots, so only the boot inside Run sees it and
            // goes straight to the cover page.
            PlayerPrefs.SetInt("Introduction", 1);
            Run();
        }

        /// <summary>The level select as MainPanel's prefab holds it: three chapter pages, each with a LevelScroll whose level
        /// prefab the panel clones; the page arrows are ScrollPage's buttons; the start button is MainPanel's.</summary>
        static void BuildLevelSelect()
        {
            // Templates live under an inactive holder, so only their clones under the pages are
            // active.
            var prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            var p = Engine.BlankChild(Menu.choiceLevelPanel.gameObject, "ChoiceLevelPanel").AddComponent<ChoiceLevelPanel>();
            var pages = p.chapterScroll.Find("Viewport/Content").gameObject;
            // There is one page per chapter, named page0, page1 and so on. The clones then show up
            // under paths such as page1/LevelScroll/Viewport/Content/1_2.
            for (int i = 0; i < Data.chapters.Length; i++)
            {
                var ls = Engine.BlankChild(Engine.BlankChild(pages, "page" + i), "LevelScroll").AddComponent<LevelScroll>();
                ls.content = ls.transform.Find("Viewport/Content");
                ls.levelPrefab = Engine.BlankChild(prefabs, "level");
            }
            // The panel's own start button is removed and MainPanel's is used instead, so a single
            // gameStartBtn exists for Click to press.
            Object.Destroy(p.gameStartBtn);
            p.gameStartBtn = Menu.gameStartBtn.gameObject;
            p.bonusPic = new Sprite[2];
            p.bonusItem = Engine.BlankChild(prefabs, "bonusItem");
            // Two bonus slots, slot0 and slot1, under levelInfoBg/bonus match the two bonus
            // sprites above.
            for (int i = 0; i < 2; i++) Engine.BlankChild(p.levelInfoBg.Find("bonus").gameObject, "slot" + i);
            var sp = p.chapterPage;
            // ScrollPage's own arrows, toggle list and list item are destroyed. Paging then runs
            // over the chapter pages, moved by the panel's rightBtn and leftBtn, with no page
            // toggles.
            foreach (var f in new Component[] { sp.nextPage, sp.prePage, sp.toggleList, sp.listItem.transform }) Object.Destroy(f.gameObject);
            sp.listItem = pages;
            sp.nextPage = p.rightBtn;
            sp.prePage = p.leftBtn;
            sp.toggleList = null;
        }

        [Fact]
        public void MainMenuShowsCoinsDiamondsAndPowerAndPowerComesBackWithPlayTime()
        {
            ToMenu();
            // A fresh save starts at 1000 coins, 100 diamonds and 18 power.
            Assert.Contains("MainPanel(Clone)/userCoinCount: 1000\n", Screen);
            Assert.Contains("MainPanel(Clone)/userDiamondsCount: 100\n", Screen);
            Assert.Contains("MainPanel(Clone)/userPowerValue: 18\n", Screen);

            Data.userPower = 15;                    // one point back per 30 minutes of play, counted across runs
            // 1000 s is under half an hour, so power stays at 15.
            Wait(1000);
            Assert.Contains("userPowerValue: 15\n", Screen);
            // The 1000 s before the restart plus 750 s and 30 s after it come to about half an
            // hour, so the point only appears if play time is counted across the two runs.
            Run();
            Wait(750);
            Assert.Contains("userPowerValue: 15\n", Screen);
            Wait(30);
            Assert.Contains("userPowerValue: 16\n", Screen);
            // After the point is gained, 60 more seconds are far short of the next half hour, so
            // power stays at 16.
            Wait(60);
            Assert.Contains("userPowerValue: 16\n", Screen);
        }

        [Fact]
        public void AdCountersAndMissionsResetOnANewDayOnly()
        {
            ToMenu();
            Data.getCoinByAdsTime = 10;
            Data.getDiamondsByAdsTime = 4;
            Data.getPowerByAdsTime = 10;
            Data.missions[0].currentTimes = 7;
            Data.missions[1].missionBonusGot = true;
            Run();                                  // same day: kept
            Assert.Equal(10, Data.getCoinByAdsTime);
            Assert.Equal(7, Data.missions[0].currentTimes);
            // Setting a stored day in the past makes the next boot treat it as a new day.
            PlayerPrefs.SetString("NowDayTime", "2000-1-1");
            Run();                                  // the next day
            // On the new day all three ad counters return to 0, and missions lose both their
            // progress and their claimed flag.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Data.getCoinByAdsTime, Data.getDiamondsByAdsTime, Data.getPowerByAdsTime });
            Assert.Equal(0, Data.missions[0].currentTimes);
            Assert.False(Data.missions[1].missionBonusGot);
        }

        [Fact]
        public void TeamOfUpToThreeHeroesAndAHeroUnlockedWithDiamonds()
        {
            ToMenu();
            Click("choiseHeroBtn");
            Click("ultraman");
            // The first hero chosen takes team slot 1.
            Assert.Contains("heroList/ultraman/choice_id: 1\n", Screen);

            Click("chiyan");                        // locked: 300 diamonds, 100 owned
            Wait(0.2f);
            Assert.Contains("是否花费<color=yellow> 300 </color>晶石解锁该英雄", Tip);
            // With too few diamonds, confirming spends nothing and leads to the ad offer for free
            // diamonds instead.
            Confirm();
            Assert.StartsWith("每天10次观看广告领取晶石", Tip);
            Assert.Equal(100, Data.userDiamondsCount);
            Assert.False(Data.heroes["chiyan"].isUnlucked);
            Click("cancelBtn");

            Data.userDiamondsCount = 1000;
            foreach (var h in new[] { "chiyan", "weilan", "meiqi" }) { Click(h); Wait(0.2f); Confirm(); }
            // Three unlocks at 300 each: 1000 − 900 = 100.
            Assert.Equal(100, Data.userDiamondsCount);
            Assert.True(Data.heroes["meiqi"].isUnlucked);
            // Only the fifth button, the one hero still locked, keeps its lock mark shown.
            Assert.Equal(new[] { false, false, false, false, true }, Menu.roleBtns.Select(b => b.transform.Find("suo").gameObject.activeSelf));
            // The menu's diamond label catches up with the new count a second later.
            Wait(1);
            Assert.Contains("MainPanel(Clone)/userDiamondsCount: 100\n", Screen);

            foreach (var h in new[] { "chiyan", "weilan", "meiqi" }) Click(h);
            // The team holds three heroes. After the first hero, chiyan takes slot 2 and weilan
            // slot 3. Meiqi, as a fourth, then replaces weilan in slot 3.
            Assert.Equal(new[] { "ultraman", "chiyan", "meiqi" }, Menu.roleChoicedBtns.Select(b => b.name));   // the fourth takes the third's place
            Assert.DoesNotContain("weilan/choice_id", Screen);
            // Clicking a chosen hero again removes it from the team, and meiqi moves up to slot 2.
            Click("chiyan");
            Assert.Contains("heroList/meiqi/choice_id: 2\n", Screen);
            Assert.DoesNotContain("chiyan/choice_id", Screen);
            Click("closeHeroBtn");
            Wait(0.5f);
            Assert.DoesNotContain("heroList", Screen);
        }
    
        [Fact]
        public void ChapterAndLevelChosenThenStartedForOnePowerThroughLoading()
        {
            ToMenu();
            // All of chapter 0 and the first two levels of chapter 1 are unlocked, so 1-2 is the
            // last open level and 1-3 the first locked one.
            foreach (var l in Data.chapters[0].levels.Concat(Data.chapters[1].levels.Take(2))) l.isUnlucked = true;
            BuildLevelSelect();
            Click("choiseHeroBtn");
            Click("ultraman");
            Click("choiseLevelBtn");
            Wait(0.5f);
            Assert.Contains("ChoiceLevelPanel/chapterTitle: 序章\n", Screen);
            Assert.Contains("page0/LevelScroll/Viewport/Content/0_2/LevelTitle: 0-2 城市街道\n", Screen);
            Click("rightBtn");
            Assert.Contains("ChoiceLevelPanel/chapterTitle: 第一章\n", Screen);
            // Moving to chapter 1 selects 1-2, which shows monster level 7. Picking 1-1 below
            // shows 6.
            Assert.Contains("levelInfoBg/monsterLevel: 怪物等级   :   7  级\n", Screen);   // the level nearest the first locked one: 1-2
            Assert.False(Menu.choiceLevelPanel.Find("ChoiceLevelPanel/chapterScroll/Viewport/Content/page1/LevelScroll/Viewport/Content/1_2/lock").gameObject.activeSelf);
            Assert.True(Menu.choiceLevelPanel.Find("ChoiceLevelPanel/chapterScroll/Viewport/Content/page1/LevelScroll/Viewport/Content/1_3/lock").gameObject.activeSelf);
            Click("1_1");
            Assert.Contains("levelInfoBg/monsterLevel: 怪物等级   :   6  级\n", Screen);
            Assert.Contains("levelInfoBg/RecommendAttack: 推荐战斗力：<color=yellow>5000</color><color=white>/600</color>\n", Screen);
            Click("gameStartBtn");
            Wait(0.5f);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            // Starting costs one power: 18 → 17. About eight seconds of loading then reach the
            // level's scene.
            Assert.Equal(17, Data.userPower);
            Wait(8);
            Assert.Equal("Level1_1", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void NoStartOnALockedLevelWithoutAHeroOrWithoutPower()
        {
            ToMenu();
            BuildLevelSelect();
            Click("choiseLevelBtn");
            Wait(0.5f);
            // On a fresh save only the first level is unlocked.
            Click("0_2");                           // locked
            Click("gameStartBtn");
            Wait(0.5f);
            // The start checks come in this order: locked level, then an empty team, then power.
            // Each check stops the start with its own tip.
            Assert.Equal("该关卡未解锁！", Tip);
            Click("0_1");
            Click("gameStartBtn");
            Wait(0.5f);
            Assert.Equal("请选择至少一个英雄出战！", Tip);
            Assert.Contains("heroList/ultraman]", Screen);   // the hero choice opens
            Click("ultraman");
            Data.userPower = 0;
            Click("gameStartBtn");
            Wait(0.5f);
            Assert.Equal("您的体力不足！", Tip);
            Assert.NotEqual("Loading", SceneManager.GetActiveScene().name);
            // Confirming the low-power tip brings the ad offer for power, which adds nothing by
            // itself.
            Confirm();                              // the offer of power for an ad
            Assert.StartsWith("每天10次观看广告获取体力", Tip);
            Assert.Equal(0, Data.userPower);
        }
    
        [Fact]
        public void HeroTrainingUnlocksAndLevelsWithCardsAndDiamonds()
        {
            ToMenu();
            var p = (UpdateRolePanel)UIManager.Instance.GetPanel(UIPanelType.UpdateRolePanel);   // the prefab's cards and skill icons
            // The cards are in the prefab's order (green, blue, red, purple, orange) and named so
            // that Click("blueCard") finds the blue card.
            p.CardBtns = new[] { "green", "blue", "red", "purple", "orange" }.Select(c => Engine.BlankChild(p.gameObject, c + "Card").AddComponent<Button>()).ToArray();
            p.heroSkill_icons = Enumerable.Range(1, 4).Select(i => Engine.BlankChild(p.gameObject, "skill" + i).AddComponent<Image>()).ToArray();
            Data.blueExpCardNum = 1;
            Click("heroPanelBtn");
            Wait(0.5f);
            Assert.Contains("UpdateRolePanel(Clone)/heroLevel: 等级：  1\n", Screen);
            Assert.Contains("/currentAttack: 4\n", Screen);
            Assert.Contains("/uppedAttack: 8\n", Screen);
            // A level 1 hero needs 100 exp. 200 exp reaches level 2, and the remaining 100 counts
            // toward the 200 needed for level 3. Attack goes from 4 to 8.
            Click("blueCard");                      // 200 exp: level 2 (needs 100), 100 of 200 left
            Wait(3);
            Assert.Contains("/heroLevel: 等级：  2\n", Screen);
            Assert.Contains("/currentAttack: 8\n", Screen);
            Assert.Contains("/currentExpNum: (100 / 200)\n", Screen);
            Assert.Contains("/blueExpCardNum: x0\n", Screen);
            // With no orange card, the one-level upgrade uses a green card: 2 → 1.
            Data.greenExpCardNum = 2;               // no orange card: the one-level upgrade spends a green one
            Click("updateOneLevelBtn");
            Wait(3);
            Assert.Contains("/heroLevel: 等级：  3\n", Screen);
            Assert.Equal(1, Data.greenExpCardNum);
            Click("blueCard");
            Wait(0.2f);
            Assert.Equal("蓝色经验卡不足", Tip);
            Click("skill1");
            Wait(0.2f);
            Assert.StartsWith("技能名称:技能一\n技能描述:", Tip);
            Click("cancelBtn");

            // Moving left reaches chiyan, which is still locked, so the unlock panel shows. The
            // unlock costs 300 diamonds, and 100 are owned.
            Click("leftBtn");                       // chiyan, locked: 300 diamonds
            Wait(0.5f);
            Assert.True(p.unluckHeroPanel.gameObject.activeSelf);
            Click("unluckBtn");
            Wait(0.2f);
            Assert.Equal("您的创世晶石不足！", Tip);
            Click("cancelBtn");
            Data.userDiamondsCount = 1000;
            Click("unluckBtn");
            // 1000 − 300 leaves 700 diamonds, and the unlock panel closes.
            Wait(0.5f);
            Assert.True(Data.heroes["chiyan"].isUnlucked);
            Assert.False(p.unluckHeroPanel.gameObject.activeSelf);
            Click("UpdateRolePanel(Clone)/addDiamondsBtn");
            // One diamond (700 → 699) gives 2500 exp. Starting from level 1, this ends at level 7
            // with 395 of 705 exp. The 15 s wait lets the exp bar animation finish.
            Click("useDiamondsBtn");                // 2500 exp from level 1: level 7 with 395 of 705
            Wait(15);
            Assert.Contains("/heroLevel: 等级：  7\n", Screen);
            Assert.Contains("/diamondsNum: x699\n", Screen);
            Assert.Equal((7, 395), (Data.heroes["chiyan"].heroLevel, Data.heroes["chiyan"].currentExp));
            // Moving away and back reloads the labels from the saved hero data.
            Click("rightBtn");
            Click("leftBtn");
            Assert.Contains("/currentExpNum: (395 / 705)\n", Screen);
        }
    
        [Fact]
        public void EquipmentUpgradedWithBlocksAndCoinsOrADiamond()
        {
            ToMenu();
            // Equipment upgrades stay closed until the hasArmor flag is set.
            Click("updateArmorBtn");
            Wait(0.2f);
            Assert.Equal("装备升级功能在完成0-3关卡后解锁！", Tip);
            Click("cancelBtn");
            Data.hasArmor = true;                   // level 0-3 cleared
            Data.blueBlockCount = 4;                // ultraman's colour
            var u = Data.heroes["ultraman"];
            // Upgrading everything charges the three parts' coin costs together.
            int cost = u.armUpExpendCoin + u.armorUpExpendCoin + u.energyUpExpendCoin;
            Click("updateArmorBtn");
            Wait(0.5f);
            Key(KeyCode.G);                         // updateAllBtn
            // One blue block goes to each of the three parts (4 → 1). The arm gains 1 exp, shown
            // as 50% of 2, while the armor and the energy stone each reach level 2.
            Assert.Contains("UpdateEquipPanel(Clone)/userCoinCount: " + (1000 - cost) + "\n", Screen);
            Assert.Contains("UpdateEquipPanel(Clone)/blueBlockCount: 1\n", Screen);
            Assert.Contains("UpdateEquipPanel(Clone)/armExpCount: 50%\n", Screen);
            Assert.Equal((1, 2, 2), (u.armExp, u.armorLevel, u.energyStoneLevel));
            // One block is not enough for another upgrade of all parts.
            Key(KeyCode.G);
            Wait(0.2f);
            Assert.Equal("所需能量块不足", Tip);
            Click("cancelBtn");
            Key(KeyCode.H);                         // updateAllByDiaBtn
            Assert.Contains("UpdateEquipPanel(Clone)/userDiamondsCount: 99\n", Screen);
            // Upgrading with one diamond (100 → 99) takes the arm from 1 exp to level 2 with 0
            // exp.
            Assert.Equal((2, 0), (u.armLevel, u.armExp));
            Data.blueBlockCount = 3;
            Data.userCoinCount = 10;
            Key(KeyCode.G);
            Wait(0.2f);
            Assert.Equal("所需金币不足", Tip);
            // When coins are short, no blocks are spent either.
            Assert.Equal(3, Data.blueBlockCount);
            Click("cancelBtn");
            var m = Data.heroes["meiqi"];
            m.isUnlucked = true;
            m.energyStoneLevel = 4;                 // needs 5
            m.energyStoneExp = 3;
            Click("leftBtn");
            // Energy stone exp 3 of the 5 needed at level 4 shows as 60%.
            Assert.Contains("UpdateEquipPanel(Clone)/energyStoneExpCount: 60%\n", Screen);
        }
    
        [Fact]
        public void InitialDataThatCouldNotBeCopiedIsCopiedOnTheNextRun()
        {
            var file = System.IO.Path.Combine(Application.streamingAssetsPath, "InitialUserData.json");
            // With the initial data moved away during the first boot, nothing gets copied to the
            // save. The finally block puts the file back even if the boot throws.
            System.IO.File.Move(file, file + ".away");
            try { Start(); } finally { System.IO.File.Move(file + ".away", file); }
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Save, "InitialUserData.json")));
            // The next boot copies the initial data, so the first level is unlocked and 1000 coins
            // are present.
            Start();
            Assert.True(Data.chapters[0].levels[0].isUnlucked);
            Assert.Equal(1000, Data.userCoinCount);
        }

        [Fact]
        public void SecondRunShowsTheCoinsDiamondsAndPowerTheFirstLeft()
        {
            ToMenu();
            BuildLevelSelect();
            Click("choiseHeroBtn");
            Click("chiyan");                        // too few diamonds: 100 more for an ad
            Wait(0.2f);
            // The first confirm turns the 300-diamond unlock down into the ad offer. The second
            // confirm takes 100 diamonds: 100 → 200.
            Confirm();
            Confirm();
            Click("ultraman");
            Click("choiseLevelBtn");
            Wait(0.5f);
            Click("gameStartBtn");                  // level 0-1 for one power
            Wait(1);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);

            // The new process shows what the first run left: coins untouched, 200 diamonds, and 17
            // power after one start.
            Run();
            Assert.Contains("MainPanel(Clone)/userCoinCount: 1000\n", Screen);
            Assert.Contains("MainPanel(Clone)/userDiamondsCount: 200\n", Screen);
            Assert.Contains("MainPanel(Clone)/userPowerValue: 17\n", Screen);
        }
    }
}
