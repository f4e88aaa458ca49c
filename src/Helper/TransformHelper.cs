/*
 * Depth-first, pre-order search: each child's name is checked before its own descendants. Example:
 * if child A has a grandchild named X and A's later sibling B is also named X, the grandchild is
 * returned.
 */
using UnityEngine;

namespace Helper
{
    /// <summary>
    /// 变换组件助手类
    /// </summary>
    public static class TransformHelper
    {
        /// <summary>
        /// 在所有后代中按名称查找物体，找不到返回 null
        /// </summary>
        public static Transform FindChildByName(Transform currentTF, string childName)
        {
            for (int i = 0; i < currentTF.childCount; i++)
            {
                Transform child = currentTF.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }
                Transform found = FindChildByName(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
