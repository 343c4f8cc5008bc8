/*
 * Shows the user's orders for one date in a pooled, scrolling list. The date button opens the Date
 * panel, and Update then watches facade.DateTime; once it holds a value, the panel requests that
 * day's orders and clears the field. The reply, or jsonStr on refresh, goes to InitOrderList,
 * which recycles the old rows and fills new ones. Tapping a row fetches that order and opens the
 * order-info panel with it.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SearchOrderPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private SmallPool searchItemPool;

    private Transform itemListPos;

    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();

        searchItemPool = transform.Find("OrderItemListPos").GetComponent<SmallPool>();

        itemListPos = transform.Find("ContentBG/ScrollView/Viewport/Content");
        
        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() => 
        {
            uiMng.PopPanel();
        });
        transform.Find("TitleBG/Btn_Date").GetComponent<Button>().onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.Date, null);
        });
    }

    /// <summary>
    /// 执行update
    /// </summary>
    private void Update()
    {
        if (!string.IsNullOrEmpty(facade.DateTime))
        {
            // GetOrder reads facade.DateTime, so it must run before the field is cleared. Without
            // the clear, a new search would be sent every frame.
            GetOrder();
            facade.DateTime = null;
        }
    }
    /// <summary>
    /// 查询订单
    /// </summary>
    private void GetOrder()
    {
        facade.UserSearchOrder(facade.DateTime, InitOrderList);
    }
    /// <summary>
    /// 初始化订单列表
    /// </summary>
    /// <param name="searchjson"></param>
    private void InitOrderList(string searchjson)
    {   facade.RecycleNoMoreContent();
        RecycleList();
        // Rows are built only when SetJsonData accepts the reply. Otherwise the list stays
        // recycled and empty.
        if (SetJsonData(searchjson, true))
        {
            Debug.Log(searchjson);
            if (json["datalist"].Count == 0)
            {
                // An empty datalist puts the facade's no-more-content marker inside the list, and
                // the loop below adds nothing.
                facade.GetNoMoreContent(itemListPos);
            }
            for (int i = 0; i < json["datalist"].Count; i++)
            {
                GameObject go = searchItemPool.GetObject();

                // The id is held in a per-row local so that each button's closure keeps its own
                // order id. A non-numeric id makes int.Parse throw.
                int orderId = int.Parse(json["datalist"][i]["id"].ToString());

                go.transform.Find("Txt_Date").GetComponent<Text>().text = json["datalist"][i]["date_text"].ToString();

                go.transform.Find("Txt_Time").GetComponent<Text>().text = json["datalist"][i]["time_text"].ToString();

                go.transform.Find("Txt_Hour").GetComponent<Text>().text = "1";
                // Pooled rows keep listeners from earlier fills, so they are cleared before this
                // order's listener is added.
                go.GetComponent<Button>().onClick.RemoveAllListeners();
                go.GetComponent<Button>().onClick.AddListener(() => {
                    SearchOrder(orderId);

                });

                go.transform.SetParent(itemListPos);
                go.SetActive(true);
            }
        }
    }

    private void SearchOrder(int oid)
    {
        facade.UserGetOrderByID(oid, ((string orderdata) => {
            uiMng.PushPanel(UIPanelType.OrderInfo, orderdata);
        }));
    }

    /// <summary>
    /// RecycleObject only deactivates the child and leaves it under itemListPos, so the loop visits
    /// every row.
    /// </summary>
    private void RecycleList()
    {
        for(int i = 0; i < itemListPos.childCount; i++)
        {
            searchItemPool.RecycleObject(itemListPos.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 刷新当前面板
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        // A refresh rebuilds the list from jsonStr through the same path that a date search reply
        // takes.
        InitOrderList(jsonStr);
    }
}
