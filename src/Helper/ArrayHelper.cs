/*
 * Extension methods giving arrays search, min/max, sort and map helpers through plain loops. Find
 * returns default(T) when nothing matches; GetMax and GetMin read array[0] first, so an empty
 * array throws; OrderBy and OrderDescding reorder the given array in place.
 */
using System;

namespace Helper
{
    /// <summary>
    /// 数组扩展方法
    /// </summary>
    public static class ArrayHelper
    {
        //查找
        public static T Find<T>(this T[] array, Func<T, bool> condition)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (condition(array[i]))
                {
                    return array[i];
                }
            }

            return default(T);
        }
        //查找所有
        public static T[] FindAll<T>(this T[] array, Func<T, bool> condition)
        {
            System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
            foreach (var item in array)
            {

                if (condition(item))
                {
                    list.Add(item);
                }
            }

            return list.ToArray();
        }
        //获取最大
        public static T GetMax<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            T max = array[0];

            foreach (var item in array)
            {
                // Strict comparison keeps the first of equal maxima: keys 3, 7, 7 return the first
                // 7.
                if (condition(max).CompareTo(condition(item)) < 0)
                {
                    max = item;
                }
            }

            return max;
        }
        //获取最小
        public static T GetMin<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            T min = array[0];

            foreach (var item in array)
            {
                if (condition(min).CompareTo(condition(item)) > 0)
                {
                    min = item;
                }
            }

            return min;
        }
        //排序
        public static void OrderBy<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            // Bubble sort; neighbours swap only when strictly out of order, so equal keys keep
            // their order. Keys 3, 1, 2 become 1, 2, 3 in the first pass.
            for (int i = 0; i < array.Length - 1; i++)
            {
                for (int j = 0; j < array.Length - 1 - i; j++)
                {
                    if (condition(array[j]).CompareTo(condition(array[j + 1])) > 0)
                    {
                        var temp = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = temp;
                    }
                }
            }
        }
        //降序排序
        public static void OrderDescding<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            for (int i = 0; i < array.Length - 1; i++)
            {
                for (int j = 0; j < array.Length - 1 - i; j++)
                {
                    // Same bubble sort with the comparison reversed, giving the largest key first.
                    if (condition(array[j]).CompareTo(condition(array[j + 1])) < 0)
                    {
                        var temp = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = temp;
                    }
                }
            }
        }
        //转换
        public static Q[] Select<T, Q>(this T[] array, Func<T, Q> condition)
        {
            // The result has the same length and order as the input.
            Q[] arr = new Q[array.Length];

            for (int i = 0; i < array.Length; i++)
            {
                arr[i] = condition(array[i]);
            }
            return arr;
        }
    }
}
