// A small level built from the project's real classes, standing in for what a level scene and the hero, HUD and
// enemy prefabs would hold (they are not written). Other test files may reuse it.
using System.Collections.Generic;
using AI.FSM;
using GameHost;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameTests
{
    public static class Level
    {
        public static readonly string[] Buttons = { "normalAttack", "skill1", "skill2", "skill3", "dragonSkill", "powerSkill" };

        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A hero skill: a range hit of `damage` in front, costing `mp`, cooling `cd` seconds.</summary>
        public static SkillInfo Skill(string name, int damage, float mp = 0, float cd = 0)
        {
            var s = ScriptableObject.CreateInstance<SkillInfo>();
            s.name = name; s.damage = damage; s.mpExpend = mp; s.cd = cd; s.skillAniName = name;
            s.damageType = DamageType.Range; s.range = 3; s.rangeY = 2; s.attckCompleteTime = 0.3f;
            s.damageInfos = new List<DamageInfo> { new DamageInfo() };
            return s;
        }

        /// <summary>A hero prefab (an inactive object kept across scenes) registered in UserManager's hero sprites,
        /// as the boot scene's UserManager holds them.</summary>
        public static GameObject Hero(string name, int hit = 10)
        {
            var go = new GameObject(name) { layer = 9 };
            go.SetActive(false);
            Object.DontDestroyOnLoad(go);
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            go.AddComponent<BoxCollider2D>();
            Child(go, "Collider").AddComponent<BoxCollider2D>();
            var skin = Child(go, "skeleton");
            skin.AddComponent<SkeletonAnimation>(); skin.AddComponent<MeshRenderer>();
            go.AddComponent<HealthSystem>(); go.AddComponent<SkillManager>(); go.AddComponent<HeroAnimation>();
            go.AddComponent<HeroControl>();
            var c = go.AddComponent<HeroCombat>();
            c.attack1 = Skill("attack", hit); c.attack2 = Skill("attack2", hit); c.attack3 = Skill("attack3", hit);
            c.skill1 = Skill("skill1", 3 * hit, 30, 5); c.skill2 = Skill("skill2", 3 * hit, 40, 8); c.skill3 = Skill("skill3", 3 * hit, 50, 10);
            UserManager.Instance.heroesSprite[name] = new HeroSprite { name = name, heroPrefab = go, skillsIcon = new Sprite[4] };
            if (UserManager.Instance.DragonSkillIcons.Length == 0) UserManager.Instance.DragonSkillIcons = new Sprite[3];
            return go;
        }

        /// <summary>An enemy of the wave system (inactive until its wave); one that `strikes` hits the hero hard.</summary>
        public static GameObject Enemy(float x, bool strikes = false, bool idle = true)
        {
            var go = new GameObject("enemy") { tag = "Enemy", layer = 8 };
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            var skin = Child(go, "EnemyAni");
            skin.AddComponent<SkeletonAnimation>(); skin.AddComponent<MeshRenderer>();
            go.AddComponent<HealthSystem>(); go.AddComponent<SkillManager>();
            var combat = go.AddComponent<EnemyCombat>();
            var control = go.AddComponent<EnemyControl>();
            go.AddComponent<FSMBase>().walkSpeed = 0;
            control.needTriggerAppear = idle;
            if (strikes)
            {
                var s = Skill("bite", 100000, 0, 0);
                s.damageType = DamageType.Distance; s.range = 5; s.effctiveAttackRangeX = 5; s.effctiveAttackRangeY = 2;
                combat.skillInfos = new[] { s };
                control.attackProbability = new[] { 1f };
                control.attackInterval = 1000;
            }
            return go;
        }

        /// <summary>Builds the level scene's content when a "Level{c}_{l}" scene loads: a camera with CameraFollow,
        /// "heroSpawnPoint", an EnemyWaveSystem with one wave per entry of `waves`, and the HUD's scene-held parts
        /// (hero buttons, bars, joystick, skill buttons) on the GamingPanel.</summary>
        public static void Build(params System.Func<GameObject[]>[] waves)
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (!scene.name.StartsWith("Level")) return;
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.AddComponent<Camera>();
                var follow = cam.AddComponent<CameraFollow>();
                follow.LeftClampX = -50; follow.RightClampX = 50;
                Child(cam, "EnviromentCamera");
                new GameObject("heroSpawnPoint").transform.position = new Vector3(-1, 0, 0);
                var system = new GameObject("EnemyWaveSystem");
                system.SetActive(false);
                system.AddComponent<EnemyWaveSystem>().EnemyWaves = System.Array.ConvertAll(waves, w => new EnemyWave { EnemyList = new List<GameObject>(w()) });
                system.SetActive(true);
                Hud();
            };
        }

        static void Hud()
        {
            var hud = (GamingPanel)UIManager.Instance.GetPanel(UIPanelType.GamingPanel);
            if (hud.heroBtns.Count > 0) return;
            var g = hud.gameObject;
            hud.heroIcons = new Transform[3];
            hud.energys = new Slider[3];
            for (int i = 0; i < 3; i++)
            {
                var icon = Child(g, "heroIcon" + i);
                var b = Child(icon, "hero" + i).AddComponent<Button>();
                b.gameObject.AddComponent<Image>();
                hud.heroBtns.Add(b);
                hud.heroIcons[i] = icon.transform;
                hud.heroCDPics[i] = Child(icon, "cdPic").AddComponent<Image>();
                hud.heroCDTexts[i] = Child(icon, "cdText").AddComponent<Text>();
                hud.energys[i] = Child(g, "energy" + i).AddComponent<Slider>();
            }
            hud.comboText.transform.SetParent(Child(g, "combo").transform, false);
            Child(g, "joystick").AddComponent<ETCJoystick>();
            var controls = new List<GameObject>();
            foreach (var name in Buttons)
            {
                var b = Child(g, name);
                b.AddComponent<ETCButton>(); b.AddComponent<Image>();
                Child(b, "cd").AddComponent<Image>(); Child(b, "cdMask").AddComponent<Image>();
                Child(b, "Text").AddComponent<Text>();
                controls.Add(b);
            }
            hud.controlBtns = controls.ToArray();
            g.SetActive(false);
            var win = (GameWinPanel)UIManager.Instance.GetPanel(UIPanelType.GameWinPanel);
            win.getStars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                win.getStars[i] = Child(win.gameObject, "star" + i);
                win.getStars[i].AddComponent<SkeletonGraphic>();
                win.getStars[i].SetActive(false);
            }
            win.gameObject.SetActive(false);
        }

        /// <summary>From the main menu of a save that has one: the hero choice leaves `team` chosen, the level choice
        /// shows the start button, which is clicked; the Loading scene runs into the level; its start dialogue is skipped.</summary>
        public static void Enter(params string[] team)
        {
            var menu = MainPanel.instance;
            foreach (var name in team)
            {
                menu.roleChoicedBtns.Add(Child(menu.choiceHeroPanel.gameObject, name).AddComponent<Button>());
            }
            menu.gameStartBtn.gameObject.SetActive(true);
            Boot.Click("gameStartBtn");
            Boot.Wait(8);
            if (Boot.FindButton("skipBtn") != null) Boot.Click("skipBtn");
        }
    }
}
