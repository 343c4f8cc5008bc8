/*
 * Registers itself with the UI manager on entry. Show and Hide move it to the top or bottom of the
 * sibling order and switch the object and its group on or off.
 */
using UnityEngine;

public class LoadingPanel : BasePanel {
    public override void OnEnter()
    {
        base.OnEnter();
        uiMng.InitLoadingPanel(this);
    }
    public void Show()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        SetGroupTrue();
    }
    public void Hide()
    {
        transform.SetAsFirstSibling();
        gameObject.SetActive(false);
        SetGroupFalse();
    }
}
