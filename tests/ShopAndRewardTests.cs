/*
 * Checks the dragon, missions, the seven-day gift, the diamond shop, settings, ad rewards and the
 * login screens. Each test boots its own save and presses named buttons through Boot. ToMenu boots
 * twice so the intro flag is set, then clicks start. Unlike the menu tests, it adds no hero list
 * or skill icons. Obj builds the child objects that each panel's prefab holds (toggles, buttons,
 * texts), and the DragonPanel and DaysPanel helpers use it for their panels. Game events are
 * raised directly through EventCenter.Broadcast, and whole levels are played through the Level
 * helper.
 */
using System;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class ShopAndRewardTests : Play
    {
        static UserData Data => UserManager.Instance.userData;

        /// <summary>Second run (intro seen), cover page's start button: the main menu. Hero sprites as the scene holds them.</summary>
        void ToMenu()
        {
            Start();
            PlayerPrefs.SetInt("Introduction", 1);
            // Only the second boot sees the Introduction flag.
            Start();
            // Here sprites are added without skill icons, since these tests open no hero-training
            // panel.
            foreach (var h in Data.heroes.Keys) UserManager.Instance.heroesSprite[h] = new HeroSprite { name = h };
            Click("startBtn");
            Wait(1);
        }

        /// <summary>
        /// The cast throws if the panel registered under the type is of another class.
        /// </summary>
        static T Panel<T>(UIPanelType type) where T : BasePanel => (T)UIManager.Instance.GetPanel(type);
        static GameObject Obj(string name, Transform parent, params Type[] comps)
        {
            var go = new GameObject(name, comps);
            // Passing false keeps the child's local position and scale; a null parent leaves the
            // object at the scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
        static void Confirm() { Click("confirmBtn"); Wait(0.2f); }
        static string Tip => TipManager.Instance.tipDetailText.text;

        /// <summary>The dragon panel as its prefab holds it: three skill toggles, two buff buttons; UserManager's skill icons.</summary>
        static FieryDragonPanel DragonPanel()
        {
            var p = Panel<FieryDragonPanel>(UIPanelType.FieryDragonPanel);
            // There are three skill toggles, one per dragon stage. Each has an icon holding a
            // frame image, plus a tip object.
            p.skills = Enumerable.Range(0, 3).Select(i =>
            {
                var s = Obj("skill" + i, p.transform, typeof(Toggle));
                Obj("frame", Obj("icon", s.transform, typeof(Image)).transform, typeof(Image));
                Obj("tip", s.transform);
                return s;
            }).ToArray();
            // The two buff buttons sit under the buff frame. Each has a text child that receives
            // the offered buff's name.
            p.choiseBuffsBtn = Enumerable.Range(0, 2).Select(i => Obj("buff" + i, p.choiceBuffFream.transform, typeof(Button)).GetComponent<Button>()).ToArray();
            foreach (var b in p.choiseBuffsBtn) Obj("text", b.transform, typeof(Text));
            UserManager.Instance.DragonSkillIcons = new Sprite[3];
            return p;
        }

        [Fact]
        public void DragonUnlocksAfterThreeAdsThenFeedsUndoesAndTakesABuff()
        {
            ToMenu();
            DragonPanel();
            Data.greenBlockCount = 2;
            Click("fireDragonBtn");
            Wait(0.5f);
            // Three ads unlock the dragon, and the tip counts down per confirmed ad: 3/3, then
            // 2/3, and it is unlocked after the third.
            Assert.Contains("解锁还需观看广告 3 /3次", Tip);
            Confirm();
            Assert.Contains("解锁还需观看广告 2 /3次", Tip);
            Assert.False(Data.hasFieryDragon);
            Confirm();
            Confirm();
            Assert.True(Data.hasFieryDragon);
            Wait(0.5f);
            Assert.Contains("FieryDragonPanel(Clone)/dragonLevel_1: 孵化期0级", Screen);

            Click("useGreenBlockBtn");
            Wait(4);
            // One green block gives 50 exp (2 blocks → 1).
            Assert.Equal(50, Data.fieryDragon.dragonExp);
            Assert.Contains("greenBlockCount: x1", Screen);
            Click("returnGreenBlockBtn");
            Wait(4);
            // The first return gives the block back. A second return, with nothing fed, leaves 0
            // exp and 2 blocks.
            Click("returnGreenBlockBtn");
            Wait(4);
            Assert.Equal(0, Data.fieryDragon.dragonExp);
            Assert.Equal(2, Data.greenBlockCount);

            Click("useDiamondsBtn");
            Wait(4);
            // One diamond (100 → 99) feeds enough exp to pass a stage. The level-up stops at level
            // 4 with 16 exp while the game is paused (timeScale 0) for the new skill and the buff
            // choice.
            Assert.Equal(99, Data.userDiamondsCount);
            Assert.Equal(4, Data.fieryDragon.dragonLevel);
            Assert.Equal(16, Data.fieryDragon.dragonExp);   // the feeding waits while the game is paused for the buff
            Assert.Contains("newSkillName:  小火龙学会了新技能: 愤怒火球！", Screen);
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("buff0/text: 全员最小攻击力提升2%", Screen);
            // Choosing the first buff resumes time and stores its attack bonus. The held feeding
            // then finishes, leaving 176 exp (1000 − 824).
            Click("buff0");
            Wait(1);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(1, PlayerPrefs.GetInt("dragonAttackAddition"));
            Assert.Equal(1000 - 824, Data.fieryDragon.dragonExp);
            Click("useGreenBlockBtn");
            // Leaving the panel mid-animation still credits the block's full 50 exp.
            Click("FieryDragonPanel(Clone)/BG/ReturnBtn");    // before the bar has filled: the block's exp is all there
            Assert.Equal(1000 - 824 + 50, Data.fieryDragon.dragonExp);
            Assert.Equal(1, Data.greenBlockCount);
        }

        [Fact]
        public void DragonSkillFollowsItsStageAndFeedingStopsAtLevel45()
        {
            ToMenu();
            var p = DragonPanel();
            Data.hasFieryDragon = true;
            Data.fieryDragon.dragonLevel = 16;
            Data.fieryDragon.dragonExp = 100;
            Data.greenBlockCount = 1;
            Click("fireDragonBtn");
            Wait(0.5f);
            // Level 16 is in the growth stage. The exp label shows the dragon's upgradeNeedExp as
            // the target.
            Assert.Contains("dragonLevel_1: 成长期16级", Screen);
            Assert.Contains("dragonExpCount: (100/" + Data.fieryDragon.upgradeNeedExp + ")", Screen);
            // Toggle.Click returns whether the toggle accepted the click. Engine.Step lets the
            // change apply before dragonSkill is read.
            Assert.True(p.skills[1].GetComponent<Toggle>().Click());
            Engine.Step();
            Assert.Equal(1, Data.dragonSkill);
            Assert.False(p.skills[2].GetComponent<Toggle>().Click());   // the adult dragon's skill is not learnt yet
            Assert.Equal(1, Data.dragonSkill);

            // Level 45 is the cap. Neither diamonds nor a green block change anything: diamonds,
            // blocks, level and exp all stay as they were.
            Data.fieryDragon.dragonLevel = 45;
            Click("useDiamondsBtn");
            Wait(0.5f);
            Assert.Equal("火龙等级已满，无需继续升级！", Tip);
            Click("useGreenBlockBtn");
            Wait(1);
            Assert.Equal(100, Data.userDiamondsCount);
            Assert.Equal(1, Data.greenBlockCount);
            Assert.Equal(45, Data.fieryDragon.dragonLevel);
            Assert.Equal(100, Data.fieryDragon.dragonExp);
        }

        /// <summary>
        /// Going by the texts asserted below, item 0 is the kill-50-enemies mission and item 1 the
        /// boss mission.
        /// </summary>
        static MissionPanel Missions => Panel<MissionPanel>(UIPanelType.MissionPanel);
        static Button Receive(int mission) => Missions.list_allObj[mission].transform.Find("ReceiveBtn").GetComponent<Button>();
        static string ItemText(int mission, string part) => Missions.list_allObj[mission].transform.Find(part).GetComponent<Text>().text;

        [Fact]
        public void MissionCountsTheBossKillAndPaysItsDiamondsOnce()
        {
            ToMenu();
            Click("taskBtn");
            Wait(0.5f);
            Assert.Equal("击败1个首领(0/1)", ItemText(1, "MissionDetail"));
            Assert.False(Receive(1).interactable);
            Click("MissionPanel(Clone)/returnBtn");
            // A level with one enemy is entered with the chosen hero. The Y key opens the pause
            // menu, and giving up returns to the main menu.
            Level.Hero("ultraman");
            Level.Build(() => new[] { Level.Enemy(5) });
            Level.Enter("ultraman");
            Key(KeyCode.Y);                             // the level is left by the pause menu
            Click("giveUpBtn");
            Click("exitBtn");
            Wait(1);
            // Both kills are counted by the missions while the menu is shown.
            EventCenter.Broadcast("KillBoss");         // as a boss's death does
            EventCenter.Broadcast("KillEnemies");
            Click("taskBtn");
            Wait(0.5f);
            Assert.Equal("击败1个首领(1/1)", ItemText(1, "MissionDetail"));
            Assert.Equal("击败50个敌人(1/50)", ItemText(0, "MissionDetail"));
            Assert.Equal("未达成", Receive(0).GetComponentInChildren<Text>().text);
            Assert.Equal("领取", Receive(1).GetComponentInChildren<Text>().text);
            // The boss mission pays 20 diamonds (100 → 120). A second claim only shows the
            // already-claimed tip.
            Assert.True(Receive(1).Click());
            Wait(0.5f);
            Assert.Equal("奖励已领取，请查收！", Tip);
            Assert.Equal(120, Data.userDiamondsCount);
            Receive(1).Click();
            Wait(0.5f);
            Assert.Equal("该任务奖励已领取过，请明日再来！", Tip);
            Assert.Equal(120, Data.userDiamondsCount);
            int coins = Data.userCoinCount;
            // The coin offer's event adds 5000 coins.
            EventCenter.Broadcast("forCoinsByTip");    // as a confirmed tip offer does
            Assert.Equal(coins + 5000, Data.userCoinCount);
        }

        [Fact]
        public void AKillCountsOnceWithBothMissionAndGiftPanelsOpened()
        {
            ToMenu();
            // The kill event is broadcast after both the mission and gift panels have been opened
            // and closed. It must still raise the mission count by exactly one.
            DaysPanel();
            Click("taskBtn");
            Wait(0.5f);
            Click("MissionPanel(Clone)/returnBtn");
            Wait(0.5f);
            Click("DailyReward");
            Wait(0.5f);
            EventCenter.Broadcast("KillEnemies");
            Assert.Equal(1, Data.missions[0].currentTimes);
        }

        /// <summary>The gift panel as its prefab holds it: seven days (mark, icon, amount), the reward box, and its two
        /// claim buttons wired to GetDaysToClickReward(false/true).</summary>
        static SevenDaysRewardPanel DaysPanel()
        {
            var p = Panel<SevenDaysRewardPanel>(UIPanelType.SevenDaysRewardPanel);
            // There are seven amount texts, one per gift day. Day 0 pays 200 diamonds, and the day
            // 1 claim below unlocks xiaoxing.
            string[] amounts = { "200", "", "20000", "20000", "200", "20000", "999" };
            p.Days = Enumerable.Range(0, 7).Select(i =>
            {
                // Child 0 of each day is its mark, which the tests read to see which day is due.
                var d = Obj("Day" + i, p.fream, typeof(Image));
                Obj("mark", d.transform, typeof(Image));
                Obj("icon", d.transform, typeof(Image));
                Obj("amount", d.transform, typeof(Text)).GetComponent<Text>().text = amounts[i];
                return d;
            }).ToArray();
            Obj("title", p.RewardPanel.transform);
            var box = Obj("box", p.RewardPanel.transform).transform;
            Obj("label", box);
            var item = Obj("item", box).transform;
            Obj("icon", item, typeof(Image));
            Obj("count", item, typeof(Text));
            Obj("times", item);
            // Claiming plainly passes false and the doubled claim passes true, matching the
            // prefab's wiring.
            p.GetNow.onClick.AddListener(() => p.GetDaysToClickReward(false));
            p.DoubleGet.onClick.AddListener(() => p.GetDaysToClickReward(true));
            return p;
        }

        [Fact]
        public void SevenDayGiftDoubledByAnAdOncePerDayThenTheNextDay()
        {
            ToMenu();
            var p = DaysPanel();
            Click("DailyReward");
            Wait(0.5f);
            Assert.True(p.Days[0].transform.GetChild(0).gameObject.activeSelf);
            Assert.False(p.Days[1].transform.GetChild(0).gameObject.activeSelf);
            Click("DoubleGet");
            Wait(1.5f);
            // The doubled first-day gift is 2 × 200 = 400, so 100 becomes 500. A further plain
            // claim on the same day pays nothing, and YetGetTimes stays at 1.
            Assert.Equal(500, Data.userDiamondsCount);
            Assert.Contains("RewardPanel/box/item/count: 400", Screen);
            Assert.Contains("MainPanel(Clone)/userDiamondsCount: 500", Screen);
            Click("GetNow");
            Assert.Equal(500, Data.userDiamondsCount);
            Assert.Equal(1, PlayerPrefs.GetInt("YetGetTimes"));

            // A last-claim time one day back makes the next opening treat the gift as due again,
            // marking day 1.
            PlayerPrefs.SetString("preGetTimes", DateTime.Now.AddDays(-1).ToString());   // a day later
            Click("SevenDaysRewardPanel(Clone)/returnBtn");
            Wait(0.5f);
            Click("DailyReward");
            Wait(0.5f);
            Assert.True(p.Days[1].transform.GetChild(0).gameObject.activeSelf);
            Assert.False(Data.heroes["xiaoxing"].isUnlucked);
            Click("GetNow");
            // The day 1 gift unlocks a hero instead of paying diamonds, and the claim count
            // becomes 2.
            Assert.True(Data.heroes["xiaoxing"].isUnlucked);
            Assert.Equal(2, PlayerPrefs.GetInt("YetGetTimes"));
        }

        [Fact]
        public void DiamondShopAddsTheTierWithItsGift()
        {
            ToMenu();
            var p = Panel<RechargePanel>(UIPanelType.RechargePanel);
            // There are six price tiers, named tier0 to tier5. Tier 2 is the one pressed below.
            p.rechargeBtns = Enumerable.Range(0, 6).Select(i => Obj("tier" + i, p.transform, typeof(Button)).GetComponent<Button>()).ToArray();
            MainPanel.instance.rechargeBtn.onClick.AddListener(() => MainPanel.instance.OnPushPanel("RechargePanel"));   // the scene's wiring
            Click("rechargeBtn");
            Wait(0.5f);
            Click("tier2");
            Wait(0.5f);
            Assert.Contains("是否花费<color=yellow> 68 </color>元购买<color=yellow> 1150 </color>", Tip);
            Confirm();
            // Tier 2 sells 1150 diamonds, and the total granted is 1230, so the tier's gift is 80.
            // 100 + 1230 = 1330.
            Assert.Contains("您一共获得<color=yellow> 1230 </color>个创世晶石", Tip);
            Click("vipBtn");
            Wait(0.5f);
            Assert.Equal("至尊特权功能暂未开启，敬请期待！", Tip);
            Click("RechargePanel(Clone)/BG/Fream/ReturnBtn");
            Wait(0.5f);
            Assert.Equal(1330, Data.userDiamondsCount);
            Assert.Contains("MainPanel(Clone)/userDiamondsCount: 1330", Screen);
            // Returning closes the shop, so its tier buttons are no longer listed.
            Assert.DoesNotContain("tier2]", Screen);
        }

        [Fact]
        public void SettingsSetAndKeepVolumesAndAskBeforeQuitting()
        {
            ToMenu();
            Click("mainSettingBtn");
            Wait(0.5f);
            var p = Panel<MainSettingPanel>(UIPanelType.MainSettingPanel);
            Assert.Equal(1f, p.musicVolume.value);
            // Setting the slider values runs their change handlers. These set both audio sources'
            // volumes and store the music volume in PlayerPrefs.
            p.musicVolume.value = 0.3f;     // the player drags the sliders
            p.sfxVolume.value = 0.6f;
            Assert.Equal(0.3f, GlobalAudioPlayer.audioPlayer.musicSource.volume);
            Assert.Equal(0.6f, GlobalAudioPlayer.audioPlayer.sfxSource.volume);
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("SetMusicVolume"));
            Click("ExitBtn");
            Wait(0.5f);
            Assert.Equal("确认退出游戏？", Tip);
            // Cancelling leaves quitRequested false. Only the confirmed exit sets it.
            Click("cancelBtn");
            Assert.False(Application.quitRequested);
            Click("ContinueBtn");
            Wait(0.5f);
            Assert.DoesNotContain("ExitBtn]", Screen);
            Click("mainSettingBtn");
            Wait(0.5f);
            // The reopened panel shows the volumes that were set, not the default 1.
            Assert.Equal(0.3f, p.musicVolume.value);
            Assert.Equal(0.6f, p.sfxVolume.value);
            Click("ExitBtn");
            Wait(0.5f);
            Confirm();
            Assert.True(Application.quitRequested);
        }

        /// <summary>MainPanel's free-reward buttons as the scene wires them (no code adds their listeners).</summary>
        static void WireFreeButtons()
        {
            MainPanel.instance.freeCoinBtn.onClick.AddListener(AdsManager.Instance.GetFreeCoinByAds);
            MainPanel.instance.freeDiamondsBtn.onClick.AddListener(AdsManager.Instance.GetFreeDiamondsByAds);
            MainPanel.instance.addPowerBtn.onClick.AddListener(AdsManager.Instance.GetPowerByAds);
            // The add-coin button opens the tip that trades diamonds for coins.
            MainPanel.instance.addCoinBtn.onClick.AddListener(TipManager.Instance.ChoiseUseValue);
        }

        [Fact]
        public void VideosAndTipOffersPayAtOnceOffAndroid()
        {
            ToMenu();
            WireFreeButtons();
            Data.userPower = 10;
            Click("freeCoinBtn");
            Wait(0.5f);
            Assert.StartsWith("每天10次观看广告领取金币", Tip);
            // Off Android the video counts as watched at once: the coin reward is paid as soon as
            // the offer is confirmed.
            Confirm();
            Assert.Equal("免费金币已到账", Tip);
            Click("freeDiamondsBtn");
            Confirm();
            Click("addPowerBtn");
            Confirm();
            Assert.Equal("体力已补充", Tip);
            Wait(1);
            // 1000 + 5000 coins and 100 + 100 diamonds. Power goes from 10 to 16.
            Assert.Contains("userCoinCount: 6000", Screen);
            Assert.Contains("userDiamondsCount: 200", Screen);
            Assert.Contains("userPowerValue: 16", Screen);

            // Back in the menu from a won level, one time in four a tip offers a video's reward: the level is won again until one shows.
            Data.userPower = 60;
            Level.Hero("ultraman", 1000);
            Level.Build(() => new[] { Level.Enemy(1.8f) });
            Level.Enter("ultraman");
            Tip offer = null;
            for (int round = 0; round < 12 && offer == null; round++)
            {
                // From the second round on, the level is restarted from the menu. Boot.Click is
                // called unchecked for skipBtn, because a skip button may not be present.
                if (round > 0) { MainPanel.instance.gameStartBtn.gameObject.SetActive(true); Click("gameStartBtn"); Wait(8); Boot.Click("skipBtn"); }
                Key(KeyCode.J);
                Wait(9);
                Boot.Click("skipBtn");
                Wait(5);
                Click("getRewardBtn");
                Wait(0.5f);
                Boot.Click("skipBtn");
                // An offer is found when the shown tip's text matches a tip that carries an event
                // label. That label decides what confirming pays.
                offer = Data.tips.FirstOrDefault(t => t.eventLabel != "" && t.messageDetail == Tip);
            }
            int coins = Data.userCoinCount, diamonds = Data.userDiamondsCount;
            int level = Data.heroes["ultraman"].heroLevel, arm = Data.heroes["ultraman"].armLevel, locked = Data.heroes["chiyan"].heroLevel;
            Confirm();
            Assert.Equal(coins + (offer.eventLabel == "forCoinsByTip" ? 5000 : 0), Data.userCoinCount);
            Assert.Equal(diamonds + (offer.eventLabel == "forDiamondsByTip" ? 200 : 0), Data.userDiamondsCount);
            Assert.Equal(level + (offer.eventLabel == "forUpgradeAllHeros" ? 1 : 0), Data.heroes["ultraman"].heroLevel);
            Assert.Equal(arm + (offer.eventLabel == "forUpgradeEquips" ? 1 : 0), Data.heroes["ultraman"].armLevel);
            // Only the reward named by the label changes. A locked hero keeps its level even under
            // the all-heroes upgrade.
            Assert.Equal(locked, Data.heroes["chiyan"].heroLevel);
        }

        [Fact]
        public void FreeDiamondsStopAtTenADayAndComeBackTheNextDay()
        {
            ToMenu();
            WireFreeButtons();
            for (int k = 0; k < 10; k++) { Click("freeDiamondsBtn"); Confirm(); }
            // Ten ads at 100 diamonds each: 100 + 1000 = 1100. The eleventh is refused and pays
            // nothing.
            Assert.Equal(1100, Data.userDiamondsCount);
            Click("freeDiamondsBtn");
            Confirm();
            Assert.Equal("您今日获取免费晶石已达上限，请明日再来", Tip);
            Assert.Equal(1100, Data.userDiamondsCount);
            // The diamond ads do not count toward the coin ad counter.
            Assert.Equal(0, Data.getCoinByAdsTime);

            PlayerPrefs.SetString("NowDayTime", "2000-1-1");   // the next start is on another day
            // Only a boot is needed: the new-day reset runs at start. It clears the counter but
            // keeps the diamonds.
            Start();
            Assert.Equal(0, Data.getDiamondsByAdsTime);
            Assert.Equal(1100, Data.userDiamondsCount);
        }

        [Fact]
        public void NotEnoughDiamondsFeedsNothingAndOffersFreeDiamonds()
        {
            ToMenu();
            WireFreeButtons();
            DragonPanel();
            Data.hasFieryDragon = true;
            Data.userDiamondsCount = 1;
            Click("addCoinBtn");
            Wait(0.5f);
            Click("addBtn");
            Wait(0.2f);
            // The add button raises the trade to 2 diamonds for 200 coins, which is more than the
            // one diamond owned.
            Assert.Contains("是否使用<color=yellow> 2 </color>创世晶石兑换<color=yellow> 200 </color>金币？", Tip);
            Confirm();
            Assert.Equal("您的创世晶石不足！", Tip);
            // The shortage tip leads to the free-diamond ad. Confirming it gives 1 + 100 = 101
            // diamonds, and no coins are traded.
            Confirm();
            Assert.StartsWith("每天10次观看广告领取晶石", Tip);
            Confirm();
            Assert.Equal(101, Data.userDiamondsCount);
            Assert.Equal(1000, Data.userCoinCount);

            Data.userDiamondsCount = 0;
            Click("fireDragonBtn");
            Wait(0.5f);
            // With no diamonds, feeding does nothing: exp and diamonds both stay at 0.
            Click("useDiamondsBtn");
            Wait(2);
            Assert.Equal(0, Data.fieryDragon.dragonExp);
            Assert.Equal(0, Data.userDiamondsCount);
        }

        [Fact]
        public void LoginRegistrationAndRealNameScreensCheckEmptyFields()
        {
            Start();
            // The login cover is pushed directly on the first run, before any menu exists.
            UIManager.Instance.PushPanel(UIPanelType.LoginCoverUI);
            Wait(0.2f);
            Click("LoginCoverUI(Clone)/loginBtn");
            Wait(0.2f);
            Click("LoginUI(Clone)/loginBtn");
            Wait(0.5f);
            Assert.Equal("账号或密码不能为空！", Tip);
            Click("LoginUI(Clone)/regesterBtn");
            Wait(0.2f);
            var reg = Panel<RegesterUI>(UIPanelType.RegesterUI);
            reg.idInputField.text = "1001";
            reg.passwordInputField.text = "pw";
            Click("RegesterUI(Clone)/regesterBtn");
            Wait(0.5f);
            // Registration is refused while the confirm-password field is empty, with the same
            // empty-field tip.
            Assert.Equal("账号或密码不能为空！", Tip);
            reg.confirmPsdInputField.text = "pw";
            Click("RegesterUI(Clone)/regesterBtn");
            Wait(0.2f);
            // With all three fields filled, registering closes the registration panel. Logging in
            // then closes the login panel and leaves the cover page's start button.
            Assert.DoesNotContain("RegesterUI(Clone)/regesterBtn]", Screen);
            var login = Panel<LoginUI>(UIPanelType.LoginUI);
            login.idInputField.text = "1001";
            login.passwordInputField.text = "pw";
            Click("LoginUI(Clone)/loginBtn");
            Wait(0.2f);
            Assert.DoesNotContain("LoginUI(Clone)", Screen);
            Assert.Contains("CoverPagePanel(Clone)/startBtn]", Screen);

            UIManager.Instance.PushPanel(UIPanelType.LoginCoverUI);
            Wait(0.2f);
            Click("touristsBtn");
            Wait(0.5f);
            Assert.Equal("游客体验模式", TipManager.Instance.tipTitleText.text);
            // Confirming the guest-mode tip opens real-name verification.
            Confirm();
            var ver = Panel<VerificationUI>(UIPanelType.VerificationUI);
            Click("VerificationUI(Clone)/regesterBtn");
            Wait(0.5f);
            Assert.Equal("姓名或证件号不能为空！", Tip);
            ver.nameInputField.text = "张三";
            ver.idInputField.text = "110101";
            Click("VerificationUI(Clone)/regesterBtn");
            Wait(0.5f);
            // Name and ID fields alone are not enough: the privacy toggle must also be checked
            // before the panel closes.
            Assert.Equal("请确认勾选同意用户隐私政策", Tip);
            ver.confirmToggle.isOn = true;
            Click("VerificationUI(Clone)/regesterBtn");
            Wait(0.2f);
            Assert.DoesNotContain("VerificationUI(Clone)", Screen);
            Assert.Contains("CoverPagePanel(Clone)/startBtn]", Screen);
        }
    }
}
