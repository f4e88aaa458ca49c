// Enemies in waves, their AI, death, drops, camera, bosses, projectiles, props, doors, the dragon: a small level 1-1 built
// from the project's real classes when the Loading scene brings it in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AI.FSM;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Each test boots the game with Play's Start, lets the Loading scene bring in Level1_1, and
    /// builds that level's contents from a sceneLoaded handler. It then drives frames with Wait,
    /// Key and Engine.Step, and checks game state directly or through the Screen text.
    /// </summary>
    public class EnemyTests : Play
    {
        /// <summary>
        /// Set only by the sceneLoaded handler in EnterLevel, so it stays null until Level1_1 has
        /// loaded.
        /// </summary>
        GameObject camera;
        /// <summary>Builds more of the level (props, doors, the hero prefab's skills) when it loads.</summary>
        Action onLevel;
        /// <summary>
        /// One array per wave, in the order the wave makers are passed to EnterLevel, so
        /// waves[w][i] is the i-th enemy of wave w. Destroyed enemies stay in the list and then
        /// compare equal to null, which several tests assert.
        /// </summary>
        readonly List<GameObject[]> waves = new List<GameObject[]>();

        static GameManager GM => GameManager.Instance;
        /// <summary>
        /// The saved data of the hero under the key ultraman. Tests read its level, defence and
        /// experience before and after a fight.
        /// </summary>
        static HeroAttri Ultraman => UserManager.Instance.userData.heroes["ultraman"];

        /// <summary>
        /// SetParent with false keeps the new object's local transform as it is, so the child sits
        /// exactly at its parent's position.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>An enemy of the level (inactive until its wave comes) with one close-range skill.</summary>
        static GameObject Enemy(string name, float x)
        {
            // Layer 8 is the layer the dragon's fireballs collide with (1 << 8 below). The Enemy
            // tag is what the dragon test's onHpChange counter checks.
            var e = new GameObject(name) { tag = "Enemy", layer = 8 };
            // The enemy is made inactive before its components are added, so their scripts wait
            // until the wave system activates it.
            e.SetActive(false);
            e.transform.position = new Vector3(x, 0, 0);
            var ani = Child(e, "EnemyAni");
            ani.AddComponent<SkeletonAnimation>();
            ani.AddComponent<MeshRenderer>();
            e.AddComponent<BoxCollider2D>();
            e.AddComponent<HealthSystem>();
            e.AddComponent<SkillManager>();
            // A single skill with one DamageInfo. The test below computes its hit as 10 per enemy
            // level plus 10.
            var skill = ScriptableObject.CreateInstance<SkillInfo>();
            skill.skillAniName = "attack";
            skill.damageType = DamageType.Distance;
            skill.damageInfos = new List<DamageInfo> { new DamageInfo() };
            e.AddComponent<EnemyCombat>().skillInfos = new[] { skill };
            // One probability for the one skill. Passive replaces it with an empty array so that
            // no attack is ever chosen.
            e.AddComponent<EnemyControl>().attackProbability = new[] { 1f };
            e.AddComponent<FSMBase>();
            return e;
        }

        /// <summary>The hero prefab UserManager hands to GameManager (inactive, as a prefab's copy starts).</summary>
        static GameObject HeroPrefab()
        {
            // Layer 9 is the hero layer that the enemy bullet's particles are set to hit (1 << 9).
            var h = new GameObject("ultraman") { layer = 9 };
            h.SetActive(false);
            h.AddComponent<Rigidbody2D>().gravityScale = 0;
            h.AddComponent<BoxCollider2D>();
            // A second, trigger-only collider on a child named Collider, alongside the solid
            // collider on the root.
            Child(h, "Collider").AddComponent<BoxCollider2D>().isTrigger = true;
            var ani = Child(h, "HeroAni");
            ani.AddComponent<SkeletonAnimation>();
            ani.AddComponent<MeshRenderer>();
            h.AddComponent<HealthSystem>();
            h.AddComponent<SkillManager>();
            h.AddComponent<HeroAnimation>();
            h.AddComponent<HeroControl>();
            h.AddComponent<HeroCombat>();
            return h;
        }

        /// <summary>What the GamingPanel prefab holds for one hero: its button, icons and the joystick.</summary>
        static void FillGamingPanel()
        {
            // Children are added to the loaded asset itself, so every GamingPanel the game
            // instantiates from it later carries them.
            var asset = Resources.Load<GameObject>("UIPanel/GamingPanel");
            var panel = asset.GetComponent<GamingPanel>();
            GameObject blank(string n) => UnityEngine.Engine.BlankChild(asset, n);
            var btn = blank("hero0").AddComponent<Button>();
            btn.gameObject.AddComponent<Image>();
            panel.heroBtns.Add(btn);
            var icon = blank("heroIcon0");
            UnityEngine.Engine.BlankChild(icon, "state");
            panel.heroIcons = new[] { icon.transform };
            // Writes slots 0 to 2 of heroCDPics and heroCDTexts, so both arrays must already hold
            // at least three entries.
            for (int i = 0; i < 3; i++)
            {
                panel.heroCDPics[i] = blank("cdPic" + i).AddComponent<Image>();
                panel.heroCDTexts[i] = blank("cdText" + i).AddComponent<Text>();
            }
            panel.energys = new[] { 0, 1, 2 }.Select(i => blank("energy" + i).AddComponent<Slider>()).ToArray();
            // The joystick and the two buttons are identified only by their child names:
            // normalAttack and dragonSkill.
            blank("joystick").AddComponent<ETCJoystick>();
            foreach (var b in new[] { "normalAttack", "dragonSkill" }) blank(b).AddComponent<ETCButton>();
        }

        /// <summary>Boots, loads level 1-1 through the Loading scene with these waves, and waits until the team is in.</summary>
        void EnterLevel(params Func<GameObject>[][] waveMakers)
        {
            // Boots first. The panel asset and the managers are filled only afterwards.
            Start();
            FillGamingPanel();
            UserManager.Instance.DragonSkillIcons = new Sprite[3];
            // Chapter 1, level 1 is what the Loading scene turns into Level1_1, as the assertion
            // below checks.
            GM.choicedChapterIndex = 1;
            GM.choicedLevelIndex = 1;
            // Runs on every scene load, but acts only when Level1_1 loads. Everything a test later
            // reaches through its fields is created here.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Level1_1") return;
                // The MainCamera tag is what identifies this object as the main camera.
                camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.AddComponent<Camera>();
                Child(camera, "EnviromentCamera");
                // RightClampX 30 is the right limit that the camera test checks. The left limit
                // there is 0.
                camera.AddComponent<CameraFollow>().RightClampX = 30;
                new GameObject("heroSpawnPoint");
                // The hero prefab is registered at load time, before the team is spawned, so its
                // spawned copy is built from it.
                UserManager.Instance.heroesSprite["ultraman"] = new HeroSprite { name = "ultraman", heroPrefab = HeroPrefab() };
                var system = new GameObject("EnemyWaveSystem").AddComponent<EnemyWaveSystem>();
                // The makers run only now, so enemies are created inside the loaded level and
                // start inactive.
                foreach (var w in waveMakers) waves.Add(w.Select(m => m()).ToArray());
                // Each wave's array becomes one EnemyWave, keeping both the wave order and the
                // enemy order.
                system.EnemyWaves = waves.Select(w => new EnemyWave { EnemyList = w.ToList() }).ToArray();
                // Runs last, after the hero prefab and the waves exist. This lets a test change
                // HeroPrefabCombat or add props and doors.
                onLevel?.Invoke();
            };
            SceneManager.LoadScene("Loading");
            // Polls up to 600 times at 0.1 s each (60 s of game time) until the team exists. If it
            // never does, the assertions below fail.
            for (int i = 0; i < 600 && GM.heros.Count == 0; i++) Wait(0.1f);
            Wait(1);
            Assert.Equal("Level1_1", SceneManager.GetActiveScene().name);
            Assert.True(GM.mainHero.activeInHierarchy, "the hero is in the level");
        }

        /// <summary>
        /// A hit of 100000 is far above the 173 hp of a plain level-6 enemy. The tests use it only
        /// on enemies whose extraHp was not raised, or was reset to 0.
        /// </summary>
        static void Kill(GameObject enemy) => enemy.GetComponent<EnemyControl>().EnemyHurt(100000);

        /// <summary>
        /// The prefab's combat, not the spawned hero's. Changes made to it in onLevel happen before
        /// spawning, so the hero in play carries them.
        /// </summary>
        static HeroCombat HeroPrefabCombat => UserManager.Instance.heroesSprite["ultraman"].heroPrefab.GetComponent<HeroCombat>();

        /// <summary>A skill asset as the hero's, the dragon's or an enemy's (no mana, no cooldown, one hit).</summary>
        static SkillInfo Skill(string name, DamageType type, SkillType impact = SkillType.Null)
        {
            var s = ScriptableObject.CreateInstance<SkillInfo>();
            s.name = s.skillAniName = name;
            s.damageType = type;
            // No mana cost and no cooldown, so each key press can fire the skill at once.
            s.mpExpend = s.cd = 0;
            s.isFollow = false;
            s.damageInfos = new List<DamageInfo> { new DamageInfo { impactType = impact } };
            return s;
        }

        /// <summary>A prefab: active itself, but kept out of play under an inactive holder.</summary>
        static GameObject Prefab(string name)
        {
            // Each call makes a new inactive holder. The returned child is activeSelf but not
            // active in the hierarchy, so its scripts run only in instantiated copies.
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            return Child(holder, name);
        }

        /// <summary>An enemy that never attacks and takes many hits.</summary>
        static GameObject Passive(GameObject e)
        {
            var c = e.GetComponent<EnemyControl>();
            // With an empty probability list no skill is ever picked. The large extraHp lets the
            // enemy survive the many hits these tests deal.
            c.attackProbability = new float[0];
            c.extraHp = 100000;
            return e;
        }

        /// <summary>Runs frames for that long and gives the highest value seen.</summary>
        static float Peak(Func<float> f, float seconds)
        {
            // Starts at float.MinValue, so if seconds is shorter than one frame step the loop runs
            // no frames and that value is returned. Otherwise it steps seconds / FrameStep frames,
            // rounded up.
            float m = float.MinValue;
            for (int i = 0; i < seconds / UnityEngine.Engine.FrameStep; i++) { UnityEngine.Engine.Step(); m = Math.Max(m, f()); }
            return m;
        }

        [Fact]
        public void LastWaveDeathWinsTheLevel()
        {
            // Wave one holds a at x 12 and b at x 14. Wave two holds c at x 15.
            EnterLevel(new Func<GameObject>[] { () => Enemy("a", 12), () => Enemy("b", 14) }, new Func<GameObject>[] { () => Enemy("c", 15) });
            int waveCleared = 0;
            // A static event, so the counter sees each wave clear from here on.
            EnemyWaveSystem.onWaveDestroy += () => waveCleared++;
            Assert.True(waves[0].All(e => e.activeSelf));
            Assert.False(waves[1][0].activeSelf, "the second wave waits");
            // 6^2.4 is about 73.7, which the cast truncates to 73, so MaxHp is 173.
            Assert.Equal(100 + (int)Mathf.Pow(6, 2.4f), waves[0][0].GetComponent<HealthSystem>().MaxHp);   // level 1*5+1

            Kill(waves[0][0]);
            // Three seconds give the dead enemy time to be destroyed while its wave mate still
            // lives.
            Wait(3);
            Assert.Equal(0, waveCleared);
            Assert.False(waves[1][0].activeSelf);
            Assert.True(waves[0][0] == null, "the dead enemy is removed");
            Kill(waves[0][1]);
            // Checked with no wait in between: the wave counts as cleared within the call that
            // kills its last enemy.
            Assert.Equal(1, waveCleared);
            Assert.True(waves[1][0].activeSelf, "the next wave comes in");
            Wait(3);
            Assert.DoesNotContain("GameWinPanel", Screen);

            int expBefore = Ultraman.currentExp;
            Kill(waves[1][0]);
            Assert.Equal(2, waveCleared);
            // The win panel is expected only some seconds after the last wave dies, so the test
            // waits 12.
            Wait(12);
            Assert.Contains("GameWinPanel(Clone)", Screen);
            Assert.True(UserManager.Instance.userData.chapters[1].levels[1].isUnlucked, "next level unlocked");
            // Three stars on levels[0] of chapters[1], and levels[1] of the same chapter unlocked.
            Assert.Equal(3, UserManager.Instance.userData.chapters[1].levels[0].getStarCount);
            Assert.NotEqual(expBefore, Ultraman.currentExp);
        }

        [Fact]
        public void EnemyWalksToTheHeroAndHitsItThroughDefence()
        {
            // One enemy at x 9, to the right of the hero.
            EnterLevel(new Func<GameObject>[] { () => Enemy("a", 9) });
            var enemy = waves[0][0];
            var hp = GM.mainHero.GetComponent<HealthSystem>();
            int hits = 0;
            HeroCombat.onHurtEvent += () => hits++;
            int before = hp.CurrentHp;

            Wait(1);
            Assert.True(enemy.transform.position.x < 9, "the enemy chases the hero");
            Wait(5);
            // The enemy stops 1.5 to 3 units right of the hero.
            Assert.InRange(enemy.transform.position.x - GM.mainHero.transform.position.x, 1.5f, 3f);   // in the skill's range
            Assert.True(hits > 0, "the enemy attacks in range");

            // Damage: 10 per enemy level (level 6 here) + the skill's 10, less the hero's defence share.
            int damage = 10 * 6 + 10, level = Ultraman.heroLevel;
            float min = Ultraman.minDefence, max = Ultraman.maxDefence;
            float r1 = 1.5f * min / (min + 4 * level + 2500), r2 = 1.5f * max / (max + 4 * level + 2500);
            // lo uses the larger ratio and hi the smaller, and the int casts truncate. Each hit
            // must therefore fall between the results for the two defence bounds.
            int lo = (int)(damage * (1 - Math.Max(r1, r2))), hi = (int)(damage * (1 - Math.Min(r1, r2)));
            Assert.InRange(before - hp.CurrentHp, hits * lo, hits * hi);
            Assert.True(lo < damage, "defence takes its share");

            // Frozen while its FSM is off (dialogues, tutorials), back on when the wave system resumes it.
            GM.mainHero.transform.position = new Vector3(-5, 0, 0);
            EnemyWaveSystem.Instance.ToggleEnemyAI(false);
            Wait(4);
            // The camera follows the hero, 1.5 above it, held inside the level's limits (0 .. 30).
            Assert.InRange(camera.transform.position.x, 0f, 0.05f);
            Assert.InRange(camera.transform.position.y, 1.4f, 1.6f);
            float frozen = enemy.transform.position.x;
            Wait(2);
            // An exact match: not even one frame of movement happens while the AI is off.
            Assert.Equal(frozen, enemy.transform.position.x);
            EnemyWaveSystem.Instance.ToggleEnemyAI(true);
            Wait(2);
            Assert.True(enemy.transform.position.x < frozen, "the AI resumes");
            // At x 40 the hero is past the right limit, so the camera must stop at 30.
            GM.mainHero.transform.position = new Vector3(40, 0, 0);
            Wait(4);
            Assert.InRange(camera.transform.position.x, 29.9f, 30f);
            camera.GetComponent<CameraFollow>().allowBacktrack = false;   // the view no longer goes back left,
            Wait(1);
            GM.mainHero.transform.position = new Vector3(0, 0, 0);
            Wait(4);
            Assert.InRange(camera.transform.position.x, 29.9f, 30f);      // nor past the right limit
        }

        [Fact]
        public void DragonDropBonusReachesTheLevelsDropsAndDropsArePickedUp()
        {
            Start();
            // Set before EnterLevel, so the values are in place when the level's drops are set up.
            PlayerPrefs.SetInt("dragonLevel", 11);
            PlayerPrefs.SetInt("dragonDropProAddition", 1);
            GameObject coin = null;
            EnterLevel(new Func<GameObject>[] { () =>
            {
                var e = Enemy("a", 12);
                var drop = e.AddComponent<GameDrop>();
                // A cash entry with probability 1 and a count of 3 makes the kill drop exactly
                // three coins.
                drop.addCoinGoods.Add(new GameDropData { dropGoodsType = DropGoodsType.Cash, probability = 1 });
                drop.addCoinGoodsProbability = 1;
                drop.coinGoodsCount = 3;
                coin = new GameObject("coin");
                // The coin template is placed at (100, 100), far from play, and is excluded from
                // every count below.
                coin.transform.position = new Vector3(100, 100, 0);
                coin.AddComponent<BoxCollider2D>().isTrigger = true;
                coin.AddComponent<SpriteRenderer>();
                var goods = coin.AddComponent<GameDropGoods>();
                goods.isAddCoinGoods = true;
                // Each coin is worth 5, so three pickups give the 15 cash checked below.
                goods.data = 5;
                var manager = new GameObject("GameDropManager");
                // The manager stays inactive while its lists are filled, then is activated, so its
                // scripts first run with the lists already complete.
                manager.SetActive(false);
                var dm = manager.AddComponent<GameDropManager>();
                dm.allDropGoods.Add(new GameDropData { dropGoodsType = DropGoodsType.Cash, dropPrefab = coin });
                dm.effectPrefab = Child(manager, "dropEffect");
                manager.SetActive(true);
                return e;
            } });
            var gameDrop = waves[0][0].GetComponent<GameDrop>();
            // Dragon level 11 with the item option: +0.04 to exp cards and spar, buffs unchanged.
            Assert.Equal(0.34f, gameDrop.expCardProbability, 3);
            Assert.Equal(0.34f, gameDrop.sparProbability, 3);
            // 0.3 and 0.34 differ by exactly the 0.04 that the dragon bonus adds.
            Assert.Equal(0.3f, gameDrop.buffGoodsProbability, 3);

            Kill(waves[0][0]);
            Wait(1);
            // Every GameDropGoods except the template, which must be the three dropped coins.
            var coins = UnityEngine.Object.FindObjectsOfType<GameDropGoods>().Where(g => g.gameObject != coin).ToList();
            Assert.Equal(3, coins.Count);
            foreach (var c in coins)
            {
                // The hero is moved onto each coin in turn, with 0.2 s for the pickup.
                GM.mainHero.transform.position = c.transform.position;
                Wait(0.2f);
            }
            Wait(2);
            Assert.Equal(15, GM.bonus[DropGoodsType.Cash].itemNum);
            // Picked-up coins are destroyed, leaving only the template.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameDropGoods>(), g => g.gameObject != coin);
        }

        [Fact]
        public void HeroAttacksKnockEnemiesBackAndUp()
        {
            // The first attack knocks back by 2 (JiTui) and the second launches by 2 (JiFei). Both
            // are set on the prefab before the hero spawns.
            onLevel = () =>
            {
                var c = HeroPrefabCombat;
                c.attack1 = Skill("attack1", DamageType.Range, SkillType.JiTui);
                c.attack1.damageInfos[0].reapelDis = 2;
                c.attack2 = Skill("attack2", DamageType.Range, SkillType.JiFei);
                c.attack2.damageInfos[0].flyHeight = 2;
            };
            // A passive enemy at x 6, which walks into range without attacking.
            EnterLevel(new Func<GameObject>[] { () => Passive(Enemy("a", 6)) });
            var enemy = waves[0][0];
            var control = enemy.GetComponent<EnemyControl>();
            var hp = enemy.GetComponent<HealthSystem>();
            var body = enemy.transform.Find("EnemyAni");
            var ani = body.GetComponent<SkeletonAnimation>();
            Wait(2);
            float x0 = enemy.transform.position.x;
            int hp0 = hp.CurrentHp;
            Assert.InRange(x0 - GM.mainHero.transform.position.x, 1.5f, 3f);

            Key(KeyCode.J);   // the first blow knocks back by its distance, away from the hero
            // The peak x during one second is x0 + 2 within 0.1, matching reapelDis 2, away from
            // the hero on the left.
            Assert.InRange(Peak(() => enemy.transform.position.x, 1), x0 + 1.9f, x0 + 2.1f);
            Assert.True(hp.CurrentHp < hp0);
            Wait(1.5f);
            Assert.InRange(enemy.transform.position.x, x0 - 0.1f, x0 + 0.1f);   // and it comes back

            Key(KeyCode.J);   // the second launches it
            var seen = new HashSet<string>();
            // The peak height of the animation child is about 2, matching flyHeight. The names
            // seen are collected for the Superset check below.
            Assert.InRange(Peak(() => { seen.Add(ani.AnimationName); return body.localPosition.y; }, 1), 1.9f, 2.01f);
            // In the air a blow only hurts: no other reaction (nor when uncontrollable, below).
            float x1 = enemy.transform.position.x;
            int hp1 = hp.CurrentHp;
            // Launched, the enemy loses only the 10 hp. The 20 knockback must move it less than 1.
            control.EnemyHurt(10, false, -1, new DamageInfo { impactType = SkillType.JiTui, reapelDis = 20 });
            Assert.Equal(hp1 - 10, hp.CurrentHp);
            Assert.True(Peak(() => { seen.Add(ani.AnimationName); return x1 - enemy.transform.position.x; }, 4.5f) < 1);
            // Superset means all four names were seen during the fall, landing and getting up.
            Assert.Superset(new HashSet<string> { "dead_up", "dead_down", "dead_stand", "daodiqishen" }, seen);
            Assert.False(control.isHurt, "it gets up");
            Wait(2);
            // With isUncontrolled set, a launch of flyDis 20 still costs 10 hp but moves it less
            // than 1, horizontally plus vertically.
            control.isUncontrolled = true;
            float x2 = enemy.transform.position.x;
            control.EnemyHurt(10, false, 1, new DamageInfo { impactType = SkillType.JiFei, flyDis = 20 });
            Assert.Equal(hp1 - 20, hp.CurrentHp);
            Assert.True(Peak(() => Math.Abs(enemy.transform.position.x - x2) + body.localPosition.y, 1) < 1);
        }

        [Fact]
        public void BossBarsFollowTheBossesAndTheirDeathsAreBroadcast()
        {
            // Boss builder. extraHp goes back to 0 so the boss's hp comes from level 10 alone.
            // mainBar picks a HealthBar and camera focus on death, or else a BossHealthBar.
            GameObject Boss(string name, bool mainBar)
            {
                var b = Passive(Enemy(name, 12));
                var c = b.GetComponent<EnemyControl>();
                c.extraHp = 0;
                c.enemyAttri.enemyType = EnemyType.Boss;
                c.enemyAttri.enemyLevel = 10;
                c.isCameraFocusOfDie = mainBar;
                if (mainBar) b.AddComponent<HealthBar>(); else b.AddComponent<BossHealthBar>();
                return b;
            }
            // The minion keeps Passive's extraHp and so is never killed in this test.
            GameObject Minion()   // an enemy with a bar of its own, a level below the bosses'
            {
                var m = Passive(Enemy("minion", 16));
                m.AddComponent<HealthBar>();
                return m;
            }
            // Wave one is boss1 with a BossHealthBar. Wave two is boss2 with a HealthBar, plus the
            // minion.
            EnterLevel(new Func<GameObject>[] { () => Boss("boss1", false) }, new Func<GameObject>[] { () => Boss("boss2", true), Minion });
            int kills = 0, bossKills = 0;
            EventCenter.AddListener("KillEnemies", () => kills++);
            EventCenter.AddListener("KillBoss", () => bossKills++);
            var panel = GamingPanel.instance;
            var bar = panel.bossHpSlider;
            Assert.True(bar.gameObject.activeSelf, "the bar shows with the boss");
            // 10^2.4 is about 251.2, so (100 + 251.2) * 4 truncates to 1404. Taking 351 leaves
            // 1053, and 1053 / 1404 = 0.75.
            waves[0][0].GetComponent<EnemyControl>().EnemyHurt(351);   // a quarter of (100 + 10^2.4) * 4
            Assert.Equal(0.75f, bar.value, 3);
            Kill(waves[0][0]);
            // One death counts for both events: once as a kill and once as a boss kill.
            Assert.Equal((1, 1), (bossKills, kills));

            var boss = waves[1][0];
            // Six seconds let boss1 be destroyed and wave two come in.
            Wait(6);
            Assert.True(waves[0][0] == null);
            Assert.True(bar.gameObject.activeSelf);
            Assert.Equal(1404, bar.maxValue);   // a boss keeps its own level (10), not the level's (6)
            Assert.Equal("Boss lv:10", panel.bossInfo.text);
            boss.GetComponent<EnemyControl>().EnemyHurt(400);
            Wait(0.1f);
            // 1404 - 400 = 1004.
            Assert.Contains("bossHpText: 1004", Screen);
            Kill(boss);
            Assert.Equal((2, 2), (bossKills, kills));
            Assert.Contains("bossHpText: 0", Screen);
            Wait(1);
            Assert.True(Time.timeScale < 0.1f, "slow motion on the boss's death");
            Assert.Same(boss, camera.GetComponent<CameraFollow>().followTarget);
            // Waits up to 40 times 0.5 s (20 s) for the boss to be destroyed.
            for (int i = 0; i < 40 && boss != null; i++) Wait(0.5f);
            Assert.True(boss == null);
            Wait(0.1f);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(bar.gameObject.activeSelf, "the bar goes with the boss");
        }

        [Fact]
        public void EnemyAimsAtTheHeroAndItsBulletHitsIt()
        {
            GameObject aim = null;
            EnterLevel(new Func<GameObject>[] { () =>
            {
                var e = Enemy("shooter", 8);
                e.GetComponent<EnemyControl>().attackInterval = 30;
                e.GetComponent<EnemyControl>().attackProbability = new float[0];   // until the test is ready
                var shot = e.GetComponent<EnemyCombat>().skillInfos[0] = Skill("shot", DamageType.Collision);
                shot.range = 10;
                shot.isShowWarning = true;
                // The hit comes 3 s after the attack starts, leaving time for the aim and the
                // warning.
                shot.damageDelay = 3;
                var bullet = Prefab("bullet");
                bullet.AddComponent<ParticleBullet>().speed = 10;
                bullet.AddComponent<ParticleSystem>().collidesWith = 1 << 9;   // the prefab's particles hit heroes
                shot.startEffect = bullet;
                // The children are named from the skill's name: shot, and shot_yujing for the aim
                // marker, which stays hidden until the attack shows it.
                Child(e, "shot");
                aim = Child(e, "shot_yujing");
                aim.SetActive(false);
                aim.AddComponent<SkeletonAnimation>();
                var a = aim.AddComponent<EnemyAim>();
                a.delay = 0.5f;
                a.speed = 10;
                // The target sits 2 below the aim, so with the aim at y 2 the target is at the
                // hero's height of 0.
                Child(aim, "target").transform.localPosition = new Vector3(0, -2, 0);
                return e;
            } });
            var hero = GM.mainHero;
            var hp = hero.GetComponent<HealthSystem>();
            waves[0][0].GetComponent<EnemyControl>().attackProbability = new[] { 1f };
            // Steps frames, at most 150, until the attack shows the aim.
            for (int i = 0; i < 150 && !aim.activeSelf; i++) UnityEngine.Engine.Step();
            Assert.Equal(new Vector3(hero.transform.position.x, 2, 0), aim.transform.position);   // over the hero
            Wait(2.1f);
            // After 2.1 s the hero moves to x 1, and the aim is expected to follow it there before
            // warning.
            hero.transform.position = new Vector3(1, 0, 0);   // it follows the hero for a while, then warns
            Wait(0.6f);
            Assert.Equal("yujing", aim.GetComponent<SkeletonAnimation>().AnimationName);
            Assert.Equal(1, aim.transform.position.x, 2);
            int hits = 0, before = hp.CurrentHp;
            HeroCombat.onHurtEvent += () => hits++;
            Wait(1.5f);
            Assert.False(aim.activeSelf);
            Assert.Equal(1, hits);
            // At least 1 damage, and no more than the raw 70 of an enemy of level 6.
            Assert.InRange(before - hp.CurrentHp, 1, 10 * 6 + 10);
            // The bullet is gone after the hit.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ParticleBullet>());
        }

        [Fact]
        public void CalledDragonSendsFireballsAtTheEnemies()
        {
            Start();
            // Unlocks dragon skill 0, so the V key can call the dragon.
            UserManager.Instance.userData.hasDragonSkill = true;
            UserManager.Instance.userData.dragonSkill = 0;
            onLevel = () =>
            {
                var dragon = Prefab("smallDragon");
                Child(dragon, "DragonAni").AddComponent<SkeletonAnimation>();
                Child(dragon, "fire");
                dragon.AddComponent<SkillManager>();
                var skill = Skill("fire", DamageType.Collision);
                skill.skillAniName = "attack";
                // The skill's own damage is 0, and the expected damage below is computed from the
                // dragon's level alone.
                skill.damage = 0;
                var ball = skill.startEffect = Prefab("fireball");
                ball.AddComponent<FireBall>();
                ball.AddComponent<ParticleBullet>();
                ball.AddComponent<ParticleSystem>().collidesWith = 1 << 8;
                var combat = dragon.AddComponent<DragonCombat>();
                combat.dragonSkill = skill;
                // Three fireballs in all, matching the three hits checked below.
                combat.fireballCount = 3;
                UserManager.Instance.smallDragonPrefab = dragon;
            };
            // Standing enemies: the first far right, the nearest left of where the dragon stops, one right between.
            GameObject Still(string n, float x)
            {
                var e = Passive(Enemy(n, x));
                e.GetComponent<FSMBase>().walkSpeed = 0;
                e.GetComponent<BoxCollider2D>().size = new Vector2(1, 3);   // a body up to where fireballs aim
                return e;
            }
            // Enemies at x 8, x -6 and x 3. The dragon stops near x -4.
            EnterLevel(new Func<GameObject>[] { () => Still("far", 8), () => Still("near", -6), () => Still("mid", 3) });
            var hps = waves[0].Select(e => e.GetComponent<HealthSystem>()).ToList();
            int hp0 = hps.Sum(h => h.CurrentHp), hits = 0;
            // Counts hp changes of Enemy-tagged objects only, so hits on the hero are not counted.
            HealthSystem.onHpChange += (p, go) => { if (go.CompareTag("Enemy")) hits++; };
            Key(KeyCode.V);
            Key(KeyCode.V);   // the dragon's cooldown refuses a second one
            var dragons = UnityEngine.Object.FindObjectsOfType<DragonCombat>();
            Assert.Single(dragons);
            Wait(2.1f);
            Assert.InRange(dragons[0].transform.position.x, -4.1f, -3.9f);
            // A y rotation of 180 faces left, toward the enemy at x -6.
            Assert.Equal(180, dragons[0].transform.eulerAngles.y);   // it faces the nearest enemy
            Wait(1.4f);
            Assert.Equal(2, hits);   // one fireball an attack cycle (a second each)
            Wait(2);
            // Three fireballs home on the enemies, each dealing the dragon's damage for its level.
            int lv = UserManager.Instance.userData.fieryDragon.dragonLevel;
            // At dragon level 1: 1.01 * 101 * (1 + 4 / 505) is about 102.8, so the damage is 102.
            int damage = (int)((1 + lv / 100f) * (Mathf.Pow(lv, 2.4f) + 100) * (1 + 4f * lv / (5 * (lv + 100))));
            Assert.Equal(3, hits);
            Assert.Equal(hp0 - 3 * damage, hps.Sum(h => h.CurrentHp));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<FireBall>());
            Wait(4);
            Assert.True(dragons[0] == null, "the dragon flies off");
        }

        [Fact]
        public void HeroBreaksACrateAndABarrelBurnsAndExplodes()
        {
            DamageableGoods crate = null, barrel = null;
            // Props go on layer 10 with a 1-by-5 collider. HP is private, so it is written through
            // reflection on the field named HP.
            static DamageableGoods Prop(GameObject p, float x, int hp)
            {
                p.layer = 10;
                p.transform.position = new Vector3(x, 0, 0);
                p.AddComponent<BoxCollider2D>().size = new Vector2(1, 5);   // up to the height the hero's ray strikes at
                var g = p.AddComponent<DamageableGoods>();
                typeof(DamageableGoods).GetField("HP", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(g, hp);
                return g;
            }
            onLevel = () =>
            {
                // attack1 becomes a ray with no cost or cooldown, which the J key fires.
                HeroPrefabCombat.attack1 = Skill("attack1", DamageType.Ray);
                var c = new GameObject("crate");
                c.AddComponent<SpriteRenderer>();
                // The crate is at x 1.5 with 1 hp, so one ray breaks it. The barrel is at x 2.5
                // with 101 hp, so it survives to burn.
                crate = Prop(c, 1.5f, 1);
                var b = new GameObject("barrel");
                Child(b, "ani").AddComponent<SkeletonAnimation>();
                // The Tip text starts hidden. It shows the countdown, 2 then 1, before the blast.
                Child(b, "Tip").AddComponent<TextMesh>().gameObject.SetActive(false);
                barrel = Prop(b, 2.5f, 101);
                barrel.boomEffect = new GameObject("boom");
                barrel.boomEffect.SetActive(false);
                barrel.destroyDelay = 2;
            };
            EnterLevel(new Func<GameObject>[] { () => Passive(Enemy("a", 5)) });
            var enemyHp = waves[0][0].GetComponent<HealthSystem>();
            var heroHp = GM.mainHero.GetComponent<HealthSystem>();
            Wait(2);
            int enemy0 = enemyHp.CurrentHp, hero0 = heroHp.CurrentHp;
            // Made after the level is in, so it starts in play. Its animation is expected to go
            // from chuxian to xiaoshi, and then the object is removed.
            var shine = new GameObject("shine");   // a prop that shows for a while, then goes
            shine.AddComponent<SkeletonAnimation>();
            shine.AddComponent<AppearanceGoods>();

            Key(KeyCode.J);   // the ray goes through both
            Wait(1.5f);
            // Layer 0 is not the props' layer 10.
            Assert.Equal(0, crate.gameObject.layer);   // broken: a wreck the hero's blows no longer reach
            var tip = barrel.transform.Find("Tip").GetComponent<TextMesh>();
            Assert.Equal("stand2", barrel.GetComponentInChildren<SkeletonAnimation>().AnimationName);   // burning
            Assert.Equal("2", tip.text);
            Wait(1);
            Assert.Equal("1", tip.text);
            Wait(1);
            // The enemy loses exactly 20, and the hero loses between 1 and 20.
            Assert.Equal(enemy0 - 20, enemyHp.CurrentHp);   // the blast hurts and throws the enemy and the hero
            Assert.InRange(hero0 - heroHp.CurrentHp, 1, 20);
            Assert.True(GM.mainHero.GetComponent<HeroControl>().isFlying);
            Assert.Equal("dead_up", waves[0][0].GetComponentInChildren<SkeletonAnimation>().AnimationName);
            Assert.Equal("chuxian", shine.GetComponent<SkeletonAnimation>().AnimationName);
            Wait(1.2f);
            Assert.True(barrel == null);
            // The broken crate stays as a wreck while the barrel is destroyed.
            Assert.True(crate != null);
            Wait(1);
            Assert.Equal("xiaoshi", shine.GetComponent<SkeletonAnimation>().AnimationName);
            Wait(1);
            Assert.True(shine == null);
        }

        [Fact]
        public void StandingAtAnOpenDoorCarriesTheHeroToTheOtherDoor()
        {
            TransportDoor start = null, target = null;
            onLevel = () =>
            {
                // Each door uses its own transform as its start or target position.
                TransportDoor Door(string name, float x)
                {
                    var d = new GameObject(name).AddComponent<TransportDoor>();
                    d.transform.position = new Vector3(x, 0, 0);
                    d.startOrTargetPos = d.transform;
                    return d;
                }
                target = Door("door2", 20);
                target.doorAni = Child(target.gameObject, "ani").AddComponent<SkeletonAnimation>();
                target.doorAniName = TransportDoor.DoorAniName.menkai1;
                start = Door("door1", 6);
                // door1 at x 6 is the start door and leads to door2 at x 20.
                start.isStartDoor = true;
                start.targetDoor = target.transform;
                start.upArow = Child(start.gameObject, "up");
                start.rightArow = Child(start.gameObject, "right");
                start.transSlider = Child(start.gameObject, "slider").AddComponent<Slider>();
            };
            // No waves: the level holds only the hero and the doors.
            EnterLevel();
            var hero = GM.mainHero;
            var mesh = hero.GetComponentInChildren<MeshRenderer>();
            int called = 0;
            start.OpenDoor(() => called++);
            Assert.True(start.rightArow.activeSelf);
            Assert.False(start.upArow.activeSelf);
            Wait(1);
            // While the hero is away the progress slider stays hidden.
            Assert.False(start.transSlider.gameObject.activeSelf);
            hero.transform.position = new Vector3(5, 0, 0);
            Wait(1);
            // One second of the two needed at the door gives about 0.5.
            Assert.InRange(start.transSlider.value, 0.4f, 0.6f);   // two seconds at the door fill the bar
            hero.transform.position = Vector3.zero;
            Wait(0.1f);
            // Stepping away resets the bar to 0 at once, rather than draining it.
            Assert.Equal(0, start.transSlider.value);   // stepping away empties it
            hero.transform.position = new Vector3(5, 0, 0);
            Wait(2.1f);
            // Reached after the full two seconds at the door.
            Assert.True(hero.GetComponent<HeroControl>().isTalking, "the hero stops while the screen fades");
            Wait(2);
            Assert.Equal(1, called);
            Assert.False(mesh.enabled);
            // The fader image is fully opaque while the hero is moved.
            Assert.Equal(1, UIFader.Instance.img.color.a, 2);
            Assert.Equal("menkai1", target.doorAni.AnimationName);   // the other door opens
            Wait(1.1f);
            // The hero arrives at door2's x of 20.
            Assert.Equal(20, hero.transform.position.x);
            Assert.True(mesh.enabled);
            Assert.False(hero.GetComponent<HeroControl>().isTalking);
            Wait(1.2f);
            // The fader image is switched off once the fade back is done.
            Assert.False(UIFader.Instance.img.enabled);
            Wait(1);
            // A time scale of -1 plays the opening animation backward.
            Assert.Equal(-1, target.doorAni.timeScale);   // and closes behind the hero
            Wait(2);
            // The hero stays at the target door, and no second passage happens.
            Assert.Equal(20, hero.transform.position.x);
        }
    }
}
