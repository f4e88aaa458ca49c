/*
 * Shows the shared boss slider on GamingPanel while this object is enabled and fills it from
 * HealthSystem.onHpChange events that name this object; disabling hides the slider and
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHealthBar : MonoBehaviour {

    void OnEnable() {
        HealthSystem.onHpChange += UpdateHealth;
        //设置父物体的显示隐藏
        if(GamingPanel.instance!=null && GamingPanel.instance.bossHpSlider != null)
        {
            GamingPanel.instance.bossHpSlider.gameObject.SetActive(true);
        }
    }

    void OnDisable() {
        //设置父物体的显示隐藏
        if(GamingPanel.instance!=null && GamingPanel.instance.bossHpSlider!=null)
        {
            GamingPanel.instance.bossHpSlider.gameObject.SetActive(false);
        }
        
        HealthSystem.onHpChange -= UpdateHealth;
    }

    private void UpdateHealth(float percentage, GameObject go) {
        // The event is static and reports every object's health, so only events for this object
        // move the slider.
        if(go == this.gameObject) {
            GamingPanel.instance.bossHpSlider.value = percentage;
        }
    }
}
