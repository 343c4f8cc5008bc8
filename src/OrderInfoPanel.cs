/*
 * Shows one service order from the panel's json: customer details, the booked time slot and the
 * list of care plans. It also offers check-in, check-out, chat, navigation and phone calls.
 * RefreshPage fills the text fields and sets the check buttons. WaitToInit, started from OnEnter,
 * rebuilds the plan list from pooled items over several frames. Each check accepts only a
 * 30-minute window around the start or stop time, calls facade.UserSign, and on success sends
 * OrderDic through facade.DicEvent. A separate GPS path sends converted positions from a
 * background thread.
 */
using System;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;


public class OrderInfoPanel : BasePanel
{
    RectTransform titleTra;
    RectTransform contentTra;

    Transform contentPos;
    Transform planItemListPos;
    Text txt_UserName;
    Text txt_Sex;
    Text txt_Age;
    Text txt_Level;
    Text txt_Address;
    Text txt_Time;
    Text txt_PanelNumber;

    Text txt_Phone;
    Text txt_MorePlanInputNumber;
    Button btn_Back;
    Button btn_Navigation;
    Button btn_CheckOut;
    Button btn_CheckIn;
    Button btn_ShowChat;
    Button btn_CallPhone;
    InputField input_MorePlan;
    Image img_TitleBG;
    ScrollRect rect_ContentValue;
    SmallPool planPool;

    string OrderAddress = string.Empty;
    string OrderID = string.Empty;
    string OrderNum = string.Empty;
    string OrderTime = string.Empty;
    string OrderAccId = string.Empty;
    string OrderUserName = string.Empty;
    string OrderPhone = string.Empty;

    //服务开始时间
    DateTime service_starttime;
    //退服务时间
    DateTime service_stoptime;
    //GPS
    Thread posThread;
    /// <summary>
    /// Shared by both sign actions. Before each call it is cleared and refilled with the order ID,
    /// number, time slot and a state of "1" for check-in or "2" for check-out.
    /// </summary>
    Dictionary<string, string> OrderDic = new Dictionary<string, string>();
    void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        planPool = transform.Find("PlanItemPool").GetComponent<SmallPool>();
        rect_ContentValue = transform.Find("ContentBG/ScrollView").GetComponent<ScrollRect>();
        img_TitleBG = transform.Find("TitleBG").GetComponent<Image>();
        rect_ContentValue.onValueChanged.AddListener(OnContentValueChanged);
        contentPos = transform.Find("ContentBG/ScrollView/Viewport/Content");
        planItemListPos = contentPos.Find("PlanList");
        btn_ShowChat = transform.Find("Message").GetComponent<Button>();
        btn_ShowChat.onClick.AddListener(ShowChat);

        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(() => { uiMng.PopPanel(); });
        btn_Navigation = contentPos.Find("Navigation/Btn_Navigation").GetComponent<Button>();
        btn_Navigation.onClick.AddListener(OnNavigationClick);
        btn_CheckOut = contentPos.Find("Bottom/Btn_CheckOut").GetComponent<Button>();
        btn_CheckOut.onClick.AddListener(OnCheckOutClick);
        btn_CheckIn = contentPos.Find("Bottom/Btn_CheckIn").GetComponent<Button>();
        btn_CheckIn.onClick.AddListener(OnCheckInClick);
        btn_CallPhone = contentPos.Find("Phone/Btn_CallPhone").GetComponent<Button>();
        btn_CallPhone.onClick.AddListener(OnCallPhoneClick);

        txt_UserName = contentPos.Find("Head/Txt_UserName").GetComponent<Text>();
        txt_Sex = contentPos.Find("Name/Txt_Sex").GetComponent<Text>();
        txt_Age = contentPos.Find("Name/Txt_Age").GetComponent<Text>();
        txt_Level = contentPos.Find("Name/Txt_Level").GetComponent<Text>();
        txt_Address = contentPos.Find("Navigation/Txt_Address").GetComponent<Text>();
        txt_Time = contentPos.Find("Time/Txt_Time").GetComponent<Text>();
        txt_Phone = contentPos.Find("Phone/Txt_Phone").GetComponent<Text>();
        
