/*
 * Tests for a full level run. Each test builds heroes with Level.Hero and registers a scene
 * builder with Level.Build, passing wave factories. It clicks from the main menu into Level0_1,
 * then drives keys, clicks and waited time through the Play base. It asserts on game objects,
 * PlayerPrefs, saved user data and the Screen text, whose entries read as UI paths with their
 * values. The setup order is fixed: Start, prefs, Start again, heroes, Build, then the menu
 * clicks. Build hooks sceneLoaded, so enemies come into being only when the level scene loads.
 */
using System;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    public class LevelTests : Play
    {
        /// <summary>
        /// Screen entries are matched by their path under the HUD clone, for example Hud +
        /// "combo/comboText: 1".
        /// </summary>
        const string Hud = "GamingPanel(Clone)/";

        /// <summary>A save past the intro, heroes and level content ready, then into level 0-1 with `team`.</summary>
        void Enter(Func<GameObject[]>[] waves, int hit, params string[] team)
        {
            // The pref is written between the two Start calls, so only the second run sees it;
            // tests that need more prefs set them in the same place.
            Start();
            PlayerPrefs.SetInt("Introduction", 1);
            Start();
            // All three heroes are registered even for a smaller team. `hit` sets the basic
            // attacks' damage, and skills deal three times it.
            foreach (var name in new[] { "ultraman", "chiyan", "xiaoxing" }) Level.Hero(name, hit);
            // This must come before the clicks, because the wave factories are only called from
            // the sceneLoaded handler.
            Level.Build(waves);
            Click("startBtn");
            Wait(1);
            Level.Enter(team);
        }

        /// <summary>
        /// A striking enemy gets needTriggerAppear false and a harmless one true, because `idle` is
        /// passed as !strikes.
        /// </summary>
        static Func<GameObject[]> One(float x, bool strikes = false) => () => new[] { Level.Enemy(x, strikes, !strikes) };
        static GameManager Game => GameManager.Instance;
        static GameObject Hero => Game.mainHero;
        static HealthSystem Health(GameObject go) => go.GetComponent<HealthSystem>();
        /// <summary>
        /// FindGameObjectWithTag returns only an active object and yields null when none exists.
        /// </summary>
        static GameObject Foe => GameObject.FindGameObjectWithTag("Enemy");

        /// <summary>
        /// The trailing 0.1 s lets the release settle before the next input.
        /// </summary>
        static void Hold(KeyCode k, float seconds) { Input.Press(k); Wait(seconds); Input.Release(k); Wait(0.1f); }

        [Fact]
        public void LevelStartsThroughLoadingWithTheTeamAtTheSpawnPointAndItsStats()
        {
            Start();
            PlayerPrefs.SetInt("dragonLevel", 36);
            PlayerPrefs.SetInt("dragonLimitAddition", 1);
            PlayerPrefs.SetInt("Introduction", 1);
            Start();
            foreach (var name in new[] { "ultraman", "chiyan", "xiaoxing" }) Level.Hero(name);
            Level.Build(One(5));
            Click("startBtn");
            Wait(1);
            // The choice order here fixes the expected key order of Game.heros and makes chiyan
            // the first, controlled hero.
            MainPanel.instance.roleChoicedBtns.AddRange(new[] { "chiyan", "ultraman", "xiaoxing" }.Select(n => Level.Child(MainPanel.instance.choiceHeroPanel.gameObject, n).AddComponent<UnityEngine.UI.Button>()));
            MainPanel.instance.gameStartBtn.gameObject.SetActive(true);
            Click("gameStartBtn");
            // Each wait is sized to catch one phase: the Loading scene at 3 s, its text at 100%
            // after 2 more, and the level after a further 2.
            Wait(3);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Wait(2);
            Assert.Contains("Loading/loadingText: 100%", Screen);
            Wait(2);
            Assert.Equal("Level0_1", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "chiyan", "ultraman", "xiaoxing" }, Game.heros.Keys.ToArray());
            Assert.Equal("chiyan", Hero.name);
            // This is the heroSpawnPoint position that Level.Build places.
            Assert.Equal(new Vector3(-1, 0, 0), Hero.transform.position);
            var attri = UserManager.Instance.userData.heroes["chiyan"];
            var hs = Health(Hero);
            // For example, Hp 1000 and energyStoneHp 50 give (int)(1000 * 1.4f) + 50 = 1450.
            Assert.Equal((int)(attri.Hp * 1.4f) + attri.energyStoneHp, hs.MaxHp);
            Assert.Equal(hs.MaxHp, hs.CurrentHp);
            Assert.Equal(attri.Mp, hs.CurrentMp);
            // For example, three energy grids give a maximum energy of 150.
            Assert.Equal(attri.energyGridNum * 50, hs.MaxEnergy);
            Assert.Contains(Hud + "firstHeroHpCount: 100%", Screen);
            Assert.Contains(Hud + "heroIcon2/xiaoxing]", Screen);
            Assert.NotNull(GameObject.Find("MusicPlayer"));
        }

        [Fact]
        public void PlayMovesAttacksCastsSkillsWithManaAndCooldownTransformsCallsTheDragonAndSwitchesHeroes()
        {
            // The foe at -6 is left of the spawn point at -1, so the later left walk and attack
            // reach it.
            Enter(new[] { One(-6) }, 10, "ultraman", "chiyan");
            Assert.Contains(Hud + "firstHeroMpCount: 100%", Screen);
            Key(KeyCode.Z);
            // Skill1 costs 30 mana of 100, so the bar drops from 100% to 70%.
            Assert.Contains(Hud + "firstHeroMpCount: 70%", Screen);
            Wait(0.5f);
            Key(KeyCode.Z);                                    // cooling down: refused
            Assert.Contains(Hud + "firstHeroMpCount: 70%", Screen);
            // Skill1's button still shows its 5 s cooldown.
            Assert.Contains(Hud + "skill1/Text: 5", Screen);
            Key(KeyCode.X);
            Wait(0.5f);
            // Skill2 has taken 40 more mana, leaving 30, which is below skill3's cost of 50.
            Key(KeyCode.C);                                    // 30 mana left, costs 50: refused
            Assert.Contains(Hud + "firstHeroMpCount: 30%", Screen);
            Assert.True(GamingPanel.instance.transform.Find("skill3/cdMask").gameObject.activeSelf);

            float x = Hero.transform.position.x;
            Hold(KeyCode.LeftArrow, 0.6f);
            // The expected drift of a 0.6 s hold is 2 to 3.5 units. A yaw of 180, checked to one
            // decimal place, means the hero faces left.
            Assert.InRange(Hero.transform.position.x, x - 3.5f, x - 2f);
            Assert.Equal(180, Hero.transform.eulerAngles.y, 1);
            Key(KeyCode.J);
            Wait(0.5f);
            Assert.True(Health(Foe).CurrentHp < Health(Foe).MaxHp);
            Assert.Contains(Hud + "combo/comboText: 1", Screen);
            Assert.True(GamingPanel.instance.energys[0].value > 0);

            Wait(1);
            int maxHp = Health(Hero).MaxHp;
            // Transforming needs 50 energy, which a single blow doesn't give.
            Key(KeyCode.P);                                    // under 50 energy: refused
            Assert.False(Hero.GetComponent<HeroControl>().isChangeState);
            Health(Hero).AddEnergy(50);                        // as a longer fight builds it up
            Key(KeyCode.P);                                    // transform, once
            // The second press must leave the hero transformed rather than toggling back.
            Key(KeyCode.P);
            Assert.True(Hero.GetComponent<HeroControl>().isChangeState);
            Assert.Equal(4 * maxHp, Health(Hero).MaxHp);
            Key(KeyCode.I);                                    // call the dragon
            Assert.NotNull(GameObject.Find("smallDragonPrefab(Clone)"));
            // 50 energy drained at 5 a second lasts 10 s, and the extra second is margin.
            Wait(11);                                          // 5 energy a second
            Assert.False(Hero.GetComponent<HeroControl>().isChangeState);
            Assert.Equal(maxHp, Health(Hero).MaxHp);
            Assert.Equal(Vector3.one, Hero.transform.localScale);

            Wait(2);
            var chiyan = Game.heros["chiyan"].gameObject;
            // The second team member waits inactive until it is switched in.
            Assert.False(chiyan.activeSelf);
            Key(KeyCode.Alpha2);
            Wait(1);
            Assert.Equal("chiyan", Hero.name);
            Assert.True(chiyan.activeSelf);
            Assert.False(Game.heros["ultraman"].gameObject.activeSelf);
            // The switch has a cooldown, so ultraman's icon is clicked only after it passes.
            Wait(13);                                          // the switch cooldown
            Click("heroIcon0/ultraman");
            Wait(1);
            Assert.Equal("ultraman", Hero.name);
        }

        [Fact]
        public void TheFourthBlowOfAComboReleasesTheAffordableSkillsThenCallsTheDragon()
        {
            Enter(new[] { One(-6) }, 10, "ultraman");
            // The 0.6 s gaps let each blow finish so the four count as one combo.
            for (int i = 0; i < 4; i++) { Key(KeyCode.J); Wait(0.6f); }
            // From 100 mana, skill1 (30) and skill2 (40) leave 30. Skill3 costs 50, so it is
            // skipped.
            Assert.Contains(Hud + "firstHeroMpCount: 30%", Screen);   // skill 1 (30) and skill 2 (40) of 100
            Assert.Contains(Hud + "skill2/Text: ", Screen);
            Assert.NotNull(GameObject.Find("smallDragonPrefab(Clone)"));
        }

        [Fact]
        public void TheLastWavesDeathWinsCountsDownGivesStarsExpUnlocksAndRewardsOnce()
        {
            // The foe at 1.8 is 2.8 units from the spawn at -1, inside the range-3 hit, and 1000
            // damage is meant to end the only wave in one blow.
            Enter(new[] { One(1.8f) }, 1000, "ultraman");
            // Seeding two red spar makes the reward screen show ": x2" and the claim add exactly
            // 2.
            Game.bonus[DropGoodsType.RedSpar] = new BonusItem(null, 2);
            int exp = UserManager.Instance.userData.heroes["ultraman"].currentExp;
            Key(KeyCode.J);
            Wait(4);
            Assert.Contains(Hud + "levelCountDown: ", Screen);
            Wait(5);
            Click("skipBtn");                                  // the level's end dialogue
            Wait(5);
            Assert.Equal(3, GameObject.FindObjectsOfType<Spine.Unity.SkeletonGraphic>().Count(s => s.name.StartsWith("star")));
            Assert.Equal(exp + 5, UserManager.Instance.userData.heroes["ultraman"].currentExp);
            Assert.Equal(1, PlayerPrefs.GetInt("0-2isUnlucked"));
            Assert.Equal(3, PlayerPrefs.GetInt("0-1getStarCount"));
            Assert.Contains(": x2", Screen);
            int red = UserManager.Instance.userData.redBlockCount;
            Click("getRewardBtn");
            Assert.Equal(red + 2, UserManager.Instance.userData.redBlockCount);
            // A second claim has no button left for Boot.Click to press, so it returns false.
            Assert.False(Boot.Click("getRewardBtn"));
            // The joystick key must not pay the reward again either.
            Key(KeyCode.JoystickButton0);
            Assert.Equal(red + 2, UserManager.Instance.userData.redBlockCount);
            Assert.Contains("MainPanel(Clone)/", Screen);
        }

        /// <summary>Until the fail panel shows: the next foe strikes; then the revive button.</summary>
        static void DieAndRevive()
        {
            // The loop is bounded at 300 frames, so a missing panel fails at the click instead of
            // looping forever.
            for (int i = 0; i < 300 && !Screen.Contains("/rebornBtn]"); i++) Engine.Step();
            Wait(0.5f);
            Click("rebornBtn");
        }

        /// <summary>Walks up to the foe in front and strikes it once.</summary>
        static void Strike()
        {
            // The hero walks right until it is within 2.5 units of the foe, inside the skill range
            // of 3, with at most 100 steps.
            for (int i = 0; i < 100 && Foe.transform.position.x - Hero.transform.position.x > 2.5f; i++) { Input.Press(KeyCode.RightArrow); Engine.Step(); }
            Input.Release(KeyCode.RightArrow);
            Wait(0.2f);
            Key(KeyCode.J);
            Wait(3);
        }

        [Fact]
        public void DeathOpensTheFailPanelRetryReloadsReviveIsAtThePlaceOfDeathExitClearsEnemies()
        {
            // Each wave's foe at x = 2 is 3 units from the spawn, within the bite's range of 5.
            // The bite's 100000 damage kills the hero at once.
            Enter(new[] { One(2, true), One(2, true) }, 1000, "ultraman");
            Wait(4);
            Assert.Contains("GameFailPanel(Clone)/swardCount: 100", Screen);
            Click("tryAgainBtn");
            Wait(9);
            Assert.Equal("Level0_1", SceneManager.GetActiveScene().name);
            Assert.Contains("GameFailPanel(Clone)/swardCount: 100", Screen);   // struck again in the new run
            Click("rebornBtn");
            // The revive is expected at the place of death, compared to zero decimal places.
            Assert.Equal(-4, Hero.transform.position.x, 0);
            Assert.Equal(1, Game.aliveHeroCount);
            Assert.DoesNotContain("GameFailPanel(Clone)/", Screen);
            // Killing the first wave's foe lets the second striking wave start.
            Strike();
            Wait(3);
            Assert.Contains("GameFailPanel(Clone)/", Screen);                 // the second wave's foe struck
            Click("giveUpBtn");
            Click("exitBtn");
            Wait(1);
            // Unity's overloaded == also treats destroyed objects as null.
            Assert.True(Foe == null);
            Assert.Contains("MainPanel(Clone)/", Screen);
        }

        [Fact]
        public void TheNextHeroTakesOverFromTheDeadOneAndKeysSwitchToNoDeadOrAbsentHero()
        {
            Enter(new[] { One(2, true) }, 1000, "ultraman", "chiyan");
            // The test waits a bounded time for the striking foe to kill ultraman and hand control
            // to chiyan.
            for (int i = 0; i < 300 && Hero.name != "chiyan"; i++) Engine.Step();
            Assert.Equal(1, Game.aliveHeroCount);
            // Neither the dead hero's key nor the absent third hero's key may change the
            // controlled hero.
            Key(KeyCode.Alpha1);                               // the dead hero's key
            Key(KeyCode.Alpha3);                               // no third hero
            Wait(0.5f);
            Assert.Equal("chiyan", Hero.name);
            Assert.True(Hero.activeSelf);
            Assert.DoesNotContain("GameFailPanel(Clone)/", Screen);
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(3, 1)]
        public void RevivesCountToStars(int revives, int stars)
        {
            // The level has `revives` striking waves, then one harmless wave, so each revive is
            // forced and the last strike clears the level.
            var waves = Enumerable.Repeat(One(2, true), revives).Append(One(2)).ToArray();
            Enter(waves, 1000, "ultraman");
            // The test kills each striking foe after reviving, so the next wave starts.
            for (int i = 0; i < revives; i++) { DieAndRevive(); Strike(); }
            Strike();
            Wait(10);
            Assert.Equal(stars, PlayerPrefs.GetInt("0-1getStarCount"));
        }

        [Theory]
        [InlineData(1, 10)]
        [InlineData(2, 9)]
        [InlineData(3, 8)]
        public void ExpIsSharedAmongTheTeam(int heroes, int each)
        {
            var team = new[] { "ultraman", "chiyan", "xiaoxing" }.Take(heroes).ToArray();
            // A single elite foe drops experience. The test expects each hero's share to be 10, 9
            // and 8 for teams of 1, 2 and 3.
            Enter(new Func<GameObject[]>[] { () => { var e = Level.Enemy(1.8f); e.GetComponent<EnemyControl>().enemyAttri.enemyType = EnemyType.Elite; return new[] { e }; } }, 1000, team);
            var before = team.Select(n => UserManager.Instance.userData.heroes[n].currentExp).ToArray();
            Key(KeyCode.J);
            Wait(10);
            Assert.Equal(before.Select(e => e + each), team.Select(n => UserManager.Instance.userData.heroes[n].currentExp));
        }

        [Fact]
        public void DamageIsCutByDefenceAndCritsMultiplyIt()
        {
            Start();
            PlayerPrefs.SetInt("Introduction", 1);
            // The hero and armor levels are raised through prefs before the second Start reads
            // them.
            PlayerPrefs.SetInt("ultramanheroLevel", 60);
            PlayerPrefs.SetInt("ultramanarmorLevel", 50);
            Start();
            Level.Hero("ultraman", 1000);
            Level.Build(() =>
            {
                var e = Level.Enemy(1.8f, true, false);
                // The foe bites for 300. Its extra HP keeps it alive through both measured hits.
                e.GetComponent<EnemyCombat>().skillInfos[0].damage = 300;
                e.GetComponent<EnemyControl>().extraHp = 100000;
                return new[] { e };
            });
            Click("startBtn");
            Wait(1);
            Level.Enter("ultraman");
            var a = UserManager.Instance.userData.heroes["ultraman"];
            // The share cut runs from the minimum defence's to the maximum defence's.
            float low = 1.5f * a.minDefence / (a.minDefence + 4 * a.heroLevel + 2500), high = 1.5f * a.maxDefence / (a.maxDefence + 4 * a.heroLevel + 2500);
            // Damage taken must lie between the cuts at the maximum and minimum defence. For
            // example, minDefence 500 at hero level 60 gives 750 / 3240 ≈ 0.23.
            Assert.InRange(Health(Hero).MaxHp - Health(Hero).CurrentHp, (int)(310 * (1 - high)), (int)(310 * (1 - low)));
            // This guards that defence cuts clearly and that its range is wide enough to matter.
            Assert.True(low > 0.1f && high - low > 0.1f);

            var combat = Hero.GetComponent<HeroCombat>();
            int Hit(float crit)
            {
                // The crit addition is set to -1 and 100 to give a plain hit and a critical one.
                combat.critAddtion = crit;
                int hp = Health(Foe).CurrentHp;
                Key(KeyCode.J);
                Wait(1);
                return hp - Health(Foe).CurrentHp;
            }
            int plain = Hit(-1), crit = Hit(100);
            // A crit is expected to deal 1.4 to 1.6 times a plain hit.
            Assert.InRange(crit, 1.4 * plain, 1.6 * plain);
        }

        [Fact]
        public void PauseMenuSetsVolumeRetriesAndExitsToTheMenu()
        {
            Enter(new[] { One(5) }, 10, "ultraman");
            Key(KeyCode.Y);
            Wait(0.1f);
            // The pause key stops game time.
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("GameSettingPanel(Clone)/levelText: 0-1", Screen);
            // Moving the slider alone must set the music source's volume.
            GameObject.Find("musicVolume").GetComponent<UnityEngine.UI.Slider>().value = 0.25f;
            Assert.Equal(0.25f, GlobalAudioPlayer.audioPlayer.musicSource.volume);
            Click("continueBtn1");
            Assert.Equal(1, Time.timeScale);
            Key(KeyCode.Y);
            // Reopening the pause menu keeps the chosen volume.
            Assert.Equal(0.25f, GameObject.Find("musicVolume").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.Equal(0.25f, GlobalAudioPlayer.audioPlayer.musicSource.volume);
            Click("giveUpBtn");
            // Trying again reloads the level through the Loading scene.
            Click("tryAgainBtn");
            Wait(1);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Wait(8);
            Assert.Equal("Level0_1", SceneManager.GetActiveScene().name);
            Assert.NotNull(Hero);
            Key(KeyCode.Y);
            Click("giveUpBtn");
            Click("exitBtn");
            Wait(1);
            Assert.True(Foe == null);
            // Exiting to the menu removes both the foe and the hero.
            Assert.True(Hero == null);
            Assert.Contains("MainPanel(Clone)/", Screen);
        }
    }
}
