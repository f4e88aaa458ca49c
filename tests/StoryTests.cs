// Story dialogues, intro and chapter titles, level tutorials and guides.
using System;
using System.Collections.Generic;
using System.Linq;
using AI.FSM;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test starts the game, builds what the scenes need with Kit or BossLevel, steps time
    /// with Wait, then checks screen text, PlayerPrefs keys and the user data's level and chapter
    /// flags.
    /// </summary>
    public class StoryTests : Play
    {
        /// <summary>
        /// SetParent with worldPositionStays false keeps the new object's local values, and the
        /// given name is what later lookups by path, such as Transform.Find, match.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>What the scenes hold for a level to start, minimal: the hero prefab (saved inactive), the HUD's
        /// hero button, control buttons with the joystick and energy bars, each level's camera; the level's guide
        /// script is put on the level as its scene would.</summary>
        static void Kit(Action<GameObject> level = null)
        {
            const string hero = "ultraman";
            // The components are added to the loaded prefab asset, so copies the game makes from
            // it later in the run carry them.
            var prefab = Resources.Load<GameObject>("Heroes/" + hero);
            foreach (var t in new[] { typeof(Rigidbody2D), typeof(HealthSystem), typeof(HeroAnimation), typeof(HeroControl), typeof(HeroCombat), typeof(SkillManager) })
                prefab.AddComponent(t);
            // Copies instantiated from an inactive prefab also start inactive.
            prefab.SetActive(false);
            // The combat component's heroControl field is set to the sibling control component
            // added just above.
            prefab.GetComponent<HeroCombat>().heroControl = prefab.GetComponent<HeroControl>();
            prefab.transform.Find("heroControl").SetParent(null);
            // Registers the prefab in the sprite table under the hero's key, so the name ultraman
            // resolves to it.
            UserManager.Instance.heroesSprite[hero] = new HeroSprite { name = hero, heroPrefab = prefab };
            var d = Dialogues.instance;
            // One empty child per role name goes under the role animation holder, so a lookup of
            // any of these names finds an object.
            foreach (var role in new[] { "aoteman", "yite", "huolong", "jieboshi", "meiqi" })
                Child(d.roleAnis.gameObject, role);
            foreach (var part in new Component[] { d.dialogueFream.transform, d.speakAsideFream.transform, d.nextBtn, d.skipBtn, d.roleA.transform, d.roleB.transform, d.roleAnis })
                part.transform.SetParent(d.bg.transform, false);     // the dialogue box's parts sit on its background
            // Each detail text sits inside its own frame, so hiding a frame also hides its text.
            d.dialogueDetail.transform.SetParent(d.dialogueFream.transform, false);
            d.speakAsideDetail.transform.SetParent(d.speakAsideFream.transform, false);
            // The HUD prefab gets the children GamingPanel is handed: one hero icon holding a
            // button named after the hero, one cooldown picture and text, the control buttons and
            // three energy sliders.
            var hud = Resources.Load<GameObject>("UIPanel/GamingPanel");
            var gp = hud.GetComponent<GamingPanel>();
            var icon = Child(hud, "heroIcon");
            var btn = Child(icon, hero);
            btn.AddComponent<Image>();
            gp.heroBtns.Add(btn.AddComponent<Button>());
            gp.heroIcons = new[] { icon.transform };
            gp.heroCDPics = new[] { Child(hud, "cdPic").AddComponent<Image>() };
            gp.heroCDTexts = new[] { Child(hud, "cdText").AddComponent<Text>() };
            // controlBtns keeps this order, so controlBtns[0] is PlayerJoystick, the one that gets
            // the ETCJoystick.
            var names = new[] { "PlayerJoystick", "normalAttack", "skill1", "skill2", "skill3", "dragonSkill", "powerSkill" };
            gp.controlBtns = names.Select(n => Child(hud, n)).ToArray();
            gp.controlBtns[0].AddComponent<ETCJoystick>();
            // Three children all named energy, each with its own Slider.
            gp.energys = Enumerable.Range(0, 3).Select(_ => Child(hud, "energy").AddComponent<Slider>()).ToArray();
            // The handler stays subscribed for the rest of the run, so it fires on every later
            // scene load, not only the first level.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Loading and menu scenes are passed over; only scenes whose names start with
                // Level get a camera.
                if (!scene.name.StartsWith("Level")) return;
                // The MainCamera tag makes this the camera Camera.main returns, which Level1_1's
                // test reads inside its callback.
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                cam.AddComponent<CameraFollow>();
                // The level's root is found by the scene's name, e.g. Level0_1, and passed to the
                // test's callback; with no callback nothing more happens.
                level?.Invoke(GameObject.Find(scene.name));
            };
        }

        /// <summary>A second run: the menu, then level c-l started as the level choice and start button do.</summary>
        void MenuThenLevel(int c, int l, Action<GameObject> level)
        {
            // The first Start runs the game once; setting Introduction to 1 before the second
            // Start makes that second run open as a returning player's.
            Start();
            PlayerPrefs.SetInt("Introduction", 1);
            Start();
            // Kit comes after the second Start so its changes land in the run the test plays.
            Kit(level);
            Click("startBtn");
            Wait(0.5f);
            // The chosen-hero list is replaced by one ultraman button, so the level starts with
            // that hero whatever the menu held.
            MainPanel.instance.roleChoicedBtns.Clear();
            MainPanel.instance.roleChoicedBtns.Add(Child(MainPanel.instance.gameObject, "ultraman").AddComponent<Button>());
            // Loading then opens the level these indices name: c = 1, l = 5 gives Level1_5, the
            // name asserted 8 s later.
            GameManager.Instance.choicedChapterIndex = c;
            GameManager.Instance.choicedLevelIndex = l;
            SceneManager.LoadScene("Loading");
            Wait(8);
            Assert.Equal("Level" + c + "_" + l, SceneManager.GetActiveScene().name);
        }

        /// <summary>The level won (the game's N test key), its end dialogue skipped if any, the reward collected.</summary>
        static void WinAndCollect()
        {
            // N wins the level; 8 s later any entry holding "Detail: " means an end dialogue is
            // up, and it is skipped before the reward is taken.
            Key(KeyCode.N);
            Wait(8);
            if (Screen.Contains("Detail: ")) Click("skipBtn");
            Wait(1);
            Click("getRewardBtn");
            Wait(1);
        }

        /// <summary>
        /// Chapters count from 0 but levels from 1, so LevelData(0, 1) is chapters[0].levels[0],
        /// the prologue's first level.
        /// </summary>
        static global::Level LevelData(int c, int l) => UserManager.Instance.userData.chapters[c].levels[l - 1];
        /// <summary>
        /// A path missing under the HUD throws a NullReferenceException rather than returning
        /// false.
        /// </summary>
        static bool Active(string path) => GamingPanel.instance.transform.Find(path).gameObject.activeSelf;

        [Fact]
        public void PrologueStartDialogueWithNextAndSkipThenEnemiesAndAttackGuide()
        {
            Start();
            LevelGuide1 guide = null;
            // The guide and one hidden enemy are added through Kit's sceneLoaded hook when
            // Level0_1 loads; until then guide is null.
            Kit(level => { guide = level.AddComponent<LevelGuide1>(); guide.enemys = new[] { Child(level, "enemy") }; guide.enemys[0].SetActive(false); });
            Click("startBtn");
            Wait(19);
            Assert.Equal("Level0_1", SceneManager.GetActiveScene().name);
            Wait(2);
            Assert.Contains("speakAsideDetail: 序章", Screen);
            Assert.False(guide.enemys[0].activeSelf);
            Click("nextBtn");                           // the first press shows the whole line at once
            Wait(0.2f);
            // The second press moves on to the following lines.
            Click("nextBtn");
            Wait(3);
            Assert.Contains("我不会让你们伤害这座城市！", Screen);
            // The key 0-1startComplete is 0 while the last line shows and 1 right after the final
            // press, so it is written as the dialogue closes.
            Assert.Equal(0, PlayerPrefs.GetInt("0-1startComplete"));
            Click("nextBtn");
            Assert.Equal(1, PlayerPrefs.GetInt("0-1startComplete"));
            Assert.True(guide.enemys[0].activeSelf);    // the start dialogue's end shows the first enemies
            Wait(8);
            Assert.Contains("Detail: 一个神秘", Screen);
            // The second dialogue is skipped; 1.5 s later no aside text remains and the attack
            // guide is up.
            Click("skipBtn");
            Wait(1.5f);
            Assert.DoesNotContain("speakAsideDetail", Screen);
            Assert.True(Active("Guides/Guide1"));      // the attack key guide with the attack key
            Assert.True(Active("normalAttack"));
        }

        [Fact]
        public void PrologueWinAwakeningStartsMenuGuideResumedOnNextRun()
        {
            Start();
            Kit(level => level.AddComponent<LevelGuide1>());
            // A Guide1 object whose MakeGuide step targets the menu's taskBtn is put under
            // GameRoot; its progress is read back from the PlayerPrefs key Guide1.
            Child(GameObject.Find("GameRoot"), "Guide1").AddComponent<MakeGuide>().guideList.Add(new GuideUI(null, "GameRoot/Canvas/MainPanel(Clone)/taskBtn"));
            Click("startBtn");
            // 22 s reach the prologue's start dialogue, which is then skipped.
            Wait(22);
            Click("skipBtn");
            // Introduction is still unset while the prologue plays; it reads 1 only after the
            // awakening dialogue.
            Assert.False(PlayerPrefs.HasKey("Introduction"));
            WinAndCollect();
            Assert.Contains("Detail: ", Screen);      // the awakening dialogue 0_1.jm
            Click("skipBtn");
            Assert.True(LevelData(0, 1).jmComplete);
            Assert.True(LevelData(0, 1).guideComplete);
            Assert.Equal(1, PlayerPrefs.GetInt("Introduction"));
            Assert.Equal(0, PlayerPrefs.GetInt("Guide1"));   // started, waiting for its step

            Start();                                           // next run: the menu resumes the guide
            // Start builds a fresh run, so the Guide1 object is made again for it.
            Child(GameObject.Find("GameRoot"), "Guide1").AddComponent<MakeGuide>().guideList.Add(new GuideUI(null, "GameRoot/Canvas/MainPanel(Clone)/taskBtn"));
            Click("startBtn");
            // On this run the menu moves Guide1 from 0 to 1.
            Assert.Equal(1, PlayerPrefs.GetInt("Guide1"));
        }

        [Fact]
        public void Chapter2TitleThenDragonGuidesCallBackThroughTheChain()
        {
            // Chapter index 1, level 5 is that chapter's last level, so its win marks chapters[1]
            // complete and shows the next chapter's title.
            MenuThenLevel(1, 5, level => level.AddComponent<LevelGuide10>());
            // The DragonGuide1 step targets the menu's fireDragonBtn, the click the guide waits
            // for.
            Child(GameObject.Find("GameRoot"), "DragonGuide1").AddComponent<MakeGuide>().guideList.Add(new GuideUI(null, "GameRoot/Canvas/MainPanel(Clone)/fireDragonBtn"));
            WinAndCollect();
            Wait(5);
            Assert.Contains("introduction: 第二章", Screen);
            Assert.True(UserManager.Instance.userData.chapters[1].isCompleted);
            Assert.True(LevelData(1, 5).guideComplete);           // played once: a replay leaves it out
            Wait(6);
            Assert.Contains("一只小火龙从蛋里孵了出来", Screen);
            Click("skipBtn");
            // DragonGuide1 is 0 once its dialogue is skipped and 1 only after fireDragonBtn is
            // clicked.
            Assert.Equal(0, PlayerPrefs.GetInt("DragonGuide1"));
            Wait(2);
            Assert.DoesNotContain("speakAsideDetail", Screen);   // waits for the dragon button
            Click("fireDragonBtn");
            Assert.Equal(1, PlayerPrefs.GetInt("DragonGuide1"));
            Wait(1.5f);
            Click("skipBtn");                                             // dialogue dragon1; DragonGuide2 has no steps
            Wait(2.5f);
            // DragonGuide2 has no steps, so it reads 1 as soon as the dragon1 dialogue is skipped.
            Assert.Equal(1, PlayerPrefs.GetInt("DragonGuide2"));
            Assert.Contains("小火龙可以在战斗中召唤出来帮忙", Screen);     // dragon2 opened from dragon1's end stays open
        }

        [Fact]
        public void PrologueFinaleMarksLevel0_5()
        {
            LevelGuide5 guide = null;
            MenuThenLevel(0, 5, level => guide = level.AddComponent<LevelGuide5>());
            Wait(2);
            // Two seconds into the level, N wins it.
            Key(KeyCode.N);
            Wait(8);
            Assert.Contains("Detail: 最后的怪", Screen);      // 0_5.dialogend in place of the end dialogue
            Click("skipBtn");
            Wait(1);
            Click("getRewardBtn");
            Wait(2);
            Assert.Contains("introduction: ", Screen);  // PrologueOver1
            // 40 s let the finale intro run to its end, after which the chosen chapter has moved
            // to 1.
            Wait(40);
            Assert.Equal(1, GameManager.Instance.choicedChapterIndex);
            Assert.True(UserManager.Instance.userData.chapters[0].isCompleted);
            Assert.True(LevelData(0, 5).guideComplete);
            // Level 1-5's flag stays false, so the finale marks only its own level.
            Assert.False(LevelData(1, 5).guideComplete);
        }

        [Fact]
        public void FlashAfterAwakeningThenDialogue()
        {
            MenuThenLevel(0, 4, level => level.AddComponent<LevelGuide4>());
            // The instance is kept before the win so both passes check the same white screen.
            var click = UICameraClick.Instance;
            WinAndCollect();
            Wait(0.5f);
            // Half a second after the reward the white screen is up; 3 s later it is gone and the
            // dialogue shows.
            Assert.True(click.whiteScreen.gameObject.activeSelf);
            Wait(3);
            Assert.False(click.whiteScreen.gameObject.activeSelf);
            Assert.Contains("一道强光闪过", Screen);
            Assert.True(LevelData(0, 4).guideComplete);

            Click("skipBtn");                                  // the level played again: no flash, no dialogue
            // Choosing 0-4 and loading Loading replays the level; guideComplete, set on the first
            // pass, keeps the flash and dialogue out.
            GameManager.Instance.choicedChapterIndex = 0;
            GameManager.Instance.choicedLevelIndex = 4;
            SceneManager.LoadScene("Loading");
            Wait(8);
            WinAndCollect();
            Wait(0.5f);
            Assert.False(click.whiteScreen.gameObject.activeSelf);
            Wait(3);
            Assert.DoesNotContain("一道强光闪过", Screen);
        }

        [Fact]
        public void Level0_2IteWalksOffEnemiesComeAndTheWinPlaysItsStory()
        {
            LevelGuide2 guide = null;
            MenuThenLevel(0, 2, level =>
            {
                guide = level.AddComponent<LevelGuide2>();
                // Ite and the enemy start hidden, as the level's scene would hold them.
                guide.yite.SetActive(false);
                guide.enemys = new[] { Child(level, "enemy") };
                guide.enemys[0].SetActive(false);
            });
            Assert.True(guide.enemys[0].activeSelf);   // shown when the (absent) start dialogue is over
            Wait(3);
            // Unity's overloaded == reports a destroyed object as null, so this holds once the
            // guide has destroyed yite.
            Assert.True(guide.yite == null);           // Ite walked off and is gone
            WinAndCollect();
            // The text asserted comes from 0_2.dialog2, shown after the win.
            Assert.Contains("更多的怪兽出现了", Screen); // movie 2 (off), then 0_2.dialog2
            Assert.True(LevelData(0, 2).guideComplete);
        }

        /// <summary>Level 0-3 from the shared level builder: the hero, one wave holding the boss Ite with its AI
        /// and collider off as the scene holds it, LevelGuide3 on the level; the animations the boss starts.</summary>
        GameObject BossLevel(bool strikes, List<string> anims)
        {
            // As in MenuThenLevel, the second Start with Introduction set opens on the menu.
            Start();
            PlayerPrefs.SetInt("Introduction", 1);
            Start();
            Level.Hero("ultraman", 100000);
            GameObject boss = null;
            // The lambda stores the wave's only enemy in boss when Build runs it; the two flags
            // passed are always opposite.
            Level.Build(() => new[] { boss = Level.Enemy(2, strikes, !strikes) });
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                // Only Level0_3 is touched; any other level loaded later in the run is passed
                // over.
                if (scene.name != "Level0_3") return;
                boss.GetComponent<Collider2D>().enabled = false;
                boss.GetComponent<FSMBase>().enabled = false;
                // GetComponentInChildren with true also finds a skeleton on an inactive child;
                // each animation the boss starts is recorded in anims.
                boss.GetComponentInChildren<SkeletonAnimation>(true).state.Start += e => anims.Add(e.Animation.Name);
                // The guide is handed the boss through yite, the field it works the boss with.
                GameObject.Find(scene.name).AddComponent<LevelGuide3>().yite = boss;
            };
            Click("startBtn");
            Wait(1);
            // Level 3 is chosen and unlocked in the user data so Level.Enter can go into it.
            GameManager.Instance.choicedLevelIndex = 3;
            LevelData(0, 3).isUnlucked = true;
            var chosen = Child(MainPanel.instance.choiceHeroPanel.gameObject, "ultraman");   // the menu's chosen-hero card
            Child(chosen, "guangzhu");
            Child(chosen, "heroAni").AddComponent<SkeletonGraphic>();
            Child(chosen, "choice_id").AddComponent<Text>();
            // The card's button is added to the chosen-hero list, the list the story kill later
            // empties.
            MainPanel.instance.roleChoicedBtns.Add(chosen.AddComponent<Button>());
            Level.Enter();
            return boss;
        }

        [Fact]
        public void BossLevelStoryKillByTheHerosDeathChangesTheHeroesAndStartsTheArmourGuide()
        {
            var anims = new List<string>();
            var boss = BossLevel(true, anims);
            // The first animation started is stand3, and by then the collider is back on although
            // the hook turned it off.
            Assert.Equal("stand3", anims[0]);
            Assert.True(boss.GetComponent<Collider2D>().enabled);
            Wait(4);
            Assert.Contains("该关卡为剧情杀！", Screen);
            Wait(8);
            // No fail panel after the hero's death, so the story kill ended the level.
            Assert.DoesNotContain("GameFailPanel", Screen);
            Click("getRewardBtn");
            Wait(1);
            Assert.Contains("奥特曼及火龙技能已锁定！", Screen);
            // The reward empties the chosen heroes, unlocks three others, locks ultraman, takes
            // the fire dragon away and gives the armour.
            Assert.Empty(MainPanel.instance.roleChoicedBtns);
            var heroes = UserManager.Instance.userData.heroes;
            Assert.True(heroes["chiyan"].isUnlucked && heroes["weilan"].isUnlucked && heroes["meiqi"].isUnlucked);
            Assert.False(heroes["ultraman"].isUnlucked);
            Assert.False(UserManager.Instance.userData.hasFieryDragon);
            Assert.True(UserManager.Instance.userData.hasArmor);
            Assert.True(LevelData(0, 3).guideComplete);
            Assert.Equal(1, PlayerPrefs.GetInt("Guide2"));
        }

        [Fact]
        public void BossKilledEndsTheLevelThroughTheStory()
        {
            BossLevel(false, new List<string>());
            // With strikes false the boss is killed here, and the story-kill notice still shows
            // within a second.
            Key(KeyCode.J);
            Wait(1);
            Assert.Contains("该关卡为剧情杀！", Screen);
            Wait(9);
            Assert.Contains("getRewardBtn", Screen);
        }

        [Fact]
        public void LeavingTheBossLevelLeavesItsStoryBehind()
        {
            BossLevel(false, new List<string>());
            // Y, then give up and exit, leave the boss level for the menu.
            Key(KeyCode.Y);
            Click("giveUpBtn");
            Click("exitBtn");
            Wait(1);
            GameManager.Instance.choicedLevelIndex = 1;       // another level, won by killing its enemy
            Level.Enter();
            Key(KeyCode.J);
            Wait(1);
            // The notice does not show in level 0-1, so the boss level's story did not carry over.
            Assert.DoesNotContain("该关卡为剧情杀！", Screen);
            Wait(9);
            // 3 stars saved under 0-1getStarCount show level 0-1 ended in a normal win.
            Assert.Equal(3, PlayerPrefs.GetInt("0-1getStarCount"));
        }

        [Fact]
        public void Level1_1CameraTurnsFromTheIntroToTheHero()
        {
            CameraFollow follow = null;
            MenuThenLevel(1, 1, level =>
            {
                level.AddComponent<LevelGuide6>();
                follow = Camera.main.GetComponent<CameraFollow>();
                // The clamps reach past x = 20, so the camera can follow the intro object.
                follow.LeftClampX = -50; follow.RightClampX = 50;
                var intro = Child(level, "intro");
                intro.transform.position = new Vector3(20, 0, 0);
                Action aim = null;            // the level's intro holds the started camera on itself
                // aim takes itself off FrameHooks before it runs, so it acts on one frame only; it
                // is declared first so the lambda can name itself.
                aim = () => { Engine.FrameHooks -= aim; follow.SetOthersAsTarget(intro); };
                Engine.FrameHooks += aim;
            });
            Wait(2);
            // Two seconds on, the camera's target is the main hero and its x is within 2 units of
            // the hero's.
            Assert.Equal(GameManager.Instance.mainHero, follow.followTarget);
            Assert.InRange(follow.transform.position.x, GameManager.Instance.mainHero.transform.position.x - 2, GameManager.Instance.mainHero.transform.position.x + 2);
        }

        [Fact]
        public void Level1_4WinShowsXiaoxingsDialogue()
        {
            MenuThenLevel(1, 4, level =>
            {
                var xiaoxing = Child(MainPanel.instance.choiceHeroPanel.gameObject, "xiaoxing");
                Child(xiaoxing, "suo");                                  // its lock mark
                // The xiaoxing card with its suo child becomes the only role button the menu
                // holds.
                MainPanel.instance.roleBtns = new[] { xiaoxing.AddComponent<Button>() };
                level.AddComponent<LevelGuide9>();
            });
            WinAndCollect();
            Wait(1);
            Assert.Contains("新的伙伴小星加入了队伍", Screen);
        }

        [Fact]
        public void Chapter2EndByGamepadThenChapter3TitleThenItsDialogue()
        {
            MenuThenLevel(2, 5, level => level.AddComponent<LevelGuide15>());
            Dialogues.instance.bg.AddComponent<DialoguesNextPlane>();   // the dialogue's plane takes the pad's A
            WinAndCollect();
            Wait(1);
            Assert.Contains("第二章的战斗结束了", Screen);
            Key(KeyCode.JoystickButton0);                                   // the whole line at once
            Wait(0.2f);
            // The second press moves on to the following lines.
            Key(KeyCode.JoystickButton0);
            Wait(3);
            Assert.Contains("大家辛苦了", Screen);
            // Chapters[2] is still incomplete after the win and is marked only when the last line
            // closes.
            Assert.False(UserManager.Instance.userData.chapters[2].isCompleted);
            Key(KeyCode.JoystickButton0);
            Wait(0.2f);
            Key(KeyCode.JoystickButton0);
            Assert.True(UserManager.Instance.userData.chapters[2].isCompleted);
            Assert.True(LevelData(2, 5).guideComplete);
            Wait(2);
            // Chapter 3's title follows 2 s later, and its dialogue 8 s after that.
            Assert.Contains("introduction: 第三章", Screen);
            Wait(8);
            Assert.Contains("更强大的敌人即将到来", Screen);
        }

        [Fact]
        public void TouchOnTheInterfaceLeavesAHitEffectForASecond()
        {
            Start();
            Input.Tap(new Vector2(100, 100));
            Wait(0.1f);
            Assert.True(GameObject.Find("hitEffectPrefab(Clone)") == null);   // not over the interface
            // A tap followed by the startBtn click leaves the effect, placed at z = -5.
            Input.Tap(new Vector2(100, 100));
            Click("startBtn");
            var effect = GameObject.Find("hitEffectPrefab(Clone)");
            Assert.Equal(-5, effect.transform.position.z);
            // 1.1 s later the effect is destroyed, which Unity's == reports as null.
            Wait(1.1f);
            Assert.True(effect == null);
        }
    }
}