        txt_PanelNumber = contentPos.Find("PlanTime/Txt_PanelNumber").GetComponent<Text>();
        txt_MorePlanInputNumber = contentPos.Find("Bottom/InputField_MorePlan/Txt_Number").GetComponent<Text>();
        input_MorePlan = contentPos.Find("Bottom/InputField_MorePlan").GetComponent<InputField>();
        // Keeps the remark to at most 80 characters. Typing an 81st character makes length 81, the
        // counter reads 81, and the text is cut back to 80.
        input_MorePlan.onValueChanged.AddListener((string value) =>
        {
            int length = value.ToCharArray().Length;
            txt_MorePlanInputNumber.text = "已输入" + length + "/80字";
            if (length > 80)
            {
                input_MorePlan.text = value.Remove(80, length - 80);
            }
        });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The plan list is rebuilt in a coroutine because it waits for the end of a frame between
        // items.
        StartCoroutine(WaitToInit());
    }

    public override void OnExit()
    {
        base.OnExit();
        // Hiding the list on exit keeps old plan items out of sight until WaitToInit refills the
        // list and shows it again.
        planItemListPos.gameObject.SetActive(false);
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
        rect_ContentValue.verticalNormalizedPosition = 0;
        // Clears any remark typed for a previous order.
        input_MorePlan.text = string.Empty;
        // id, out_trade_no, archive_id and service_text are read without null checks, so the json
        // must contain them. The remaining fields are applied only when present, and the earlier
        // text stays in place otherwise.
        OrderID = json["id"].ToString();
        Debug.Log(json["id"] + "         _______" + json["id"]);
        OrderNum = json["out_trade_no"].ToString();
        OrderAccId = json["archive_id"].ToString();
        OrderTime = json["service_text"].ToString();
        if (json["name"]!=null)
        {
            txt_UserName.text = json["name"].ToString();
            OrderUserName = json["name"].ToString();
        }
        if (json["address"] != null)
        {
            OrderAddress = json["address"].ToString();
        }
        if (json["phone"] != null)
        {
            OrderPhone = json["phone"].ToString();
        }
        if (json["sex"]!=null)
        {
            // A sex value of "1" shows as male; every other value shows as female.
            txt_Sex.text = "性别 : "+(json["sex"].ToString()=="1"?"男":"女");
        }
        if (json["age"] != null)
        {
            txt_Age.text = "年龄 : " + json["age"].ToString();
        }

        txt_Address.text = "地址 : "+OrderAddress;
        txt_Phone.text = "联系电话 : "+OrderPhone;

        if (json["create_time"]!=null)//下单信息
        {
            txt_Time.text = "订单时间 : " + json["create_time"].ToString();
        }

        if (json["service_text"] != null)//服务时间段
        {
            txt_PanelNumber.text = "服务时间 : <color=#FF6F63>"+OrderTime+"</color>";
            //服务开始时间 开始签到的时间计算
            service_starttime = Tools.StrToTime(json["service_time"].ToString());
            service_stoptime = Tools.StrToTime(json["service_stoptime"].ToString());
            Debug.Log(service_starttime.ToLocalTime().ToString());
            Debug.Log(service_stoptime.ToLocalTime().ToString());
        }

        bool IsCheckOut = false;
        bool IsCheckIn = false;
        if (json["status"] != null)
        {
            // ToJson gives the value's JSON text, so a numeric status of 1 or 2 matches. Status 1
            // leaves only check-out usable, status 2 disables both buttons, and any other status
            // leaves both enabled.
            IsCheckOut = json["status"].ToJson() == "1";
            IsCheckIn = json["status"].ToJson() == "2";
           
        }
        // Both buttons are re-enabled first because the panel is reused across orders.
        btn_CheckIn.interactable = true;
        btn_CheckOut.interactable = true;
        if (IsCheckIn)//服务完成--大签到消失
        {
            btn_CheckIn.interactable = !IsCheckIn;
            btn_CheckOut.interactable = !IsCheckIn;
        }
        if (IsCheckOut)//还没有签退--调用签退
        {
            
            btn_CheckIn.interactable = !IsCheckOut;
            btn_CheckOut.interactable = !IsCheckIn;
        }
        
       
    }
    void ShowChat()
    {
        // Chat opens only when a chat handler is registered. The Dialogue panel is pushed before
        // the handler receives the order's archive id and user name.
        if (facade.chatDelegate!=null)
        {
            uiMng.PushPanel(UIPanelType.Dialogue,null,null,null);
            facade.chatDelegate(OrderAccId, OrderUserName,null);
        }
    }
    IEnumerator WaitToInit()
    {
        // Hands the current children back to the pool.
        for (int i = 0; i < planItemListPos.childCount; i++)
        {
            planPool.RecycleObject(planItemListPos.GetChild(i).gameObject);
        }
        // nursingplan holds the order's plan ids separated by commas. service_log is parsed as an
        // object keyed by plan id, and count is the total passed to each item.
        string[] planStr = json["nursingplan"].ToString().Split(',');
        string totalNum = json["count"].ToString();
        JsonData service_Num = JsonMapper.ToObject(json["service_log"].ToString());
        JsonData planData = facade.PlanTypeData;
        // Plans are listed in the order of facade.PlanTypeData, keeping only those whose npid is
        // in the order's list. For plans "3,5", only the entries with npid 3 and 5 are added.
        for (int i = 0; i < planData.Count; i++)
        {
            string planName = planData[i]["nplan"].ToString();
            string npid = planData[i]["npid"].ToString();
            if (HasValue(planStr,npid))
            {
                GameObject go = planPool.GetObject();
                yield return new WaitForEndOfFrame();
                // service_Num must hold an entry for every listed npid.
                string value = service_Num[npid].ToString();
                go.GetComponent<PlanItem>().SetContent(npid,planName, value,totalNum);
                go.transform.SetParent(planItemListPos);
                go.SetActive(true);
            }
        }
        // After one more frame, the list is shown and its layout is rebuilt at once so the new
        // items are positioned immediately.
        yield return new WaitForEndOfFrame();
        planItemListPos.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(planItemListPos.GetComponent<RectTransform>());
    }
    private bool HasValue(string[] Str, string value)
    {
        // Exact string match, so "3" does not match " 3" left by a space after a comma.
        return Str.Any(s => s == value);
    }
    void OnCheckOutClick()//服务签出需要传入服务报告ID
    {
        Debug.Log(service_stoptime.ToString());
        // Positive once the stop time has passed; the cast drops fractions. For an 18:00 stop
        // time, signing out at 17:40 gives -1200 and passes, while 18:31 gives 1860 and is
        // refused.
        long seconds = (long)(DateTime.Now - service_stoptime).TotalSeconds;
        Debug.Log(seconds);
        if (Math.Abs(seconds) > 1800)//服务结束前后30分钟内才能签退
        {
            uiMng.ShowMessage("无法签出，不在服务时间内");
            return;
        }

        // Check-out asks for confirmation first, and the dictionary is filled and the request sent
        // only after the user confirms.
        uiMng.ShowWarnContent("是否确认签出", () => {
            OrderDic.Clear();
            OrderDic.Add("OrderID", OrderID);
            OrderDic.Add("OrderNum", OrderNum);
            OrderDic.Add("OrderTime", OrderTime);
            OrderDic.Add("OrderState", "2");
            facade.UserSign(OrderID, (data) =>
            {
                Debug.Log("签出");
                // On success, the order state is broadcast, a message is shown and this panel is
                // closed.
                if (IsSuccess(data,false,true))
                {
                    facade.DicEvent(OrderDic);
                    uiMng.ShowMessage("签出成功");
                    
                    uiMng.PopPanel();
                }
            }, false, null, null);
         
        });
    }
    void OnCheckInClick()//服务签到//需要传入服务报告ID
    {
        Debug.Log(service_starttime.ToString());
        // Seconds until the start time. For a 10:00 start, 09:20 gives 2400 and check-in is
        // refused, while 09:45 gives 900 and it is allowed.
        long seconds = (long)(service_starttime - DateTime.Now).TotalSeconds;
        Debug.Log(seconds);
        if (Math.Abs(seconds) > 1800)//服务开始前后30分钟内才能签到
        {
            uiMng.ShowMessage("请在服务期间内签入");
            return;
        }
        OrderDic.Clear();
        OrderDic.Add("OrderID", OrderID);
        OrderDic.Add("OrderNum", OrderNum);
        OrderDic.Add("OrderTime", OrderTime);
        OrderDic.Add("OrderState", "1");
        // Unlike check-out, the flag passed to UserSign is true. The panel stays open, and on
        // success only the check-in button is disabled.
        facade.UserSign(OrderID, (data) =>
        {
            Debug.Log("签到");
            if (IsSuccess(data,false,true))
            {
                Debug.Log("返回的bool值——————————     "+IsSuccess(data, false, true));
                facade.DicEvent(OrderDic);
                uiMng.ShowMessage("签到成功");
                btn_CheckIn.interactable = false;

            }
        }, true, null, null);
    }
    void OnNavigationClick()
    {
        CancelInvoke();
        AndroidTools.OpenGaodeUrl(OrderAddress);
    }
    void OnCallPhoneClick()
    {
        Debug.Log(OrderPhone);
        Application.OpenURL("tel://"+OrderPhone);//打开拨号界面
    }
    void OnContentValueChanged(Vector2 value)
    {
        // The title bar's alpha follows the scroll offset: 0 at the top, 0.5 at 179 units and 1 at
        // 358.
        float alpha = rect_ContentValue.content.anchoredPosition.y / 358;
        img_TitleBG.color = new Color(img_TitleBG.color.r,img_TitleBG.color.g,img_TitleBG.color.b,alpha);
    }
    void OpenGPS()
    {
        // Location must be enabled by the user. Otherwise only a message is shown, and neither
        // navigation nor tracking starts.
        if (!IsOpenGPS())
        {
            uiMng.ShowMessage("请打开GPS");
            return;
        }
        AndroidTools.OpenGaodeUrl(OrderAddress);//导航
        StartCoroutine(StartGPS());//开启定位
    }
    bool IsOpenGPS()
    {
        return Input.location.isEnabledByUser;
    }
    IEnumerator StartGPS()
    {
        // Waits up to 20 seconds, checking once a second, for the location service to leave the
        // Initializing state.
        Input.location.Start();
        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }
        if (maxWait < 1)
        {
            uiMng.ShowMessage("超时");
        }
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            uiMng.ShowMessage("无法使用GPS");
        }
        else
        {
            ThreadPos();
        }
    }

    void ThreadPos()
    {
        // Any earlier sender thread is aborted first, so only one thread sends positions at a
        // time.
        if (posThread != null)
        {
            posThread.Abort();
            posThread = null;
        }
        
        posThread = new Thread(SendPos);
        posThread.IsBackground = true;
        posThread.Start();
    }
    void SendPos()
    {
        while (true)
        {
            try
            {
                
                double lat_out;
                double lon_out;
                // Each pass converts the latest fix with ConvertGPS.gps84_To_Gcj02 and sends it as
                // strings. Any exception ends the loop for good.
                ConvertGPS.gps84_To_Gcj02(Input.location.lastData.latitude, Input.location.lastData.longitude, out lat_out, out lon_out);
                Debug.Log(lat_out+"--"+ lon_out);
                facade.SendPosition(lat_out+"", lon_out+"");
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                break;
            }
            Thread.Sleep(500);
        }
    }
}
