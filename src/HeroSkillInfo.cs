/*
 * Serializable data for one hero skill that builds a display text: the name line, the description
 * line and, when nonzero, the base damage.
 */
using Sirenix.OdinInspector;
using UnityEngine;
[System.Serializable]
public class HeroSkillInfo 
{
	public string skillIcon;
	public string skillName;
	public string skillDetail;
	public int skillBaseDamage;
	public string SkillAllDetail
	{
		get
		{
			string content = string.Empty;
			content += "技能名称:" + skillName + "\n";
			content += "技能描述:" + skillDetail + "\n";
			// A base damage of 0 drops the damage line, so the text ends with the newline after
			// the description.
			if (skillBaseDamage != 0)
			{
				content += "技能基础伤害:" + skillBaseDamage;
			}
			return content;
		}
	}
}
