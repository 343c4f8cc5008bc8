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
    /// Fits the image to the screen keeping its aspect ratio, starting from its native pixel size.
    /// </summary>
    private void InitTexture()
    {
        showImg.SetNativeSize();

        float xSize = showImg.rectTransform.sizeDelta.x;
        float ySize = showImg.rectTransform.sizeDelta.y;

        if (xSize < ySize)
        {
            // Portrait image, scaled by the smaller of the two screen ratios so both sides fit, e.g.
            // 600x1200 on a 1080x1920 screen gives 960x1920 and 900x1200 gives 1080x1440.
            float width = System.Math.Min(Screen.height / ySize, Screen.width / xSize) * xSize;
            showImg.rectTransform.sizeDelta = new Vector2(width, width / xSize * ySize);

        }
        else if (xSize > ySize)
        {
            // Landscape image, e.g. 1200x600 on a 1080-wide screen gives a height of 1080/1200*600
            // = 540.
            float height = (Screen.width / xSize) * ySize;
            showImg.rectTransform.sizeDelta = new Vector2(Screen.width, height);
        }
        else
        {
            // A square image fills the screen width on both sides.
            showImg.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.width);
        }
    }
}
