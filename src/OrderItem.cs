/*
 * Shows one order in a list. SetData stores the order's JSON, and InitOrder, which must come after
 * it, fills the texts, parses the id and sets the click callback that receives that id.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 订单列表的一项，点击回调订单id
/// </summary>
public class OrderItem : MonoBehaviour
{
    private Text txt_Name;
    private Text txt_Address;
    private Text txt_Time;
    private Text txt_Status;
    private JsonData orderData;
    private UnityAction<int> orderAction;
    private int orderID;

    private void Awake()
    {
        txt_Name = transform.Find("Txt_Name").GetComponent<Text>();
        txt_Address = transform.Find("Txt_Address").GetComponent<Text>();
        txt_Time = transform.Find("Txt_Time").GetComponent<Text>();
        txt_Status = transform.Find("Txt_Status").GetComponent<Text>();
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Until InitOrder runs, a tap does nothing.
            if (orderAction != null)
            {
                orderAction(orderID);
            }
        });
    }

    public void SetData(JsonData json)
    {
        orderData = json;
    }

    public void InitOrder(UnityAction<int> showContent, bool isShow = true)
    {
        // The id must be an integer string; anything else makes int.Parse throw.
        orderID = int.Parse(orderData["id"].ToString());
        txt_Name.text = orderData["name"].ToString();
        txt_Address.text = orderData["address"].ToString();
        txt_Time.text = orderData["service_text"].ToString();
        //0待服务 1服务中 2已完成
        switch (orderData["status"].ToString())
        {
            case "1":
                txt_Status.text = "服务中";
                break;
            case "2":
                txt_Status.text = "已完成";
                break;
            // Any status other than 1 or 2, including unknown ones, shows the same text as 0.
            default:
                txt_Status.text = "待服务";
                break;
        }
        orderAction = showContent;
    }
}
