using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Full-screen image viewer that scales in from zero and scales out when tapped.
/// </summary>
public class TextureContentPanel : BasePanel
{ 
    private RawImage showImg;
    private Button btn_Hide;
    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        showImg = transform.Find("ImgContent/RawImage").GetComponent<RawImage>();
        transform.Find("ImgContent").GetComponent<Button>().onClick.AddListener(Hide);
    }

    /// <summary>
    /// 进入面板
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        // Registers itself with the UI manager so other panels can call SetTexture.
        uiMng.InitTexturePanel(this);
        transform.localScale = Vector3.zero;
    }

    public void SetTexture(Texture2D texture)
    {
        showImg.texture = texture;
        InitTexture();
        gameObject.SetActive(true);
        SetGroupTrue();
        // Moved to the last sibling so it draws over every other panel.
        transform.SetAsLastSibling();
        transform.DOScale(1, 0.2f);
    }

    private void Hide()
    {
        transform.DOScale(0, 0.2f).OnComplete(() => gameObject.SetActive(false));
    }

    /// <summary>
    /// Fits the image to the screen by its longer side, starting from its native pixel size.
    /// </summary>
    private void InitTexture()
    {
        showImg.SetNativeSize();

        float xSize = showImg.rectTransform.sizeDelta.x;
        float ySize = showImg.rectTransform.sizeDelta.y;

        if (xSize < ySize)
        {
            // Portrait image, e.g. 600x1200 on a 1080-wide screen gives a width of 1080/1200*600 =
            // 540.
            float ypos = ((float)Screen.width / ySize) * xSize;
            showImg.rectTransform.sizeDelta = new Vector2(ypos, Screen.height);

        }
        else if (xSize > ySize)
        {
            // Landscape image, e.g. 1200x600 on a 1920-high screen gives a height of 1920/1200*600
            // = 960.
            float xpos = ((float)Screen.height / xSize) * ySize;
            showImg.rectTransform.sizeDelta = new Vector2(Screen.width, xpos);
        }
        else
        {
            // A square image fills the screen width on both sides.
            showImg.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.width);
        }
    }
}
