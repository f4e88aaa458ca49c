/*
 * Runs a skill described by a SkillInfo on the hero, an enemy or any other unit, and resolves its
 * damage. ReleaseSkills is the entry point: it applies the skill's flags (invincibility,
 * uncontrollable state, sound, release effect, teleport or dash, camera focus, shake, black
 * screen, shadow hiding), starts the cooldown for non-enemies, then starts DoMultiAttack. After
 * damageDelay, DoMultiAttack calls DoAttack once per DamageInfo, and DoAttack finds targets by
 * distance, raycast or overlap box before calling CalculateDamage, whose formula depends on the
 * caster's tag. The dash tween and the attack and teleport coroutines are kept in fields so
 * StopCoroutines can cut a skill short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Helper;
using DG.Tweening;
using AI.FSM;

public class SkillManager : MonoBehaviour {

    /// <summary>
    /// 位移技能动画（使角色做后空翻或者冲刺的动作，并使角色产生x轴的渐变式位移）
    /// </summary>
    private Tweener moveTweener;

    /// <summary>
    /// 实现连击
    /// </summary>
    private Coroutine attackCoroutine;

    /// <summary>
    /// 瞬移技能
    /// </summary>
    private Coroutine teleportCoroutine;

    #region 初始化碰撞预警方法
    /// <summary>
    /// 显示技能预警（只适用于怪物）
    /// </summary>
    /// <param name="skill"></param>
    void ShowWarning(SkillInfo skill, Vector2 pos, bool needSetPos)
    {
        // Heroes have no EnemyControl, so for them the warning request is silently skipped.
        if (transform.GetComponent<EnemyControl>() != null)
        {
            // The warning object is looked up by the skill asset's name plus "_yujing" and lasts
            // as long as the damage delay.
            transform.GetComponent<EnemyControl>().ShowWarning(skill.name + "_yujing", skill.damageDelay, pos, needSetPos);
        }
    }
    #endregion

    #region 初始化协程
    void Teleport(SkillInfo skill)
    {
        // Kept in a field so StopCoroutines can cancel the teleport during its delay.
        teleportCoroutine = StartCoroutine(SetPos(skill));
    }

    IEnumerator SetPos(SkillInfo skill)
    {
        if (transform.GetComponent<FSMBase>().targetTF)
        {

            Transform targetTF = transform.GetComponent<FSMBase>().targetTF;
            // The unit lands teleportOffset units beyond the target on the far side: enemy at
            // x=10, target at x=4, offset 3 gives x=1, keeping the target's y.
            Vector2 targetPos = transform.position.x >= targetTF.position.x ? new Vector2(targetTF.position.x - skill.teleportOffset, targetTF.position.y) : new Vector2(targetTF.position.x + skill.teleportOffset, targetTF.position.y);
            if (skill.isShowWarning)
            {
                // The warning is shown at the landing spot before the wait, which gives the target
                // teleportDelay seconds to see it.
                ShowWarning(skill, targetPos, true);
            }
            yield return new WaitForSeconds(skill.teleportDelay);
            transform.position = targetPos; //设置怪物在玩家面前
            // Facing is reset after the jump, because the unit now stands on the other side of the
            // target.
            transform.GetComponent<EnemyControl>().LookAtTarget(targetTF.position); //怪物面朝英雄
            // On the teleport path the dash waits until after landing, since ReleaseSkills skips
            // Move when it teleports.
            if (skill.needMove)
            {
                Move(skill);
            }

        }
    }

    void Move(SkillInfo skill)
    {
        int value = skill.isBackMove ? -1 : 1;
        // Facing comes from the Y rotation: 0 means right (+1), anything else means left (-1).
        int faceDir = transform.eulerAngles.y == 0 ? 1 : -1;
        // For example, moveDis 1, moveSpeed 1, isBackMove true, facing right gives a move of 1
        // unit to the left over 0.1 s.
        moveTweener = transform.DOMoveX(transform.position.x + skill.moveDis * value * faceDir, 0.1f / skill.moveSpeed).SetDelay(skill.moveDelay);
    }

    /// <summary>
    /// 镜头聚焦
    /// </summary>
    /// <param name="skill"></param>
    void CameraFocus(SkillInfo skill)
    {
        int faceDir = transform.eulerAngles.y == 0 ? 1 : -1;
        // The last argument is fixed at 0.2 and is not taken from the skill's focusDegree.
        Camera.main.GetComponent<CameraFollow>().CamFocus(faceDir, skill.focusDistance, skill.focusSpeed, skill.focusDelay, skill.focusDur, 0.2f);
    }

    /// <summary>
    /// 镜头震动
    /// </summary>
    /// <param name="skill"></param>
    void CameraShake(SkillInfo skill)
    {
        Camera.main.GetComponent<CameraFollow>().CamShake(skill.shakeDur, skill.shakeForce, skill.shakeScreenDelay);
    }

    /// <summary>
    /// 屏幕变黑
    /// </summary>
    /// <param name="skill"></param>
    void ScreenBlack(SkillInfo skill)
    {
        // deatroyDelay is passed here as well, so the black screen lines up with the release
        // effect's lifetime.
        Camera.main.GetComponent<CameraFollow>().CamBlack(skill.deatroyDelay);
    }

    /// <summary>
    /// 怪物或英雄无敌
    /// </summary>
    void UnitInvincible()
    {
        // Both checks run, so a unit carrying both components gets both flags set. Nothing in this
        // class clears the flags again.
        if (GetComponent<HeroControl>() != null)
        {
            GetComponent<HeroControl>().isInvincible = true;
        }
        if (GetComponent<EnemyControl>() != null)
        {
            GetComponent<EnemyControl>().isInvincible = true;
        }
    }

    /// <summary>
    /// 怪物或英雄霸体
    /// </summary>
    void UnitUncontrollable()
    {
        if (GetComponent<HeroControl>() != null)
        {
            GetComponent<HeroControl>().isUncontrolled = true;
        }
        if (GetComponent<EnemyControl>() != null)
        {
            GetComponent<EnemyControl>().isUncontrolled = true;
        }
    }
    #endregion

    #region 释放技能
    /// <summary>
    /// 释放技能
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="callback"></param>
    public void ReleaseSkills(SkillInfo skill, UnityAction<float> callback = null)
    {
        // Only non-enemy casters are blocked by an active cooldown, and because isCoding lives on
        // the shared asset, a hero's cooldown never blocks enemies using the same asset.
        if (skill.isCoding && !transform.CompareTag("Enemy"))
            return;

        if (skill.isInvincible)
        {
            UnitInvincible();
        }
        if (skill.isUncontrollable)
        {
            UnitUncontrollable();
        }
        if (!string.IsNullOrEmpty(skill.skillVoice))
        {
            if (!GetComponent<AudioSource>())
            {
                // An AudioSource is added on first use so the voice has a source on this unit.
                gameObject.AddComponent<AudioSource>();
            }
            GlobalAudioPlayer.PlaySFX(skill.skillVoice, true, GetComponent<AudioSource>());
        }
        if (skill.startEffect != null)
        {
            StartCoroutine(CreateEffect(skill));
        }
        // Only enemies teleport. Heroes with isTeleport set take the else branch and dash instead.
        if (skill.isTeleport && CompareTag("Enemy"))
        {
            Teleport(skill);
        }
        else
        {
            if (skill.needMove)
            {
                Move(skill);
            }
            if (skill.isShowWarning && CompareTag("Enemy"))
            {
                ShowWarning(skill, Vector2.zero, false);
            }

        }
        if (skill.isCameraFollow)
        {
            CameraFocus(skill);
        }
        if (skill.isShakeScreenAtStart)
        {
            CameraShake(skill);
        }
        if (skill.isBlackScreen)
        {
            ScreenBlack(skill);
        }
        if (skill.isHideShadow)
        {
            HideShadow(skill.deatroyDelay);
        }
        // Enemies never start a cooldown here, and a cd of 0 or less skips it for everyone.
        if (skill.cd > 0 && !transform.CompareTag("Enemy"))
        {
            StartCoroutine(ColdDown(skill, skill.cd, callback));
        }

        // Damage segments always start, whatever branch ran above.
        attackCoroutine = StartCoroutine(DoMultiAttack(skill));
    }

    void HideShadow(float dur)
    {
        if (transform.Find("shadow") != null)
        {
            transform.Find("shadow").gameObject.SetActive(false);
            // The shadow comes back after dur seconds, even if the skill was stopped early.
            StartCoroutine(ShowShadow(dur));
        }
    }

    IEnumerator ShowShadow(float dur)
    {
        yield return new WaitForSeconds(dur);
        if (transform.Find("shadow") != null)
        {
            transform.Find("shadow").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 创建特效
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    IEnumerator CreateEffect(SkillInfo skill)
    {
        // Collision skills spawn their effect only after damageDelay, so the projectile appears
        // when damage would begin; other types spawn at once.
        yield return new WaitForSeconds(skill.damageType == DamageType.Collision ? skill.damageDelay : 0);

        GameObject startEffect;
        if (skill.startEffect2 != null)
        {
            // The spawn point is a child transform named exactly like the skill asset.
            // startEffect2, when set, is used for a left-facing caster.
            startEffect = transform.eulerAngles.y == 0 ? Instantiate(skill.startEffect, transform.Find(skill.name).position, transform.Find(skill.name).rotation) : Instantiate(skill.startEffect2, transform.Find(skill.name).position, transform.Find(skill.name).rotation);
        }
        else
            startEffect = Instantiate(skill.startEffect, transform.Find(skill.name).position, transform.Find(skill.name).rotation);

        if (skill.damageType == DamageType.Collision)
        {
            // Collision damage is carried by these ParticleBullet components, which get the skill
            // and this manager (and therefore access to CalculateDamage); DoAttack's Collision
            // case does nothing.
            ParticleBullet[] particleBullets = startEffect.GetComponentsInChildren<ParticleBullet>();
            for (int i = 0; i < particleBullets.Length; i++)
            {
                particleBullets[i].skillInfo = skill;
                particleBullets[i].skillManager = this;
                if (skill.isShowWarning)
                {
                    // A bullet's target is set to the first child of the warning object, so a
                    // Collision skill with warnings needs a "_yujing" child that has at least one
                    // child.
                    particleBullets[i].target = transform.Find(skill.name + "_yujing").GetChild(0);
                }
            }
        }
        if (skill.isFollow)
        {
            // The "Effect" holder child is created on first use, so effects that follow the caster
            // share one parent.
            if (transform.Find("Effect") == null)
            {
                GameObject g = new GameObject();
                g.name = "Effect";
                g.transform.SetParent(transform, false);
            }
            startEffect.transform.SetParent(transform.Find("Effect"), true);
        }
        // The scale is reset after parenting because SetParent with worldPositionStays true can
        // change localScale to keep the world size.
        startEffect.transform.localScale = Vector3.one;
        startEffect.SetActive(true);
        Destroy(startEffect, skill.deatroyDelay);
    }

    /// <summary>
    /// 技能冷却
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="cd"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    IEnumerator ColdDown(SkillInfo skill, float cd, UnityAction<float> callback = null)
    {
        if (callback != null)
        {
            callback(cd);
        }
        // The callback first gets the full cd, then the remaining time after each step of about 5
        // frames. For example, cd 5 with deltaTime 0.02 counts down in 0.1 s steps, about 50
        // ticks, and the last value passed may be zero or slightly negative.
        skill.isCoding = cd > 0;
        while (skill.isCoding)
        {
            yield return new WaitForSeconds(Time.deltaTime * 5);
            cd -= Time.deltaTime * 5;
            if (callback != null)
            {
                callback(cd);
            }
            skill.isCoding = cd > 0;
        }
    }

    IEnumerator DoMultiAttack(SkillInfo skill)
    {
        // The segment timers run one after another: the first hit lands at damageDelay plus
        // damageInfos[0].hitInterval, and each later hit waits its own interval after the previous
        // one.
        yield return new WaitForSeconds(skill.damageDelay);
        for (int i = 0; i < skill.damageInfos.Count; i++)
        {
            yield return new WaitForSeconds(skill.damageInfos[i].hitInterval);
            DoAttack(skill, skill.damageInfos[i]);
        }
    }
    #endregion

    #region 伤害检测
    /// <summary>
    /// 计算并添加伤害
    /// </summary>
    /// <param name="skill"></param>
    void DoAttack(SkillInfo skill,DamageInfo damageInfo)
    {
        if (damageInfo.needMove)
        {

            int value = damageInfo.isBackMove ? -1 : 1;
            // The sign of faceDir is inverted and then subtracted, so this segment dash goes the
            // same way as Move: forward, or backward when isBackMove is set.
            int faceDir = transform.eulerAngles.y == 0 ? -1 : 1;
            transform.DOMoveX(transform.position.x - damageInfo.moveDis * value * faceDir, 0.1f / damageInfo.moveSpeed).SetDelay(damageInfo.moveDelay);
        }
        // NameToLayer gives layer indices; they are shifted into bit masks for the physics queries
        // and compared directly with gameObject.layer.
        LayerMask enemyLayerMask = LayerMask.NameToLayer("Enemy");
        LayerMask itemLayerMask = LayerMask.NameToLayer("Item");
        bool isCrit = false;
        switch (skill.damageType)
        {
            case DamageType.Distance:
                // Distance mode hits only the FSM target, and through HeroCombat, so it expects
                // the caster to be aimed at the hero.
                if (GetComponent<FSMBase>().targetTF == null)
                    break;
                Transform targetTF = GetComponent<FSMBase>().targetTF;
                if (Mathf.Abs(transform.position.x - targetTF.position.x) <= skill.effctiveAttackRangeX)
                {
                    if (Mathf.Abs(transform.position.y - targetTF.position.y) <= skill.effctiveAttackRangeY)
                    {
                        // With directionByFace set, knockback follows the caster's facing;
                        // otherwise it points from the caster toward the target's side.
                        float face = damageInfo.directionByFace ?  (transform.eulerAngles.y == 0 ? 1 : -1) :(transform.position.x >= targetTF.transform.position.x ? -1 : 1);
                        int damage = CalculateDamage(skill, targetTF);
                        targetTF.GetComponent<HeroCombat>().HeroHurt(damage, face, damageInfo);
                        GlobalAudioPlayer.PlaySFX(skill.skillHitVoice);
                        CreatHitEffect(skill, targetTF.position, targetTF, 0.5f);
                    }
                }
                // The shake happens whenever a target exists, even if it was outside the range
                // check.
                if (damageInfo.isShakeScreen)
                {
                    Camera.main.GetComponent<CameraFollow>().CamShake(skill.shakeDur, skill.shakeForce, 0);
                }
                break;

            case DamageType.Ray:
                Vector3 pos = transform.position + Vector3.up * 2;
                // The ray starts 2 units up and skillXAxisDelta behind the caster, then runs range
                // units in the facing direction.
                pos.x = transform.eulerAngles.y == 0 ? pos.x - skill.skillXAxisDelta : pos.x + skill.skillXAxisDelta;
                RaycastHit2D[] raycast = Physics2D.RaycastAll(pos, transform.eulerAngles.y == 0 ? Vector2.right : Vector2.left, skill.range, (1 << enemyLayerMask) | (1 << itemLayerMask));
                Debug.DrawRay(pos, Vector3.right, Color.red, skill.range);

                for (int i = 0; i < raycast.Length; i++)
                {
                    // isCrit is reset for each hit, and the lambda passed to CalculateDamage sets
                    // it when that hit crits.
                    isCrit = false;
                    LayerMask targetLayerName = raycast[i].collider.gameObject.layer;
                    // Sound and hit effect play for every ray hit, items included, before the
                    // layer is checked.
                    GlobalAudioPlayer.PlaySFX(skill.skillHitVoice);
                    CreatHitEffect(skill, raycast[i].point, raycast[i].transform, 0.5f);
                    if (targetLayerName == enemyLayerMask)
                    {
                        int damage = CalculateDamage(skill, raycast[i].transform, () => isCrit = true);
                        float face = damageInfo.directionByFace ? (transform.eulerAngles.y == 0 ? 1 : -1) : (transform.position.x >= raycast[i].transform.position.x ? -1 : 1);
                        raycast[i].collider.GetComponent<EnemyControl>().EnemyHurt(damage, isCrit, face, damageInfo);
                        if (damageInfo.isShakeScreen)
                        {
                            // Shake and slow motion are triggered once per enemy hit, so a ray
                            // through three enemies triggers them three times.
                            CameraShake(damageInfo);
                        }
                        SlowMotion(damageInfo);
                    }
                    else if (targetLayerName == itemLayerMask)
                    {
                        int damage = CalculateDamage(skill, raycast[i].transform, () => isCrit = true);
                        if (raycast[i].collider.GetComponent<DamageableGoods>())
                        {
                            raycast[i].collider.GetComponent<DamageableGoods>().Hurt(damage, isCrit);
                        }
                    }
                }
                break;

            case DamageType.Range:
                Vector3 centerPos = transform.position;
                centerPos.x = transform.eulerAngles.y == 0 ? centerPos.x - skill.skillXAxisDelta : centerPos.x + skill.skillXAxisDelta;
                // Box example: caster at (0,0) facing right, delta 0.2, range 3, rangeY 0.5 spans
                // (-0.2,0) to (2.8,0.5). It only extends upward from the caster's y.
                Vector2 endPos = new Vector2(transform.eulerAngles.y == 0 ? centerPos.x + skill.range : centerPos.x - skill.range, centerPos.y + skill.rangeY);
                // Unlike the ray, this box queries only the Enemy layer, so items are not hit.
                Collider2D[] collider2Ds = Physics2D.OverlapAreaAll(centerPos, endPos, (1 << enemyLayerMask));
                for (int i = 0; i < collider2Ds.Length; i++)
                {
                    isCrit = false;
                    GlobalAudioPlayer.PlaySFX(skill.skillHitVoice);
                    CreatHitEffect(skill, collider2Ds[i].transform.position, collider2Ds[i].transform, 0.5f);
                    int damage = CalculateDamage(skill, collider2Ds[i].transform, () => isCrit = true);
                    float face = damageInfo.directionByFace ? (transform.eulerAngles.y == 0 ? 1 : -1) : (transform.position.x >= collider2Ds[i].transform.position.x ? -1 : 1);
                    collider2Ds[i].GetComponent<EnemyControl>().EnemyHurt(damage, isCrit, face, damageInfo);
                    if (damageInfo.isShakeScreen)
                    {
                        CameraShake(damageInfo);
                    }
                    SlowMotion(damageInfo);
                }
                break;

            // Collision damage is applied by the ParticleBullet instances set up in CreateEffect.
            case DamageType.Collision:
                break;
        }
    }

    void CameraShake(DamageInfo damageInfo)
    {
        Camera.main.GetComponent<CameraFollow>().CamShake(damageInfo.shakeDur, damageInfo.shakeForce, 0f);
    }

    void SlowMotion(DamageInfo damageInfo)
    {
        // Frame counts are divided by 12, so a pauseFrameCount of 6 passes 0.5.
        Camera.main.GetComponent<CameraFollow>().StartSlowMotionDelay(damageInfo.pauseFrameCount / 12f, 0);
    }

    /// <summary>
    /// 技能停止
    /// </summary>
    public void StopCoroutines()
    {
        if (moveTweener != null)
        {
            // Only the Move tween is paused. Segment dashes from DoAttack, cooldown, effect and
            // shadow coroutines keep running.
            moveTweener.Pause();
        }
        if (attackCoroutine != null)
        {
            StopCoroutine(attackCoroutine);
        }
        if (teleportCoroutine != null)
        {
            StopCoroutine(teleportCoroutine);
        }
    }
    #endregion

    /// <summary>
    /// 创建英雄与怪物技能特效
    /// </summary>
    /// <param name="hitPos"></param>
    /// <param name="targetTrans"></param>
    void CreatHitEffect(SkillInfo skill, Vector3 hitPos, Transform targetTrans, float detroyDelay = 0.5f)
    {
        if (skill.hitEffect != null)
        {
            GameObject effect = Instantiate(skill.hitEffect);
            effect.SetActive(true);
            // Each hit effect is jittered by up to ±0.5 on both axes around the offset hit point,
            // so repeated hits don't stack exactly.
            effect.transform.position = new Vector2(hitPos.x + skill.hitEffectXDelta + Random.Range(-0.5f, 0.5f), hitPos.y + skill.hitEffectYDelta + Random.Range(-0.5f, 0.5f));
            // The effect is turned 180 degrees from the target's Y rotation so it faces back
            // toward the attacker.
            effect.transform.eulerAngles = new Vector3(effect.transform.eulerAngles.x, targetTrans.eulerAngles.y + 180, effect.transform.eulerAngles.z);
            Destroy(effect, detroyDelay);
        }
    }


    /// <summary>
    /// 计算伤害
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public int CalculateDamage(SkillInfo skill, Transform target, System.Func<bool> fun = null)
    {
        //未选择英雄时使用默认英雄
        string firstHeroName = string.IsNullOrEmpty(GameManager.Instance.firstHeroName) ?"chiyan":GameManager.Instance.firstHeroName ;
        // The hero branch reads stats from save data for firstHeroName, falling back to "chiyan"
        // when none is chosen.
        if (gameObject.CompareTag("mainHero"))
        {
          
            HeroCombat heroCombat = GetComponent<HeroCombat>();
            //龙炎属性加成
            float dragonAddMinAttack = UserManager.Instance.userData.fieryDragon.dragonAddMinAttack;
            float dragonAddMaxAttack = UserManager.Instance.userData.fieryDragon.dragonAddMaxAttack;
            //英雄百分比伤害
            float percentageDamage = Random.Range(
                   UserManager.Instance.userData.heroes[firstHeroName].minAttack * (1 + heroCombat.attackAddition + dragonAddMinAttack),
                   UserManager.Instance.userData.heroes[firstHeroName].maxAttack * (1 + heroCombat.attackAddition + dragonAddMaxAttack));
            int heroLv = UserManager.Instance.userData.heroes[firstHeroName].heroLevel;

            //怪物处理
            if (target.CompareTag("Enemy"))
            {
                // Worked example: roll 100, skillRatio 1.5, damage 10 gives 160; injuryfreeRate
                // 0.1 gives 144; enemy level 12 and hero level 10 give factor 0.96, so the result
                // is 138.
                int enemyLv = target.GetComponent<EnemyControl>().enemyAttri.enemyLevel;
                //英雄增加伤害
                int heroAddDamage = (int)((percentageDamage * skill.skillRatio + skill.damage) * (1 - target.GetComponent<EnemyControl>().enemyAttri.injuryfreeRate) * Mathf.Abs(1 - (enemyLv - heroLv) * 0.02f));
                //防止伤害出现差距过大导致伤害为负数
                if (heroAddDamage <= 0)
                    heroAddDamage = 1;
                //配置前的暴击几率
                float perCritBeforeFonfig = (float)UserManager.Instance.userData.heroes[firstHeroName].crit;
                //龙炎增加暴击概率
                float dragonAddCritPro = UserManager.Instance.userData.fieryDragon.dragonAddCritPro;
                //英雄暴击点
                if (Random.Range(0.0f, 1.0f) <= perCritBeforeFonfig * (dragonAddCritPro > 0 ? dragonAddCritPro : 1) * (1 + heroCombat.critAddtion))
                {
                    //配置暴击伤害倍率
                    float perCritDamageBeforeConfig =(float) UserManager.Instance.userData.heroes[firstHeroName].critDamageMul;
                    //配置宠物后，增加暴击伤害
                    float dragonAddCritDamage = UserManager.Instance.userData.fieryDragon.dragonAddCritDamage;
                    // The crit multiplier is the hero's critDamageMul plus the dragon bonus. The
                    // dragon's crit chance bonus instead multiplies the base chance, and only when
                    // it is positive.
                    perCritDamageBeforeConfig += dragonAddCritDamage;
                    heroAddDamage = (int)(heroAddDamage * perCritDamageBeforeConfig);
                    // The callback runs only on a crit; callers use it to set their isCrit flag.
                    fun?.Invoke();
                }
                return heroAddDamage;
            }
            else
                return (int)(percentageDamage * skill.skillRatio + skill.damage);
        }
        else if (gameObject.CompareTag("Enemy"))
        {
            // Enemy damage is flat: the enemy's attack attribute plus the skill's fixed damage,
            // with no randomness or defence.
            int enemyDamage = GetComponent<EnemyControl>().enemyAttri.enemyAttack + skill.damage;
            return enemyDamage;
        }
        else
        {
            int dragonLv = UserManager.Instance.userData.fieryDragon.dragonLevel;
            // Any caster that is neither hero nor enemy is scaled by dragon level. Level 0 gives
            // 100; level 10 gives about 1.1 × 351.2 × 1.073 ≈ 414, before the skill's damage is
            // added.
            float dragonDamage = (1+dragonLv/100f) * (Mathf.Pow(dragonLv,2.4f)+100)*(1+(float)(4*dragonLv)/(float)(5*(dragonLv+100)));
            return (int)dragonDamage + skill.damage;
        }
    }
}

/// <summary>
/// Serializable data holding an event label, a speaker name and message text; nothing in this file
/// reads it.
/// </summary>
[System.Serializable]
public class Tip
{
    public string eventLabel;
    public string talker;
    public string messageDetail;
}
