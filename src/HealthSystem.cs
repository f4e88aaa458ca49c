/*
 * Holds HP, mana and energy for one object and clamps every change into 0..max. After each change
 * it raises a static event carrying the sender's GameObject, so listeners shared by all instances
 * can tell which object changed. HP is sent as a fraction, while mana and energy are sent as
 * current and max.
 */
using UnityEngine;

public class HealthSystem : MonoBehaviour
{
    [Header("是否无敌")]
    public bool isInvincible    ;
    [Header("最大血量")]
    public int  MaxHp           ;
    [Header("当前血量")]
    public int  CurrentHp       ;

    [Header("最大蓝量")]
    public float MaxMp;
    [Header("当前蓝量")]
    public float CurrentMp;

    [Header("最大能量")]
    public float MaxEnergy;
    [Header("当前能量")]
    public float CurrentEnergy;
    public delegate void OnHpChange(float percentage,GameObject GO);//代理用于触发事件
    /// <summary>
    /// The static event gives all instances a single subscriber list.
    /// </summary>
    public static event OnHpChange onHpChange;
    public delegate void OnMpChange(float curent,float max,GameObject GO);//代理用于触发事件
    public static event OnMpChange onMpChange;
    public delegate void OnEnergyChange(float current, float max, GameObject GO);//代理用于触发事件
    public static event OnEnergyChange onEnergyChange;

    /// <summary>
    /// While invincible, damage is ignored and no event fires. Otherwise, 30 HP minus 50 damage
    /// clamps to 0.
    /// </summary>
    public void SubstractHealth(int damage) {
        if (!isInvincible) {
            CurrentHp = Mathf.Clamp(CurrentHp - damage, 0, MaxHp);
            HpUpdateEvent();
        }
    }

    /// <summary>
    /// This ignores invincibility, and a negative amount lowers HP.
    /// </summary>
    public void AddHealth(int amount) {
        CurrentHp = Mathf.Clamp(CurrentHp + amount, 0, MaxHp);
        HpUpdateEvent();
    }
    /// <summary>
    /// MaxHp is set to amount, not increased by it; CurrentHp is held at or below it.
    /// </summary>
    public void ExpandMaxHp(int amount) {
        MaxHp = amount;
        CurrentHp = Mathf.Min(CurrentHp, MaxHp);
        HpUpdateEvent();
    }

    public void SubstractMp(float count) {
        // The -= writes CurrentMp before clamping, but the clamped result then overwrites it.
        CurrentMp = Mathf.Clamp(CurrentMp -= count, 0, MaxMp);
        MpUpdateEvent();
    }

    public void AddMp(float count) {
        CurrentMp =Mathf.Clamp(CurrentMp += count, 0, MaxMp);
        MpUpdateEvent();
    }
    public void SubstractEnergy(float count) {
        CurrentEnergy = Mathf.Clamp(CurrentEnergy -= count, 0, MaxEnergy);
        EnergyUpdateEvent();
    }

    public void AddEnergy(float count) {
        CurrentEnergy = Mathf.Clamp(CurrentEnergy += count, 0, MaxEnergy);
        EnergyUpdateEvent();
    }
    private void HpUpdateEvent() {
        // With MaxHp 200 and CurrentHp 50 this gives 0.25.
        float currenHpPercentage = 1.0f / MaxHp * CurrentHp;
        if (onHpChange != null) {
            onHpChange(currenHpPercentage,gameObject);
        }
    }
    private void MpUpdateEvent() {
        if (onMpChange != null) {
            onMpChange(CurrentMp,MaxMp, gameObject);
        }
    }
    private void EnergyUpdateEvent() {
        if (onEnergyChange != null) {
            onEnergyChange(CurrentEnergy, MaxEnergy, gameObject);
        }
    }
}
