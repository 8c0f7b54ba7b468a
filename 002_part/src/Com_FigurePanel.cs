/*
 * A Unity UI panel that lets the player pick one of 28 character heads from a scrolling grid,
 * preview it on a portrait, step through its colour variants and nearby animation ids, pick a
 * currency and send a change request for a given uid. InitGeneralObjects binds the prefab
 * references by fixed index and then calls OnInit to wire the buttons, and ClearGeneralObjects
 * undoes this through OnClear. ShowFigurePanel stores the uid, and OnClickFigureRefresh loads the
 * grid. The first cell at index 0 then clicks itself once, so a head is always selected after a
 * refresh. The preview handlers and the confirm button share the selection fields
 * currentAnimationId, nowindex and m_selectType.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class Com_FigurePanel : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/roleinfopanel/com_figurepanel.prefab";
    public ReferenceCollector collector;
    public LoopGridScroll m_GRoll_LeftHeadScrollView;
    public Com_PlayerHead m_Com_PlayerHead;
    public CustomButton m_Btn_SelectedBtn1;
    public GameObject m_Obj_Selected1;
    public CustomButton m_Btn_SelectedBtn2;
    public GameObject m_Obj_Selected2;
    public Com_UICharacterDisplay m_Com_Portrait;
    public CustomButton m_Btn_ChangeColor;
    public CustomButton m_Btn_ChangeActor;
    public CustomButton m_Btn_ChangeArms;
    public CustomButton m_Btn_SelectedBtn;
    public GameObject m_Obj_Selected;
    public Image m_Img_Icon;
    public Com_Money m_Com_Money;
    public CustomButton m_Btn_ConfirmChange;
    /// <summary>
    /// The id shown on the portrait. ShowRoleDraw sets it to the grid's image id plus 2, and
    /// ChangeRoleColor moves it in steps of 6.
    /// </summary>
    private uint currentAnimationId = 0;
    /// <summary>
    /// The colour offset added so far: 0, 6, 12 or 18.
    /// </summary>
    private uint currentColorNum = 0;
    /// <summary>
    /// Stays -1 until a head is clicked, and the confirm button sends nothing while it is -1.
    /// </summary>
    private int nowindex = -1;
    /// <summary>
    /// Six ids built by InitPlayerPet that ChangeArms cycles through. currentPetAnimation is the
    /// cursor into this list.
    /// </summary>
    List<uint> currentPlayerPet = new List<uint>();
    private int currentPetAnimation = 1;
    private Image m_currSelectHeadIcon;
    private Dictionary<int, Com_PlayerHead> m_playerHeadsDic;
    private GameObject m_SelectHeadIcon;
    private bool m_IsUseGLODPay = false;
    /// <summary>
    /// Set by CreatePlayerHead so that only the first binding of cell 0 after a load auto-clicks
    /// it.
    /// </summary>
    private bool m_isFirstInitHead = false;
    private int m_itemIndex;
    private PROTO_CURRENCY m_selectType;
    private string m_Uid;
    private UICharacterDisplay mObjPortraitAnimSys;

    private void OnInit()
    {
        m_playerHeadsDic = new Dictionary<int, Com_PlayerHead>();
        m_Btn_ChangeArms.onClick.AddListener(ChangeArms);
        m_Btn_ChangeColor.onClick.AddListener(ChangeRoleColor);
        // The portrait display is created here and destroyed in OnClear, so each OnInit must be
        // paired with one OnClear.
        mObjPortraitAnimSys = UICharacterDisplay.Create(m_Com_Portrait, true, null);
        m_Btn_ChangeActor.onClick.AddListener(() =>
        {
            mObjPortraitAnimSys.Rotate(true);
        });
        m_Btn_ConfirmChange.onClick.AddListener(OnClickPropertyConfirmButton);
        m_Btn_SelectedBtn.onClick.AddListener(() =>
        {
            m_IsUseGLODPay = !m_IsUseGLODPay;
            if (m_IsUseGLODPay)
            {
                RefreUseGOLDPay(PROTO_CURRENCY.PROTO_CURRENCY_GOLD);
            }
            else
            {
                RefreUseGOLDPay(PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL);
            }
        });
        m_Btn_SelectedBtn1.onClick.AddListener(() =>
        {
            RefreFatOrThin(true);
        });
        m_Btn_SelectedBtn2.onClick.AddListener(() =>
        {
            RefreFatOrThin(false);
        });
    }

    private void OnClear()
    {
        mObjPortraitAnimSys.Destroy();
        mObjPortraitAnimSys = null;
        if (m_playerHeadsDic != null)
        {
            foreach (var kv in m_playerHeadsDic)
            {
                // Each cached head releases its own bindings before the cache is dropped.
                kv.Value.ClearGeneralObjects();
            }
            m_playerHeadsDic.Clear();
            m_playerHeadsDic = null;
        }
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        // Without a ReferenceCollector nothing is bound and OnInit never runs.
        if (collector != null) InitGeneralObjects(collector);
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var mObjects = collector.ReferenceMap;
        // The indexes must match the order of the prefab's reference map. A mismatch makes these
        // as-casts return null.
        m_GRoll_LeftHeadScrollView = mObjects[0] as LoopGridScroll;
        m_Com_PlayerHead = new Com_PlayerHead();
        m_Com_PlayerHead.InitGeneralObjects(mObjects[1] as ExportUI);
        m_Btn_SelectedBtn1 = mObjects[2] as CustomButton;
        m_Obj_Selected1 = mObjects[3] as GameObject;
        m_Btn_SelectedBtn2 = mObjects[4] as CustomButton;
        m_Obj_Selected2 = mObjects[5] as GameObject;
        m_Com_Portrait = new Com_UICharacterDisplay();
        m_Com_Portrait.InitGeneralObjects(mObjects[6] as ExportUI);
        m_Btn_ChangeColor = mObjects[7] as CustomButton;
        m_Btn_ChangeActor = mObjects[8] as CustomButton;
        m_Btn_ChangeArms = mObjects[9] as CustomButton;
        m_Btn_SelectedBtn = mObjects[10] as CustomButton;
        m_Obj_Selected = mObjects[11] as GameObject;
        m_Img_Icon = mObjects[12] as Image;
        m_Com_Money = new Com_Money();
        m_Com_Money.InitGeneralObjects(mObjects[13] as ExportUI);
        m_Btn_ConfirmChange = mObjects[14] as CustomButton;
        // OnInit runs last because it adds listeners to the buttons bound above.
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        // OnClear runs first, while the portrait and the cached heads still exist.
        OnClear();
        collector = null;
        m_GRoll_LeftHeadScrollView = null;
        m_Com_PlayerHead.ClearGeneralObjects();
        m_Com_PlayerHead = null;
        m_Btn_SelectedBtn1 = null;
        m_Obj_Selected1 = null;
        m_Btn_SelectedBtn2 = null;
        m_Obj_Selected2 = null;
        m_Com_Portrait.ClearGeneralObjects();
        m_Com_Portrait = null;
        m_Btn_ChangeColor = null;
        m_Btn_ChangeActor = null;
        m_Btn_ChangeArms = null;
        m_Btn_SelectedBtn = null;
        m_Obj_Selected = null;
        m_Img_Icon = null;
        m_Com_Money.ClearGeneralObjects();
        m_Com_Money = null;
        m_Btn_ConfirmChange = null;
    }

    public void ShowFigurePanel(string uid)
    {
        // Only stores the uid. OnClickPropertyConfirmButton later sends it as KUid.
        m_Uid = uid;
    }

    public void OnClickFigureRefresh()
    {
        CreatePlayerHead();
        // A refresh always goes back to crystal, and the switch flag with it.
        m_IsUseGLODPay = false;
        RefreUseGOLDPay(PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL);
    }
    void InitPlayerPet()
    {
        // Example: with currentAnimationId 102 the list becomes 102, 100, 101, 103, 104, 105, and
        // the cursor restarts at 1.
        currentPlayerPet.Clear();
        currentPetAnimation = 1;
        currentPlayerPet.Add(currentAnimationId);
        currentPlayerPet.Add(currentAnimationId - 2);
        currentPlayerPet.Add(currentAnimationId - 1);
        currentPlayerPet.Add(currentAnimationId + 1);
        currentPlayerPet.Add(currentAnimationId + 2);
        currentPlayerPet.Add(currentAnimationId + 3);
    }
    void ChangeArms()
    {
        // Shows the current slot first and then advances. The cursor runs 1 to 5 and then back to
        // 0. Nothing plays until ShowRoleDraw has filled the list.
        if (currentPlayerPet.Count == 0)
        {
            return;
        }
        // With id 102 and the cursor at 1, successive clicks show 100, 101, 103, 104, 105 and then
        // 102 from slot 0.
        mObjPortraitAnimSys.SetCharacter(currentPlayerPet[currentPetAnimation]);
        currentPetAnimation += 1;
        if (currentPetAnimation > 5)
        {
            currentPetAnimation = 0;
        }
    }
    void OnClickPropertyConfirmButton()
    {
        if (nowindex != -1)
        {
            var request = new Proto_CS_ChangeCharacter();
            // The Type string follows m_selectType. Any other currency leaves Type unset.
            if (m_selectType == PROTO_CURRENCY.PROTO_CURRENCY_GOLD)
            {
                request.Type = "更改形像魔币";
            }
            else if (m_selectType == PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL)
            {
                request.Type = "更改形像魔晶";
            }
            // Grano carries the previewed id, including the colour offset.
            request.Grano = (int)currentAnimationId;
            request.KUid = m_Uid;
            Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_CHARACTER_CHANGE_FUNC, request);
        }
    }
    private void CreatePlayerHead()
    {
        m_isFirstInitHead = true;
        // The cell callback is set before Load so that the cells filled by Load are bound through
        // OnItemByIndex.
        m_GRoll_LeftHeadScrollView.OnCellValid = OnItemByIndex;
        m_GRoll_LeftHeadScrollView.Load(28, 0);
    }

    private void OnItemByIndex(int index, GameObject _obj)
    {
        // Skips binding when the image table is missing or the index is outside 0 to 27.
        if (CharacterAndRidePetsPortraitData.MinCharacterImage == null ||
           index < 0 || index >= 28)
        {
            return;
        }
        int indexT = index;
        uint roldIconId = CharacterAndRidePetsPortraitData.MinCharacterImage[index];
        // The key is the cell object's hash code, so a cell that is scrolled and reused keeps its
        // one Com_PlayerHead.
        var key = _obj.gameObject.GetHashCode();
        Com_PlayerHead prefab;
        if (m_playerHeadsDic.ContainsKey(key))
        {
            prefab = m_playerHeadsDic[key];
        }
        else
        {
            prefab = new Com_PlayerHead();
            prefab.InitGeneralObjects(_obj.gameObject);
            m_playerHeadsDic.Add(key, prefab);
        }
        prefab.collector.gameObject.SetActive(true);
        prefab.SetEmpty();
        prefab.SetHead((int)roldIconId);
        prefab.SetBox(0, 0);
        // Clearing first keeps listeners from stacking when a reused cell is bound to another
        // index.
        prefab.button.onClick.RemoveAllListeners();
        prefab.button.onClick.AddListener(() =>
        {
            // Hides the previous selection marker, shows this one, and keeps this head's icon for
            // ChangeRoleColor to update.
            if (m_SelectHeadIcon != null)
            {
                m_SelectHeadIcon.gameObject.SetActive(false);
            }
            m_SelectHeadIcon = prefab.m_Obj_Select;
            m_SelectHeadIcon.gameObject.SetActive(true);
            m_currSelectHeadIcon = prefab.m_Img_Icon;
            ShowRoleDraw(indexT);
            m_itemIndex = indexT;
        });
        // Once any head is selected, only the cell whose index equals m_itemIndex shows its
        // marker. Reused cells therefore don't carry a stale highlight.
        if (m_SelectHeadIcon != null)
        {
            prefab.m_Obj_Select.SetActive(m_itemIndex == index);
        }
        else
        {
            prefab.m_Obj_Select.SetActive(false);
        }

        // On the first load, cell 0 clicks itself, which fills the portrait and the animation
        // list.
        if (index == 0 && m_isFirstInitHead)
        {
            m_isFirstInitHead = false;
            prefab.button.onClick?.Invoke();
        }
    }
    private void ShowRoleDraw(int index)
    {
        nowindex = index;
        // The +2 offset is undone in ChangeRoleColor, so the head icon gets the grid id plus only
        // the colour offset.
        currentAnimationId = CharacterAndRidePetsPortraitData.MinCharacterImage[index] + 2;
        currentColorNum = 0;
        mObjPortraitAnimSys.SetCharacter(currentAnimationId);
        InitPlayerPet();
    }
    private void ChangeRoleColor()
    {
        // Example: image 100 gives id 102. Clicks then give 108, 114 and 120, and the fourth click
        // gives 126, where colour 24 > 18 resets the colour to 0 and the id to 126 - 24 = 102.
        currentColorNum += 6;
        currentAnimationId += 6;
        if (currentColorNum > 18)
        {
            currentColorNum = 0;
            currentAnimationId -= 24;
        }
        // Rebuilds the animation list around the new colour and resets the ChangeArms cursor.
        InitPlayerPet();
        mObjPortraitAnimSys.SetCharacter(currentAnimationId);
        Manager<ResourceManagerHotfix>.Instance.SetPlayerHeadIcon(m_currSelectHeadIcon, currentAnimationId - 2);
    }

    private void RefreUseGOLDPay(PROTO_CURRENCY type)
    {
        // Stored for OnClickPropertyConfirmButton, which picks the request's Type from it.
        m_selectType = type;
        switch (type)
        {
            case PROTO_CURRENCY.PROTO_CURRENCY_GOLD:
                // The currency marker is shown only for gold, and m_Com_Money is refreshed with
                // this currency's figure.
                m_Obj_Selected.SetActive(true);
                m_Com_Money.SetData(PlayerDataHolder.MainPlayerUid, type, 750000, true, "#008000");
                break;
            case PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL:
                {
                    m_Obj_Selected.SetActive(false);
                    m_Com_Money.SetData(PlayerDataHolder.MainPlayerUid, type, 5000, true, "#008000");
                }
                break;
        }
    }
    /// <summary>
    /// Only toggles the two body-shape markers, one on and one off. No other state or request is
    /// touched.
    /// </summary>
    private void RefreFatOrThin(bool rFatOrThin = true)
    {
        if (rFatOrThin)
        {
            this.m_Obj_Selected1.SetActive(true);
            this.m_Obj_Selected2.SetActive(false);
        }
        else
        {
            this.m_Obj_Selected1.SetActive(false);
            this.m_Obj_Selected2.SetActive(true);
        }
    }
}
