/*
 * Controls an enemy's health bar. Regular and elite enemies use their own child slider named
 * "hpSlider", which the static HealthSystem HP event shows on each hit and hides two seconds
 * later. A boss uses the shared GamingPanel slider, which Update refills every frame from
 * HealthSystem. Update also writes a boss's name and level to the panel. Awake must cache
 * EnemyControl before HpSlider or UpdateHealth run.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour {
    /// <summary>
    /// Looks the slider up again on every access, so it tracks the current hierarchy. It returns
    /// null when the child or panel is absent, or the enemy type is not listed.
    /// </summary>
    private UnityEngine.UI.Slider HpSlider {
        get {
            switch (enemyControl.enemyAttri.enemyType) {
                case EnemyType.Normal:
                    if (Helper.TransformHelper.FindChildByName(transform, "hpSlider") != null)
                        return Helper.TransformHelper.FindChildByName(transform, "hpSlider").GetComponent<UnityEngine.UI.Slider>();
                    break;
                case EnemyType.Elite:
                    if (Helper.TransformHelper.FindChildByName(transform, "hpSlider") != null)
                        return Helper.TransformHelper.FindChildByName(transform, "hpSlider").GetComponent<UnityEngine.UI.Slider>();
                    break;
                case EnemyType.Boss:
                    if (GamingPanel.instance)
                        return GamingPanel.instance.bossHpSlider;
                    break;
                default:
                    break;
            }
            return null;
        }
    }

    private void Awake() {
        enemyControl = transform.GetComponent<EnemyControl>();
        if (HpSlider != null) {
            HpSlider.gameObject.SetActive(false);
        }
    }
    private void OnEnable() {
        HealthSystem.onHpChange += UpdateHealth;
    }
    /// <summary>
    /// Turns the enum into display text, and both None and any unlisted value fall back to "Boss".
    /// </summary>
    private string ReturnEnemyName(EnemyName enemyName) {
        switch (enemyName) {
            case EnemyName.None:
                return "Boss";
            case EnemyName.BossYite:
                return "伊特";
            case EnemyName.EliteLuoke:
                return "洛克";
            case EnemyName.ElitePaopao:
                return "泡泡星人";
            case EnemyName.EliteZuanshi:
                return "戴蒙";
            case EnemyName.EliteMofang:
                return "柯比";
            case EnemyName.EliteJianshang:
                return "监狱长";
            default:
                return "Boss";
        }
    }
    /// <summary>
    /// The boss bar shows only while the FSM is enabled and some MeshRenderer exists under this
    /// enemy. Its range becomes 0..MaxHp, so for example 120 of 300 HP fills 40%.
    /// </summary>
    private void Update() {
        if (HpSlider != null && enemyControl.enemyAttri.enemyType == EnemyType.Boss && enemyControl.GetComponent<AI.FSM.FSMBase>().enabled) {
            if (transform.GetComponentInChildren<MeshRenderer>() != null) {
                HpSlider.gameObject.SetActive(true);
            }
            HpSlider.maxValue = (float)base.GetComponent<HealthSystem>().MaxHp;
            HpSlider.value = (float)base.GetComponent<HealthSystem>().CurrentHp;
            GamingPanel.instance.bossHpText.text = HpSlider.value + "";
        }
        // Only a boss writes its name and level to the panel.
        if (GamingPanel.instance && enemyControl.enemyAttri.enemyType == EnemyType.Boss) {
            EnemyName enemyName = transform.GetComponent<EnemyControl>().enemyName;
            int level = transform.GetComponent<EnemyControl>().enemyAttri.enemyLevel;
            GamingPanel.instance.bossInfo.text = ReturnEnemyName(enemyName) + " lv:" + level;
        }
    }
    /// <summary>
    /// Unsubscribing is required because the static event keeps a reference to this instance after
    /// it is disabled or destroyed.
    /// </summary>
    private void OnDisable() {
        HealthSystem.onHpChange -= UpdateHealth;
        if (HpSlider != null) {
            HpSlider.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Set in Awake, and HpSlider and UpdateHealth read it without null checks.
    /// </summary>
    private EnemyControl enemyControl;
    private void UpdateHealth(float percentage, GameObject go) {
        // The event is shared by every HealthSystem, so only changes raised by this enemy's own
        // object are handled.
        if (go == gameObject) {
            switch (enemyControl.enemyAttri.enemyType) {
                case EnemyType.Normal:
                    NormalEnemyUpdateHealth(percentage);
                    break;
                case EnemyType.Elite:
                    NormalEnemyUpdateHealth(percentage);
                    break;
                case EnemyType.Boss:
                    HpSlider.value = percentage;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Restarting the timer makes the bar hide two seconds after the last hit. Hits at 0s and 1.5s
    /// hide it at 3.5s.
    /// </summary>
    private void NormalEnemyUpdateHealth(float percentage) {
        CancelInvoke("HideOnDestroy");
        HpSlider.gameObject.SetActive(true);
        HpSlider.value = percentage;
        Invoke("HideOnDestroy", 2.0f);
    }
    private void HideOnDestroy() {
        HpSlider.gameObject.SetActive(false);
    }
}
