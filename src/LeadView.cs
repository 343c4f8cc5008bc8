/*
 * Snaps the guide's horizontal ScrollRect to the nearest page whenever its position changes, and
 * tells the parent LeadPanel whether the jump button should show. The page count is taken once in
 * Awake from the content's children.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 引导页的翻页视图：跟随ScrollRect水平位置停到最近的一页，最后一页显示跳过按钮
/// </summary>
public class LeadView : MonoBehaviour
{
    private ScrollRect scrollRect;
    private LeadPanel leadPanel;
    private int pageCount;
    private int page;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        leadPanel = transform.parent.GetComponent<LeadPanel>();
        pageCount = scrollRect.content.childCount;
        scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    public void PageTo(int index)
    {
        page = index;
        scrollRect.horizontalNormalizedPosition = PagePos(index);
        // Only the last page shows the button; every other page hides it.
        if (index == pageCount - 1)
        {
            leadPanel.ShowJumpBtn();
        }
        else
        {
            leadPanel.HideJumpBtn();
        }
    }

    private void OnValueChanged(Vector2 value)
    {
        // Rounds to the nearest page: with 3 pages, x = 0.7 gives 0.7 * 2 + 0.5 = 1.9, which
        // becomes page 1 at position 0.5.
        int index = (int)(value.x * (pageCount - 1) + 0.5f);
        // Overscroll outside 0..1 is clamped to the first or last page.
        index = System.Math.Max(0, System.Math.Min(pageCount - 1, index));
        // A position already exactly on the current page does nothing, so a snap that is reported
        // back does not repeat PageTo.
        if (index != page || value.x != PagePos(index))
        {
            PageTo(index);
        }
    }

    private float PagePos(int index)
    {
        // With one page or none, the position is 0, which avoids dividing by zero.
        return pageCount > 1 ? (float)index / (pageCount - 1) : 0;
    }
}
