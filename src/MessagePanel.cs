/*
 * Slides a message box down from above the canvas, keeps it for showTime seconds, then fades it
 * and slides it back. ShowMessageSync only stores the text, and Update picks it up on the next
 * frame and calls ShowMessage. If a message is stored twice before a frame, only the later one is
 * shown.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessagePanel : BasePanel
{
	private Text text;
	private RectTransform Bg;
	[SerializeField]
	[Range(1f,2f)]
	private float showTime = 1.5f;
    string message;
    float endValue;
	float startValue;
	private void Awake()
	{
		Bg = transform.Find("MessageBG").GetComponent<RectTransform>();
		text = Bg.Find("Text").GetComponent<Text>();
		// Starts the box 90 units above the canvas top edge. With a canvas 1920 high, that is y
		// 1050, and endValue becomes 770, which is 280 lower.
		Bg.localPosition = new Vector3 (0, GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y*0.5f + 90);
        startValue = Bg.localPosition.y;
        endValue = startValue-180-100;
    }
    private void Update()
    {
        // Exchange reads and clears the field in one step, so each stored message is shown once.
        string msg = System.Threading.Interlocked.Exchange(ref message, null);
        if(msg != null)
        {
            ShowMessage(msg);
        }
    }
    public override void OnEnter()
	{
        base.OnEnter();
        gameObject.SetActive(true);
        text.enabled = false;
        uiMng.InjectMsgPanel(this);
        Bg.localPosition = new Vector3(0,startValue);
    }
	#region 供外部调用的
    /// <summary>
    /// 提示信息
    /// </summary>
    /// <param name="msg">信息</param>
	public void ShowMessageSync(string msg)
	{
        message = msg;
    }
    public void ShowMessage(string msg)
    {
        // Only this box's own tweens are stopped; other panels' tweens run on.
        Bg.DOKill();
        Bg.localPosition = new Vector3(0, startValue);
        SetGroupTrue();
        transform.SetAsLastSibling();
        text.CrossFadeAlpha(1f, 0.2f, false);
        text.text = msg;
        text.enabled = true;
        Bg.DOLocalMoveY(endValue,0.5f);
        // A pending Hide of an earlier message is cancelled, so each message shows its full time.
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }
	#endregion
	private void Hide()
	{
		transform.SetAsFirstSibling();
		text.CrossFadeAlpha(0, 0.5f, false);
		Bg.DOLocalMoveY(startValue, 0.5f);
	}
}
