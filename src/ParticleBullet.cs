/*
 * Moves a skill projectile toward a target and turns particle collisions into damage, knockback,
 * sound, screen shake and a hit effect. The caster supplies skillInfo, skillManager and target
 * before the projectile runs. On arrival the projectile destroys itself, and it spawns a hit
 * effect there only if no particle collision has already produced one. Each collision is routed by
 * the struck object's tag to enemy, hero or breakable-object handling. Every damage value comes
 * from skillManager.CalculateDamage.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleBullet : MonoBehaviour
{
    [Header("飞行速度")]
    public float speed = 5f;
    [HideInInspector]
    public SkillInfo skillInfo;
    [HideInInspector]
    public SkillManager skillManager;
    [HideInInspector]
    public Transform target;
    [Header("是否有爆炸伤害")]
    public bool hasBoomDamage;
    /// <summary>
    /// Set by any particle collision, so the arrival in Update does not spawn a second hit effect.
    /// </summary>
    bool hasTriggeredOther;

    void Update()
    {
        if (target != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
            // MoveTowards never overshoots, so the distance eventually reaches this threshold and
            // the projectile is destroyed.
            if (Vector3.Distance(transform.position, target.position) < 0.001f)
            {
                if (!hasTriggeredOther)
                {
                    CreateHitEffect(transform.position);
                }
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Counts processed collisions per object. First hit: added as 1 and processed. Second hit: 1
    /// becomes 2 and processed. Third hit: returns at the check below. Each object is damaged at
    /// most twice.
    /// </summary>
    Dictionary<GameObject, int> hitCount = new Dictionary<GameObject, int>();
    void OnParticleCollision(GameObject other)
    {
        if (other != null)
        {
            // Set before the hit cap is checked, so even an ignored collision suppresses the
            // arrival effect.
            hasTriggeredOther = true;
        }
        if (hitCount.ContainsKey(other))
        {
            if (hitCount[other] >= 2)
            {
                return;
            }
            else
            {
                hitCount[other]++;
            }
        }
        else
        {
            hitCount.Add(other, 1);
        }
        if (skillInfo.skillHitVoice != string.Empty)
        {
            GlobalAudioPlayer.PlaySFX(skillInfo.skillHitVoice);
        }
        // Turned true by the callback passed to CalculateDamage, if that method invokes it. It is
        // read after the call to mark the hit as critical.
        bool isCirt = false;

        // Only the first damage entry drives shake, knockback direction and the hurt info passed
        // on.
        if (skillInfo.damageInfos.Count != 0 && skillInfo.damageInfos[0].isShakeScreen)
        {
            Camera.main.GetComponent<CameraFollow>().CamShake(skillInfo.damageInfos[0].shakeDur, skillInfo.damageInfos[0].shakeForce);
        }
        switch (other.tag)
        {
            case "Enemy":
                var damage1 = skillManager.CalculateDamage(skillInfo, other.transform, () => isCirt = true);
                if (hasBoomDamage)
                {
                    // Area damage: every collider on the Enemy layer within 4 units of the struck
                    // enemy takes the same damage and crit flag. This includes the struck enemy
                    // itself when its collider is on that layer.
                    Collider2D[] colliders = Physics2D.OverlapCircleAll(other.transform.position, 4f, 1 << LayerMask.NameToLayer("Enemy"));
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        EnemyHurt(colliders[i].transform, damage1, isCirt);
                    }
                }
                else
                {
                    EnemyHurt(other.transform, damage1, isCirt);
                }
                break;
            case "mainHero":
                var damage3 = skillManager.CalculateDamage(skillInfo, other.transform, () => isCirt = true);
                HeroHurt(other.transform, damage3);
                break;
            case "DamageableGoods":
                var damage4 = skillManager.CalculateDamage(skillInfo, other.transform, () => isCirt = true);
                if (other.GetComponentInParent<DamageableGoods>())
                {
                    other.GetComponentInParent<DamageableGoods>().Hurt(damage4, isCirt);
                }
                break;
            default:
                break;
        }
        // The x position is taken from the struck object and the y and z from the projectile, each
        // shifted by the skill's hit-effect offsets.
        CreateHitEffect(new Vector3(other.transform.position.x + skillInfo.hitEffectXDelta, transform.position.y + skillInfo.hitEffectYDelta, transform.position.z));
        if (transform.Find("yinzi") != null)
        {
            transform.Find("yinzi").gameObject.SetActive(false);
        }
    }
    void CreateHitEffect(Vector3 pos)
    {
        if (skillInfo.hitEffect != null)
        {
            GameObject go = Instantiate(skillInfo.hitEffect);
            go.SetActive(true);
            go.transform.position = pos;
            // Copies the caster's yaw so the effect faces the same way as the caster.
            go.transform.eulerAngles = new Vector3(go.transform.eulerAngles.x, skillManager.transform.eulerAngles.y, go.transform.eulerAngles.z);
            Destroy(go, 0.5f);
        }
    }
    void EnemyHurt(Transform enemy, int damage, bool isCrit)
    {
        if (enemy.GetComponent<EnemyControl>() != null)
        {
            if (skillInfo.damageInfos.Count != 0)
            {
                // With directionByFace, a caster yaw of exactly 0 pushes toward +1 and any other
                // yaw toward -1. Otherwise the push points away from the caster, for example
                // caster x 2 and enemy x 5 gives 1. Without damage info, the hit pushes toward 1
                // and passes null.
                float KBForce = skillInfo.damageInfos[0].directionByFace ? skillManager.transform.eulerAngles.y == 0 ? 1 : -1 : skillManager.transform.position.x < enemy.position.x ? 1 : -1;
                enemy.GetComponent<EnemyControl>().EnemyHurt(damage, isCrit, KBForce, skillInfo.damageInfos[0]);
            }
            else
            {
                enemy.GetComponent<EnemyControl>().EnemyHurt(damage, isCrit, 1, null);
            }
        }
    }
    void HeroHurt(Transform hero, int damage)
    {
        if (hero.GetComponent<HeroCombat>() != null)
        {
            if (skillInfo.damageInfos.Count != 0)
            {
                // Same direction rule as EnemyHurt, applied to the hero.
                float KBForce = skillInfo.damageInfos[0].directionByFace ? skillManager.transform.eulerAngles.y == 0 ? 1 : -1 : skillManager.transform.position.x < hero.position.x ? 1 : -1;
                hero.GetComponent<HeroCombat>().HeroHurt(damage, KBForce, skillInfo.damageInfos[0]);
            }
            else
            {
                hero.GetComponent<HeroCombat>().HeroHurt(damage, 1, null);
            }
        }
    }
}
