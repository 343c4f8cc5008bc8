/*
 * A month-calendar picker panel: Awake builds a fixed grid of day cells from the dateItem prefab
 * under listPos and wires the back, confirm and arrow buttons. OnEnter clears the selection and
 * shows the current month. The arrows step currentYear and currentMonth, wrapping across years,
 * and redraw the title and grid. Clicking an enabled day stores that date in selectTime as
 * "yyyy-MM-dd", and confirm copies it to facade.DateTime before popping the panel. SetDataList
 * indexes into dateItemList, so InitdateList must have built the cells before any redraw.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 选时间界面
/// </summary>
public class DataPanel : BasePanel
{
    List<GameObject> dateItemList = new List<GameObject>();

    RectTransform titleTra, contentTra;
    public GameObject dateItem;
    Transform listPos;

    Text titleDateTime;

    Button btn_Left;
    Button btn_Right;

    int currentYear;
    int currentMonth;

    string selectTime = string.Empty;

    void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();

        listPos = transform.Find("ContentBG/DateListBG/DateListPos");

        #region 通用按钮
        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            uiMng.PopPanel();
        });

        transform.Find("ContentBG/Btn_Sure").GetComponent<Button>().onClick.AddListener(() =>
        {
            // If no day was clicked since OnEnter, selectTime is still empty, and that empty
            // string is what gets written.
            facade.DateTime = selectTime;
            uiMng.PopPanel();
        });
        #endregion

        #region 功能按钮
        titleDateTime = transform.Find("ContentBG/DateListBG/Txt_Data").GetComponent<Text>();
        //左箭头
        btn_Left = transform.Find("ContentBG/DateListBG/Btn_Left").GetComponent<Button>();
        btn_Left.onClick.AddListener(OnLeftClick);
        //右箭头
        btn_Right = transform.Find("ContentBG/DateListBG/Btn_Right").GetComponent<Button>();
        btn_Right.onClick.AddListener(OnRightClick);
        #endregion

        InitdateList();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Clears the previous visit's choice so a reopened panel can't confirm a stale date.
        selectTime = string.Empty;

        currentYear = GetNowYear();
        currentMonth = GetNowMonth();
        SetDataList(currentYear, currentMonth);
        SetTitleDateTime(currentYear, currentMonth);
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
    }
    #region 切换月份
    void OnLeftClick()
    {
        currentMonth--;
        // Wraps January back to December of the previous year, e.g. 2024/1 becomes 2023/12.
        if (currentMonth <= 0)
        {
            currentMonth = 12;
            currentYear--;
        }
        SetTitleDateTime(currentYear, currentMonth);
        SetDataList(currentYear, currentMonth);
    }

    void OnRightClick()
    {
        currentMonth++;
        // Wraps December forward to January of the next year, e.g. 2023/12 becomes 2024/1.
        if (currentMonth > 12)
        {
            currentMonth = 1;
            currentYear++;
        }
        SetTitleDateTime(currentYear, currentMonth);
        SetDataList(currentYear, currentMonth);
    }

    void SetTitleDateTime(int year, int month)
    {
        // The month is not zero-padded, so March 2024 shows as "2024  /  3".
        titleDateTime.text = year + "  /  " + month;
    }
    #endregion

    #region 日期相关
    void InitdateList()
    {
        // The grid holds 38 cells. The largest count SetDataList can need is 31 days + 7 - 1 = 37
        // cells, so every month fits.
        for (int i = 0; i < 38; i++)
        {
            GameObject go = Instantiate(dateItem, listPos);
            go.name = i.ToString();
            dateItemList.Add(go);
        }
    }

    void SetDateTime(int year, int month, int day)
    {
        System.DateTime date = new System.DateTime(year, month, day);
        selectTime = date.ToString("yyyy-MM-dd");
    }

    void SetDataList(int year, int month)
    {
        int daysInMonth = GetDaysInMonthByYearMonth(year, month);
        int dayOfWeek = GetDayOfWeekByYearMonthDay(year, month);
        // Leading blank cells (dayOfWeek - 1) plus one cell per day. A 30-day month starting on
        // Wednesday (3) needs 2 + 30 = 32 cells.
        int count = daysInMonth + dayOfWeek - 1;

        // Blanks and disables every cell first, so cells past count left over from a longer month
        // show nothing and ignore clicks.
        for (int i = 0; i < dateItemList.Count; i++)
        {
            dateItemList[i].transform.Find("Text").GetComponent<Text>().text = string.Empty;
            dateItemList[i].GetComponent<Button>().enabled = false;
        }

        for (int i = 0; i < count; i++)
        {
            Text dateText = dateItemList[i].transform.Find("Text").GetComponent<Text>();

            if (i < (dayOfWeek - 1))
            {
                dateText.text = string.Empty;
            }
            else
            {
                // Converts cell index to day number. The first non-blank index, dayOfWeek - 1,
                // maps to 1. With dayOfWeek 3, i = 2 gives day 1 and i = 31 gives day 30.
                string dateId = (i - dayOfWeek + 2).ToString();
                dateText.text = dateId;
                Button btn = dateItemList[i].GetComponent<Button>();
                btn.enabled = true;

                // Cleared first, or each month shown would add one more listener to the cell.
                btn.onClick.RemoveAllListeners();
                // The lambda captures the year and month passed in and this iteration's dateId, so
                // each cell records its own date.
                btn.onClick.AddListener(() =>
                {
                    SetDateTime(year, month, int.Parse(dateId));
                });
            }
        }
    }

    int GetNowMonth()
    {
        return System.DateTime.Now.Month;
    }

    int GetNowYear()
    {
        return System.DateTime.Now.Year;
    }

    /// <summary>
    /// 根据年月获取当月天数
    /// </summary>
    int GetDaysInMonthByYearMonth(int year, int month)
    {
        return System.DateTime.DaysInMonth(year, month);
    }

    /// <summary>
    /// 获取某月1日是星期几（星期一为1，星期日为7）
    /// </summary>
    int GetDayOfWeekByYearMonthDay(int year, int month)
    {
        int index = 0;
        System.DateTime dt = new System.DateTime(year, month, 1);
        System.DayOfWeek dayOfWeek = dt.DayOfWeek;
        // Mapping by enum name turns Sunday into 7 instead of DayOfWeek's 0, which gives the grid
        // Monday-first columns.
        switch (dayOfWeek.ToString())
        {
            case "Monday":
                index = 1;
                break;
            case "Tuesday":
                index = 2;
                break;
            case "Wednesday":
                index = 3;
                break;
            case "Thursday":
                index = 4;
                break;
            case "Friday":
                index = 5;
                break;
            case "Saturday":
                index = 6;
                break;
            case "Sunday":
                index = 7;
                break;
            default:
                break;
        }

        return index;
    }
    #endregion
}
