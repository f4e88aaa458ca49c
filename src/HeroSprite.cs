/*
 * Groups the sprites and prefab used for one hero on the menu, hero upgrade and armor upgrade
 * screens and in play, as a serializable entry edited in the Inspector. It holds no logic, and
 * name is the string that identifies the entry.
 */
using UnityEngine;

/// <summary>
/// 英雄的UI图
/// </summary>
[System.Serializable]
public class HeroSprite {
    [Tooltip("英文名(作为字典的Key)")]
    public string name;

    [Tooltip("英雄在主界面显示的头像框")]
    public Sprite heroIconInMenu;

    [Tooltip("英雄在主界面显示的名字图片")]
    public Sprite heroNameInMenu;

    [Tooltip("升级人物界面的英雄形象")]
    public Sprite heroImageInUpHero;

    [Tooltip("升级人物界面的英雄名字")]
    public Sprite heroNameInUpHero;

    [Tooltip("升级装备界面的英雄形象")]
    public Sprite heroImageInUpArmor;

    [Tooltip("英雄的铠甲图")]
    public Sprite heroArmor;

    [Tooltip("英雄的武器图")]
    public Sprite heroArm;

    [Tooltip("英雄的武器大图")]
    public Sprite heroArmMax;

    [Tooltip("英雄的武器大图名字")]
    public Sprite heroArmMaxName;

    [Tooltip("英雄的能量晶石")]
    public Sprite heroEnergyStone;

    [Tooltip("英雄的技能图标")]
    public Sprite[] skillsIcon;

    [Tooltip("英雄在游戏中显示的头像")]
    public Sprite hero_icon;

    [Tooltip("英雄的预制体")]
    public GameObject heroPrefab;

}
