/*
 * Shows a scripted conversation read from an XML text resource, one line per press of the next
 * button. ShowDialogue stores the resource name and an optional callback, then InitDialogues
 * resets the panel and flattens each XML entry into a "type,name,content" string. dialogues_handle
 * lays out speaker A, speaker B or a narration box for the current entry and types its content
 * with a tween. NextDialogue either speeds up the typing or moves to the next entry, and
 * OnClosePanel ends the conversation, restores the game panel and runs the callback.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Dialogues : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awoken instance.
    /// </summary>
    public static Dialogues instance { get; private set; }
    string fileName = string.Empty;
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Subscribers are notified when a conversation opens and when it closes, for example to pause
    /// other systems.
    /// </summary>
    public delegate void OnDialogueEvent();
    public static event OnDialogueEvent onDialogueStart;
    public static event OnDialogueEvent onDialogueEnd;

    public GameObject bg;

    public GameObject roleA;
    public GameObject roleB;

    public Transform roleAIcon;
    public Transform roleBIcon;
    [Tooltip("角色名背景框")]
    public GameObject roleNameBg;

    [Tooltip("对话显示文本")]
    public Text dialogueDetail;
    [Tooltip("旁白显示文本")]
    public Text speakAsideDetail;
    [Tooltip("正常对话框")]
    public GameObject dialogueFream;
    [Tooltip("旁白对话框")]
    public GameObject speakAsideFream;

    public Button nextBtn;
    public Button skipBtn;

    public Transform roleAnis;

    /// <summary>
    /// Each entry is "type,name,content"; only the first two fields must be free of commas, because
    /// content is split off as the remainder.
    /// </summary>
    private List<string> dialogues_list;

    private int dialogue_index;
    private int dialogue_count;

    private string role;
    private string role_name;
    private string role_detail;

    /// <summary>
    /// Cleared on every ShowDialogue call, so a previous caller's callback is never run for a new
    /// conversation.
    /// </summary>
    private System.Action callback;

    public void ShowDialogue(string index, System.Action action = null)
    {
        callback = null;
        fileName = index;
        if (action != null)
        {
            callback = action;
        }
        InitDialogues();
    }

    /// <summary>
    /// The tween typing the current line; tweenerIsComplete turns true only from its OnComplete
    /// handler.
    /// </summary>
    Tweener tweener;
    bool tweenerIsComplete = false;
    /// <summary>
    /// The Text the current line types into: dialogueDetail for speakers A and B, speakAsideDetail
    /// for narration.
    /// </summary>
    Text detail;

    /// <summary>
    /// The buttons are wired once here, so ShowDialogue must not be called before Start has run if
    /// the buttons are to respond.
    /// </summary>
    void Start()
    {
        nextBtn.onClick.AddListener(NextDialogue);
        skipBtn.onClick.AddListener(OnClosePanel);
    }

    void InitDialogues()
    {
        // The resource is looked up without an extension under a Resources/Dialogues folder.
        if (Resources.Load("Dialogues/" + fileName) == null)
        {
            print("该关卡剧情无对话文件[ " + fileName + " ]");
            //正在显示的对话保持显示，只执行回调
            if (bg.activeSelf && dialogues_list != null)
            {
                // Clearing callback before invoking it stops the same callback from running again
                // when the still-open conversation later closes.
                System.Action action = callback;
                callback = null;
                if (action != null)
                {
                    action();
                }
                return;
            }
            // With nothing on screen, closing still fires onDialogueEnd and the callback, so
            // callers always get their continuation.
            OnClosePanel();
            return;
        }
        bg.gameObject.SetActive(true);
        if (onDialogueStart != null)
        {
            onDialogueStart();
        }
        if (GamingPanel.instance != null)
        {
            GamingPanel.instance.gameObject.SetActive(false);
        }
        dialogue_index = 0;
        roleA.SetActive(false);
        roleB.SetActive(false);
        dialogueDetail.text = string.Empty;
        speakAsideDetail.text = string.Empty;
        // Hides every pooled character animation before the first line picks one.
        for (int i = 0; i < roleAnis.childCount; i++)
        {
            roleAnis.GetChild(i).gameObject.SetActive(false);
        }

        XmlDocument xmlDocument = new XmlDocument();
        dialogues_list = new List<string>();
        string xmlString = Resources.Load("Dialogues/" + fileName).ToString();
        xmlDocument.LoadXml(xmlString);
        // Each child of the root "dialogues" element needs at least three child nodes; only the
        // first three are read.
        XmlNodeList xmlNodeList = xmlDocument.SelectSingleNode("dialogues").ChildNodes;
        foreach (XmlNode xmlNode in xmlNodeList)
        {
            XmlElement xmlElement = (XmlElement)xmlNode;
            // Example: children "A", "hero", "Hi, there" become "A,hero,Hi, there", which
            // dialogues_handle later splits back into exactly three parts.
            dialogues_list.Add(
                xmlElement.ChildNodes.Item(0).InnerText + "," +
                xmlElement.ChildNodes.Item(1).InnerText + "," +
                xmlElement.ChildNodes.Item(2).InnerText
            );
        }
        dialogue_count = dialogues_list.Count;
        dialogues_handle(0);
    }

    string UpdateRoleName(string roleName)
    {
        switch (roleName)
        {
            case "meiqi":
            case "meiqijj":
                return "美  琪";
            case "jieboshi":
                return "杰博士";
            case "shenlan":
            case "shenlanjj":
                return "深  蓝";
            case "chiyan":
            case "chiyanjj":
                return "炽  焰";
            case "xiaoxue":
                return "小  雪";
            case "tiequan":
            case "tiequanjj":
                return "铁  拳";
            case "xiaoxing":
            case "xiaoxingjj":
                return "小  星";
            case "aoteman":
                return "奥特曼";
            case "yite":
            case "yitett":
                return "伊  特";
            case "luoke":
                return "洛  克";
            case "huolong":
                return "小火龙";
            case "jianyuzhang":
                return "监狱长";
            case "kebi":
                return "柯  比";
            case "daimeng":
                return "戴  蒙";
            case "landashi":
                return "兰大师";
            default:
                return "匿  名";
        }
    }

    /// <summary>
    /// First press while text is still typing only speeds it up twentyfold; a press after typing
    /// finishes advances to the next entry or closes after the last.
    /// </summary>
    public void NextDialogue()
    {
        if (!tweenerIsComplete)
        {
            tweener.timeScale = 20;
        }
        else
        {
            // Resets the speed-up so the next line types at normal pace.
            tweener.timeScale = 1;
            dialogueDetail.text = string.Empty;
            speakAsideDetail.text = string.Empty;

            ClearRole();

            dialogue_index += 1;
            if (dialogue_index < dialogue_count)
            {
                dialogues_handle(dialogue_index);
            }
            else
            {
                OnClosePanel();
            }
        }
    }

    /// <summary>
    /// Also the skip button handler, so skipping fires the same end event and callback as finishing
    /// the last line.
    /// </summary>
    public void OnClosePanel()
    {
        if (onDialogueEnd != null)
        {
            onDialogueEnd();
        }
        ClearRole();
        if (GamingPanel.instance != null)
        {
            GamingPanel.instance.gameObject.SetActive(true);
        }
        bg.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Returns the animations under both icon slots to the roleAnis pool, hidden, before the next
    /// speaker is laid out.
    /// </summary>
    void ClearRole()
    {
        for (int i = 0; i < roleAIcon.transform.childCount; i++)
        {
            roleAIcon.transform.GetChild(i).gameObject.SetActive(false);
            roleAIcon.transform.GetChild(i).SetParent(roleAnis, true);
        }

        for (int i = 0; i < roleBIcon.transform.childCount; i++)
        {
            roleBIcon.transform.GetChild(i).gameObject.SetActive(false);
            roleBIcon.transform.GetChild(i).SetParent(roleAnis, true);
        }
    }

    /// <summary>
    /// Reads entry dialogue_index from dialogues_list and lays it out by type: "A" speaker, "B"
    /// speaker, "C" narration.
    /// </summary>
    void dialogues_handle(int dialogue_index)
    {
        // Limit 3 keeps commas inside the content: "B,foe,Wait, no" gives "B", "foe", "Wait, no".
        string[] meg_arr = dialogues_list[dialogue_index].Split(new[] { ',' }, 3);
        role = meg_arr[0];
        role_name = meg_arr[1];
        role_detail = meg_arr[2];
        //类型 对象 内容

        if (role_detail.Contains("屏幕震动"))
        {
            // Shake and device vibration run whenever the content contains the fixed marker
            // phrase, in addition to normal display.
            transform.DOShakePosition(1.5f, 10f, 10, 90f);
            Handheld.Vibrate();
        }
        switch (role)
        {
            case "A":
                roleA.SetActive(true);
                roleB.SetActive(false);
                dialogueFream.SetActive(true);
                speakAsideFream.SetActive(false);
                detail = dialogueDetail;
                {
                    // Speaker A's animation is searched by name under this object, while speaker
                    // B's is searched directly under roleAnis.
                    Transform ani = Helper.TransformHelper.FindChildByName(transform, role_name);
                    if (!ani)
                    {
                        Debug.LogError("对话人物动画[" + role_name + "]未找到");
                    }
                    ani.gameObject.SetActive(true);
                    // Parenting under the icon slot is what lets ClearRole find and return it
                    // later.
                    ani.SetParent(roleAIcon.transform);
                    ani.localPosition = new Vector3(0, ani.localPosition.y, ani.localPosition.z);
                    // A positive x scale keeps speaker A's animation in its default facing.
                    ani.localScale = new Vector3(Mathf.Abs(ani.localScale.x), ani.localScale.y, ani.localScale.z);

                    roleNameBg.transform.gameObject.SetActive(true);
                    // The name tag moves under whichever speaker is talking and sits at a fixed
                    // offset below it.
                    roleNameBg.transform.SetParent(roleA.transform, true);
                    roleNameBg.transform.localPosition = new Vector3(0, -325, 0);
                }
                dialogueFream.transform.localScale = new Vector3(1, 1, 1);
                detail.transform.localPosition = new Vector3(250, dialogueDetail.transform.localPosition.y, dialogueDetail.transform.localPosition.z);
                roleNameBg.GetComponentInChildren<Text>().text = UpdateRoleName(role_name);
                break;
            case "B":
                roleB.SetActive(true);
                roleA.SetActive(false);
                dialogueFream.SetActive(true);
                speakAsideFream.SetActive(false);
                detail = dialogueDetail;
                {
                    Transform ani = roleAnis.Find(role_name);
                    if (!ani)
                    {
                        Debug.LogError("对话人物动画[" + role_name + "]未找到");
                    }
                    ani.gameObject.SetActive(true);
                    ani.SetParent(roleBIcon.transform);
                    ani.localPosition = new Vector3(0, ani.localPosition.y, ani.localPosition.z);
                    // A negative x scale mirrors speaker B's animation so it faces the other way.
                    ani.localScale = new Vector3(-Mathf.Abs(ani.localScale.x), ani.localScale.y, ani.localScale.z);

                    roleNameBg.transform.gameObject.SetActive(true);
                    roleNameBg.transform.SetParent(roleB.transform, true);
                    roleNameBg.transform.localPosition = new Vector3(0, -325, 0);
                }              
                // Mirrors the dialogue frame for speaker B, and the text is shifted to the
                // opposite side to match.
                dialogueFream.transform.localScale = new Vector3(-1, 1, 1);
                detail.transform.localPosition = new Vector3(-280, dialogueDetail.transform.localPosition.y, dialogueDetail.transform.localPosition.z);
                roleNameBg.GetComponentInChildren<Text>().text = UpdateRoleName(role_name);
                break;
            case "C":
                roleB.SetActive(false);
                roleA.SetActive(false);
                // Narration shows no character and no name tag, only the aside box.
                detail = speakAsideDetail;
                roleNameBg.transform.gameObject.SetActive(false);
                dialogueFream.SetActive(false);
                speakAsideFream.SetActive(true);
                break;
            // Any other type changes no layout and types into whichever Text the previous entry
            // chose.
            default:
                break;
        }
        tweenerIsComplete = false;
        // Types the content over 2 seconds; SetUpdate(true) lets the typing run even when Unity's
        // time scale is zero.
        tweener = detail.DOText(role_detail, 2).SetUpdate(true)
            .OnComplete(() =>
            {
                tweenerIsComplete = true;
            });
    }
}
