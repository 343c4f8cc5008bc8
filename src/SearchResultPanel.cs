/*
 * Searches orders by the text typed into the title bar and lists the matches as pooled OrderItem
 * rows. Ending an edit sends a default-type query. Its reply replaces json and rebuilds the list,
 * and entering the panel rebuilds the list from whatever json holds. Tapping a row fetches that
 * order by id and opens the order-info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

public class SearchResultPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private InputField input_Search;

    private Transform listPos;

    private SmallPool orderPool;
    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ScrollList").GetComponent<RectTransform>();

        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            uiMng.PopPanel();
        });

        orderPool = transform.Find("PoolPos").GetComponent<SmallPool>();

        input_Search = transform.Find("TitleBG/InputField").GetComponent<InputField>();

        input_Search.onEndEdit.AddListener(SearchInputEndEdit);

        listPos = transform.Find("ScrollList/ScrollView_Result/Viewport/Content");

    }


    /// <summary>
    /// 进入面板
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        InitList();
    }

    /// <summary>
    /// 初始化订单列表
    /// </summary>
    private void InitList()
    {
        // The search box is emptied on every rebuild, including right after a search reply
        // arrives.
        input_Search.text = string.Empty;
        ClearListItem();

        // An empty json leaves the list cleared and skips reading datalist.
        if (json.Count==0)
        {
            return;
        }

        for (int i = 0; i < json["datalist"].Count; i++)
        {
            GameObject go = orderPool.GetObject();

            OrderItem orderItem = go.GetComponent<OrderItem>();

            orderItem.SetData(json["datalist"][i]);

            // ShowOrderContent, which takes an order id, is handed to each row as its callback.
            orderItem.InitOrder(ShowOrderContent,true);
            
            go.transform.SetParent(listPos);
            go.SetActive(true);
        }
    }

    /// <summary>
    /// 展示订单内容
    /// </summary>
    private void ShowOrderContent(int id)
    { 
        facade.UserGetOrderByID(id, ((string orderdata) => { uiMng.PushPanel(UIPanelType.OrderInfo, orderdata);  }));
    }


    /// <summary>
    /// 搜索输入栏编辑结束
    /// </summary>
    /// <param name="searchContent"></param>
    private void SearchInputEndEdit(string searchContent)
    {
        Debug.Log("输入查询内容：" + searchContent);
        facade.UserGetOrder(QueryOrderType.Default, searchContent, (str=> {

            // SetJsonData must run before InitList, because InitList reads json.
            SetJsonData(str);

            InitList();

        }));
    }

    /// <summary>
    /// 清除列表中的项
    /// </summary>
    private void ClearListItem()
    {
        for (int i = 0; i < listPos.childCount; i++)
        {
            orderPool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 刷新当前面板
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
    }
}
