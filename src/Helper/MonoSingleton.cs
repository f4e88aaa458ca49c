/*
 * Lazy per-type singleton: Instance caches the first scene object of type T, or creates a new
 * GameObject carrying T when there is none.
 */
using UnityEngine;

namespace Helper
{
    /// <summary>
    /// 脚本单例类：Instance 找到场景中的对象，没有时创建；对象被销毁后重新查找
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed cached instance as null,
                // which triggers a fresh lookup.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject("Singleton of " + typeof(T)).AddComponent<T>();
                    }
                }
                return instance;
            }
        }
    }
}
