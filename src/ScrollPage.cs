/*
 * Snaps a horizontal ScrollRect to whole pages, one page per child of the content object. Awake
 * builds the normalized position of each page and wires the optional previous and next buttons.
 * Update eases the scroll position toward m_targetPos whenever no drag is in progress. A drag end,
 * a button press or ChangePageByIndex picks the target page and sets nowindex, which also drives
 * button interactability and the optional page toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Header("content容器")]
    public GameObject listItem;

    [Header("滑窗组件")]
    public ScrollRect scrollRect;

    [Header("灵敏度")]
    public float sensitivity = 0.15f;

    [Header("下一页按钮")]
    public Button nextPage;

    [Header("上一页按钮")]
    public Button prePage;

    [Header("toggleList")]
    public Transform toggleList;

    private float smooting;

    private float normalSpeed = 5;
    private float highSpeed = 100;

    private int pageCount = 1;

    private float pageIndex;

    private bool isDrag;

    /// <summary>
    /// Normalized scroll positions of the pages, starting with page 0 at 0.
    /// </summary>
    private List<float> listPageValue = new List<float>() { 0 };

    private float m_targetPos;

    [HideInInspector]
    public float nowindex = 0;

    private float beginDragPos;

    private float endDragPos;

    private void Awake()
    {
        ListPageValueInit();

        smooting = normalSpeed;

        if (nextPage != null && prePage != null)
        {
            ButtonInit();
        }
    }

    private void ListPageValueInit()
    {
        // With pageCount 1 this is the last page index: four children give 3, and the loop then
        // adds 1/3, 2/3 and 1 after the initial 0.
        pageIndex = (float)listItem.transform.childCount / (float)pageCount - 1;

        if (listItem != null && listItem.transform.childCount != 0)
        {
            for (float i = 1; i <= pageIndex; i++)
            {
                listPageValue.Add(i / pageIndex);
            }
        }
    }

    private void ButtonInit()
    {
        nextPage.onClick.AddListener(BtnRightGo);

        prePage.onClick.AddListener(BtnLeftGo);
    }

    private void Update()
    {
        if (nextPage != null && prePage != null)
        {
            prePage.interactable = nowindex >= 1;

            nextPage.interactable = nowindex <= pageIndex - 1;
        }

        if (!isDrag)
        {
            // Lerping by deltaTime times smooting closes a fraction of the remaining gap each
            // frame, so a higher smooting settles faster.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, m_targetPos, Time.deltaTime * smooting);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        smooting = normalSpeed;

        beginDragPos = scrollRect.horizontalNormalizedPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;

        endDragPos = scrollRect.horizontalNormalizedPosition;

        // The end position is pushed sensitivity further in the drag direction, so a short swipe
        // still reaches the neighbouring page: a drag from 0.30 to 0.40 with four pages becomes
        // 0.55, which is nearest to 2/3, page 2.
        endDragPos = (endDragPos > beginDragPos) ? endDragPos + sensitivity : endDragPos - sensitivity;

        int index = 0;

        float offset = Mathf.Abs(listPageValue[index] - endDragPos);

        for (int i = 1; i < listPageValue.Count; i++)
        {
            float temp = Mathf.Abs(endDragPos - listPageValue[i]);

            if (temp < offset)
            {
                index = i;

                offset = temp;
            }
        }

        m_targetPos = listPageValue[index];

        nowindex = index;

        GetIndex(index);
    }

    public void BtnLeftGo()
    {
        smooting = normalSpeed;

        nowindex = Mathf.Clamp(nowindex - 1, 0, pageIndex);

        m_targetPos = listPageValue[Convert.ToInt32(nowindex)];
    }

    public void BtnRightGo()
    {
        smooting = normalSpeed;

        nowindex = Mathf.Clamp(nowindex + 1, 0, pageIndex);

        m_targetPos = listPageValue[Convert.ToInt32(nowindex)];
    }

    public void GetIndex(int index)
    {
        if (toggleList == null)
            return;

        // The toggle list needs a child with a Toggle for each page index.
        Toggle t = toggleList.GetChild(index).GetComponent<Toggle>();

        t.isOn = true;

    }

    public void ChangePageByIndex(int num)
    {
        // highSpeed makes a jump chosen by index settle almost at once, unlike drag and button
        // moves.
        smooting = highSpeed;

        nowindex = Mathf.Clamp(num, 0, pageIndex);

        m_targetPos = listPageValue[Convert.ToInt32(nowindex)];

        GetIndex((int)nowindex);
    }
}
