/*
 * Holds one chapter's name, ID and levels, and keeps whether the chapter is cleared in PlayerPrefs
 * under a key built from the ID.
 */
using UnityEngine;

/// <summary>
/// 章节的数据
/// </summary>
[System.Serializable]
public class Chapter
{
    public string chapterName;

    public int chapterID;

    public Level[] levels;

    private bool _isCompleted;

    /// <summary>
    /// 章节是否已经通关
    /// </summary>
    public bool isCompleted
    {
        get
        {
            // The key is the ID followed by the suffix, so chapterID 2 gives "2isCompleted". With
            // no key, the cached field is returned, which is false unless the setter ran this
            // session.
            if (PlayerPrefs.HasKey(chapterID + "isCompleted"))
            {
                _isCompleted = PlayerPrefs.GetInt(chapterID + "isCompleted") == 1;
            }
            return _isCompleted;
        }

        set
        {
            _isCompleted = value;
            PlayerPrefs.SetInt(chapterID + "isCompleted", _isCompleted ? 1 : 0);
        }
    }
}
