/*
 * Popup number picker: Open stores the texts, the cap, the callback and a parsed start value, and
 * OnShow fills the view and wires the input and buttons. Every change goes through SetNum, which
 * clamps the value to 1..max and writes it back into the input field. Confirm closes the panel and
 * then passes the final value to the callback.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>The number box: a number from 1 to max, typed or stepped; confirm closes and calls back with it.</summary>
public class SelectNumPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/selectnumpanel.prefab";

    private TextMeshProUGUI m_Txt_Title;
    private TextMeshProUGUI m_Txt_Tips;
    private TextMeshProUGUI m_Txt_Label;
    private TMP_InputField m_Input_Num;
    private CustomButton m_Btn_Reduce;
    private CustomButton m_Btn_Add;
    private CustomButton m_Btn_Max;
    private CustomButton m_Btn_Confirm;
    private CustomButton m_Btn_Cancel;
    private string m_Title;
    private string m_Tips;
    private string m_Label;
    private int m_Max;
    private int m_Num;
    private Action<int> m_OnOk;

    public SelectNumPanel() : base(EUILayer.Popup)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // References are read by position, so the prefab's ReferenceCollector must list the title,
        // tips, label and input, then the five buttons, in this order.
        var objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Tips = objs[1] as TextMeshProUGUI;
        m_Txt_Label = objs[2] as TextMeshProUGUI;
        m_Input_Num = objs[3] as TMP_InputField;
        m_Btn_Reduce = objs[4] as CustomButton;
        m_Btn_Add = objs[5] as CustomButton;
        m_Btn_Max = objs[6] as CustomButton;
        m_Btn_Confirm = objs[7] as CustomButton;
        m_Btn_Cancel = objs[8] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        m_Txt_Title = m_Txt_Tips = m_Txt_Label = null;
        m_Input_Num = null;
        m_Btn_Reduce = m_Btn_Add = m_Btn_Max = m_Btn_Confirm = m_Btn_Cancel = null;
    }

    public void Open(string tips, string title, string label, int max, Action<int> onOk, string defaultNum)
    {
        m_Tips = tips;
        m_Title = title;
        m_Label = label;
        m_Max = max;
        m_OnOk = onOk;
        // A default that does not parse starts at 1; any value is clamped once OnShow calls
        // SetNum.
        m_Num = int.TryParse(defaultNum, out int num) ? num : 1;
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = m_Title;
        m_Txt_Tips.text = m_Tips;
        m_Txt_Label.text = m_Label;
        SetNum(m_Num);
        // Text that is not a number keeps the current value and rewrites the field with it.
        m_Input_Num.onEndEdit.AddListener(text => SetNum(int.TryParse(text, out int num) ? num : m_Num));
        m_Btn_Reduce.onClick.AddListener(() => SetNum(m_Num - 1));
        m_Btn_Add.onClick.AddListener(() => SetNum(m_Num + 1));
        m_Btn_Max.onClick.AddListener(() => SetNum(m_Max));
        m_Btn_Cancel.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            Close();
            m_OnOk?.Invoke(m_Num);
        });
    }

    private void SetNum(int num)
    {
        // The lower bound is applied last: with max 5, 7 becomes 5 and 0 becomes 1, and a max
        // below 1 forces 1.
        m_Num = Math.Max(1, Math.Min(num, m_Max));
        m_Input_Num.text = m_Num.ToString();
    }
}
