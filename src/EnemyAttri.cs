/*
 * Derives an enemy's combat numbers from enemyLevel and enemyType on every read; each getter
 * recomputes and stores into its private field, which holds only the latest value.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyAttri
{
    public int enemyAttack
    {
        get
        {
            // Level 10 gives 100 attack, 120 for Elite and 150 for Boss; the int cast truncates.
            _enemyAttack = 10 * enemyLevel;
            if (enemyType == EnemyType.Elite)
            {
                _enemyAttack = (int)(_enemyAttack * 1.2f);
            }
            else if (enemyType == EnemyType.Boss)
            {
                _enemyAttack = (int)(_enemyAttack * 1.5f);
            }
            return _enemyAttack;
        }
    }
    public int enemyDefence
    {
        get
        {
            _enemyDefence = 2 * enemyLevel;
            return _enemyDefence;
        }
    }

    [Header("怪物类型")]
    public EnemyType enemyType;
    public int enemyHp
    {
        get
        {
            // Level 10 gives 100 + 10^2.4 ≈ 351, doubled to 702 for Elite and 1404 for Boss.
            _enemyHp = (int)(100 + Mathf.Pow(enemyLevel, 2.4f));
            
            if (enemyType == EnemyType.Elite)
            {
                _enemyHp = _enemyHp * 2;
            }
            else if (enemyType == EnemyType.Boss)
            {
                _enemyHp = _enemyHp * 4;
            }
            return _enemyHp;
        }
    }

    //减伤率=2*(怪物防御/(怪物防御+4*怪物等级+500))
    public float injuryfreeRate
    {
        get
        {
            // Level 10 gives 2 * (20 / 560) ≈ 0.071; the float cast keeps the division from
            // truncating to zero.
            _injuryfreeRate = 2f * ((float)enemyDefence / (enemyDefence + 4 * enemyLevel + 500));
            return _injuryfreeRate;
        }
    }

    public int sword
    {
        get
        {
            // Evaluated in float from left to right: level 10 normal gives 100 * 0.0714 * 351 / 10
            // * 2 ≈ 501.
            _sword = (int)(enemyAttack * injuryfreeRate * enemyHp / enemyLevel * 2f);

            return _sword;
        }
    }
    [Header("等级")]
    public int enemyLevel = 1;

    private int _enemyAttack;
    private int _enemyDefence;
    private int _enemyHp;
    private float _injuryfreeRate;
    private int _sword;
}
