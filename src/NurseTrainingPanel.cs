/*
 * Wires the title return button to push the education and training panel; nothing else happens
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class NurseTrainingPanel : BasePanel
{
    private Button btn_return;

    private void Awake()
    {
        btn_return = transform.Find("title/Return").GetComponent<Button>();
        btn_return.onClick.AddListener(() => {

            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);

        });
    }
}
