/*
 * Resets isCoding to false on every skillInfos entry during Awake.
 */
using UnityEngine;


public class EnemyCombat : MonoBehaviour
{
    public SkillInfo[] skillInfos;

    void Awake()
    {

        for (int i = 0; i < skillInfos.Length; i++)
        {
            skillInfos[i].isCoding = false;
        }

    }

}
