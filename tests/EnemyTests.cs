// Job 14 (enemies in waves, their AI, death, drops, camera) and issue 4's wave/FSM tests: a small level 1-1 built
// from the project's real classes when the Loading scene brings it in.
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
    public class EnemyTests : Play
    {
        GameObject camera;
        readonly List<GameObject[]> waves = new List<GameObject[]>();

        static GameManager GM => GameManager.Instance;
        static HeroAttri Ultraman => UserManager.Instance.userData.heroes["ultraman"];

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>An enemy of the level (inactive until its wave comes) with one close-range skill.</summary>
        static GameObject Enemy(string name, float x)
        {
            var e = new GameObject(name) { tag = "Enemy", layer = 8 };
            e.SetActive(false);
            e.transform.position = new Vector3(x, 0, 0);
            var ani = Child(e, "EnemyAni");
            ani.AddComponent<SkeletonAnimation>();
            ani.AddComponent<MeshRenderer>();
            e.AddComponent<BoxCollider2D>();
            e.AddComponent<HealthSystem>();
            e.AddComponent<SkillManager>();
            var skill = ScriptableObject.CreateInstance<SkillInfo>();
            skill.skillAniName = "attack";
            skill.damageType = DamageType.Distance;
            skill.damageInfos = new List<DamageInfo> { new DamageInfo() };
            e.AddComponent<EnemyCombat>().skillInfos = new[] { skill };
            e.AddComponent<EnemyControl>().attackProbability = new[] { 1f };
            e.AddComponent<FSMBase>();
            return e;
        }

        /// <summary>The hero prefab UserManager hands to GameManager (inactive, as a prefab's copy starts).</summary>
        static GameObject HeroPrefab()
        {
            var h = new GameObject("ultraman") { layer = 9 };
            h.SetActive(false);
            h.AddComponent<Rigidbody2D>().gravityScale = 0;
            h.AddComponent<BoxCollider2D>();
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
            var asset = Resources.Load<GameObject>("UIPanel/GamingPanel");
            var panel = asset.GetComponent<GamingPanel>();
            GameObject blank(string n) => UnityEngine.Engine.BlankChild(asset, n);
            var btn = blank("hero0").AddComponent<Button>();
            btn.gameObject.AddComponent<Image>();
            panel.heroBtns.Add(btn);
            var icon = blank("heroIcon0");
            UnityEngine.Engine.BlankChild(icon, "state");
            panel.heroIcons = new[] { icon.transform };
            for (int i = 0; i < 3; i++)
            {
                panel.heroCDPics[i] = blank("cdPic" + i).AddComponent<Image>();
                panel.heroCDTexts[i] = blank("cdText" + i).AddComponent<Text>();
            }
            panel.energys = new[] { 0, 1, 2 }.Select(i => blank("energy" + i).AddComponent<Slider>()).ToArray();
            blank("joystick").AddComponent<ETCJoystick>();
        }

        /// <summary>Boots, loads level 1-1 through the Loading scene with these waves, and waits until the team is in.</summary>
        void EnterLevel(params Func<GameObject>[][] waveMakers)
        {
            Start();
            FillGamingPanel();
            GM.choicedChapterIndex = 1;
            GM.choicedLevelIndex = 1;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Level1_1") return;
                camera = new GameObject("Main Camera") { tag = "MainCamera" };
                camera.AddComponent<Camera>();
                Child(camera, "EnviromentCamera");
                var follow = camera.AddComponent<CameraFollow>();
                follow.RightClampX = 30;
                new GameObject("heroSpawnPoint");
                UserManager.Instance.heroesSprite["ultraman"] = new HeroSprite { name = "ultraman", heroPrefab = HeroPrefab() };
                var system = new GameObject("EnemyWaveSystem").AddComponent<EnemyWaveSystem>();
                foreach (var w in waveMakers) waves.Add(w.Select(m => m()).ToArray());
                system.EnemyWaves = waves.Select(w => new EnemyWave { EnemyList = w.ToList() }).ToArray();
            };
            SceneManager.LoadScene("Loading");
            for (int i = 0; i < 600 && GM.heros.Count == 0; i++) Wait(0.1f);
            Wait(1);
            Assert.Equal("Level1_1", SceneManager.GetActiveScene().name);
            Assert.True(GM.mainHero.activeInHierarchy, "the hero is in the level");
        }

        static void Kill(GameObject enemy) => enemy.GetComponent<EnemyControl>().EnemyHurt(100000);

        [Fact]
        public void LastWaveDeathWinsTheLevel()
        {
            EnterLevel(new Func<GameObject>[] { () => Enemy("a", 12), () => Enemy("b", 14) }, new Func<GameObject>[] { () => Enemy("c", 15) });
            int waveCleared = 0;
            EnemyWaveSystem.onWaveDestroy += () => waveCleared++;
            Assert.True(waves[0].All(e => e.activeSelf));
            Assert.False(waves[1][0].activeSelf, "the second wave waits");
            Assert.Equal(100 + (int)Mathf.Pow(6, 2.4f), waves[0][0].GetComponent<HealthSystem>().MaxHp);   // level 1*5+1

            Kill(waves[0][0]);
            Wait(3);
            Assert.Equal(0, waveCleared);
            Assert.False(waves[1][0].activeSelf);
            Assert.True(waves[0][0] == null, "the dead enemy is removed");
            Kill(waves[0][1]);
            Assert.Equal(1, waveCleared);
            Assert.True(waves[1][0].activeSelf, "the next wave comes in");
            Wait(3);
            Assert.DoesNotContain("GameWinPanel", Screen);

            int expBefore = Ultraman.currentExp;
            Kill(waves[1][0]);
            Assert.Equal(2, waveCleared);
            Wait(12);
            Assert.Contains("GameWinPanel(Clone)", Screen);
            Assert.True(UserManager.Instance.userData.chapters[1].levels[1].isUnlucked, "next level unlocked");
            Assert.Equal(3, UserManager.Instance.userData.chapters[1].levels[0].getStarCount);
            Assert.NotEqual(expBefore, Ultraman.currentExp);
        }

        [Fact]
        public void EnemyWalksToTheHeroAndHitsItThroughDefence()
        {
            EnterLevel(new Func<GameObject>[] { () => Enemy("a", 9) });
            var enemy = waves[0][0];
            var hp = GM.mainHero.GetComponent<HealthSystem>();
            int hits = 0;
            HeroCombat.onHurtEvent += () => hits++;
            int before = hp.CurrentHp;

            Wait(1);
            float x1 = enemy.transform.position.x;
            Assert.True(x1 < 9, "the enemy chases the hero");
            Wait(5);
            Assert.InRange(enemy.transform.position.x - GM.mainHero.transform.position.x, 1.5f, 3f);   // in the skill's range
            Assert.True(hits > 0, "the enemy attacks in range");

            // Damage: 10 per enemy level (level 6 here) + the skill's 10, less the hero's defence share.
            int damage = 10 * 6 + 10, level = Ultraman.heroLevel;
            float min = Ultraman.minDefence, max = Ultraman.maxDefence;
            float r1 = 1.5f * min / (min + 4 * level + 2500), r2 = 1.5f * min / (max + 4 * level + 2500);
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
            Assert.Equal(frozen, enemy.transform.position.x);
            EnemyWaveSystem.Instance.ToggleEnemyAI(true);
            Wait(2);
            Assert.True(enemy.transform.position.x < frozen, "the AI resumes");
            GM.mainHero.transform.position = new Vector3(40, 0, 0);
            Wait(4);
            Assert.InRange(camera.transform.position.x, 29.9f, 30f);
        }

        [Fact]
        public void DragonDropBonusReachesTheLevelsDropsAndDropsArePickedUp()
        {
            Start();
            PlayerPrefs.SetInt("dragonLevel", 11);
            PlayerPrefs.SetInt("dragonDropProAddition", 1);
            GameObject coin = null;
            EnterLevel(new Func<GameObject>[] { () =>
            {
                var e = Enemy("a", 12);
                var drop = e.AddComponent<GameDrop>();
                drop.addCoinGoods.Add(new GameDropData { dropGoodsType = DropGoodsType.Cash, probability = 1 });
                drop.addCoinGoodsProbability = 1;
                drop.coinGoodsCount = 3;
                coin = new GameObject("coin");
                coin.transform.position = new Vector3(100, 100, 0);
                coin.AddComponent<BoxCollider2D>().isTrigger = true;
                coin.AddComponent<SpriteRenderer>();
                var goods = coin.AddComponent<GameDropGoods>();
                goods.isAddCoinGoods = true;
                goods.data = 5;
                var manager = new GameObject("GameDropManager");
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
            Assert.Equal(0.3f, gameDrop.buffGoodsProbability, 3);

            var enemyPos = waves[0][0].transform.position;
            Kill(waves[0][0]);
            Wait(1);
            var coins = UnityEngine.Object.FindObjectsOfType<GameDropGoods>().Where(g => g.gameObject != coin).ToList();
            Assert.Equal(3, coins.Count);
            foreach (var c in coins)
            {
                GM.mainHero.transform.position = c.transform.position;
                Wait(0.2f);
            }
            Wait(2);
            Assert.Equal(15, GM.bonus[DropGoodsType.Cash].itemNum);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<GameDropGoods>(), g => g.gameObject != coin);
        }
    }
}
