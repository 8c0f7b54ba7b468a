/*
 * Runs a lottery-wheel activity panel. It binds its widgets from a ReferenceCollector by fixed
 * index, shows the remaining prize pool in ten item slots with a countdown, and sends info, draw
 * and wish requests through ActivityManager.SendFiveBlessing. Replies come back through the
 * ActivityManager event. An info reply refreshes the slots and timer. A draw reply spins the wheel
 * with DOTween to a random angle inside the sector for DrawIndex, then lists the drawn items and
 * refreshes. m_isStart gates drawing: it is cleared when a draw is sent and set again after the
 * drawn list is shown or a failure reply arrives.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FiveBlessingPanel : UIPanel, IUIGeneral
{
	public const string RESPATH = "assets/res/prefabs/ui/panels/activitypanel/fiveblessingpanel.prefab";

	public ReferenceCollector collector = null;

	public Button m_Btn_Background;
	public TMPro.TextMeshProUGUI m_Txt_Title;
	public CustomButton m_Btn_Close;
	public GameObject m_Obj_TabList;
	public CustomToggle m_Tog_Tab_1;
	public CustomToggle m_Tog_Tab_2;
	public CustomToggle m_Tog_Tab_3;
	public CustomToggle m_Tog_Tab_4;
	public CustomToggle m_Tog_Tab_5;
	public Com_Currency m_Com_Currency;
	public Com_Mulit m_Com_Mulit;
	public GameObject m_Obj_Default;
	public TMPro.TextMeshProUGUI m_Txt_Time;
	public CustomButton m_Btn_Detail;
	public Com_Item m_Com_Item1;
	public Com_Item m_Com_Item2;
	public Com_Item m_Com_Item3;
	public Com_Item m_Com_Item4;
	public Com_Item m_Com_Item5;
	public Com_Item m_Com_Item6;
	public Com_Item m_Com_Item7;
	public Com_Item m_Com_Item8;
	public Com_Item m_Com_Item9;
	public Com_Item m_Com_ItemWish;
	public GameObject m_Obj_Rotation;
	public Image m_Img_Pointer;
	public CustomButton m_Btn_FiveBlessing;
	public CustomButton m_Btn_WishList;
	public GameObject m_Obj_WishList;
	public CustomButton m_Btn_WishListClose;
	public LoopGridScroll m_GRoll_WishItemScrollView;
	public Com_Item m_Com_WishItem;
	public CustomButton m_Btn_WishSubmit;
	public TMPro.TextMeshProUGUI m_Txt_WishListTitle;
	public GameObject m_Obj_DrawList;
	public Button m_Btn_DrawListClose;
	public ScrollRect m_Rollv_DrawListScrollView;
	public Com_Item m_Com_DrawListItem;
	public Com_ActivityTips m_Com_ActivityTips;

	#region 模板方法 ==========
	public string GetResPath()
	{
		return RESPATH;
	}

	public void InitGeneralObjects(GameObject collectorObj)
	{
		ReferenceCollector t_ReferenceCollector = collectorObj.GetComponent<ReferenceCollector>();
		if (t_ReferenceCollector != null)
		{
			InitGeneralObjects(t_ReferenceCollector);
		}
	}

	/// <summary>
	/// Each index from 0 to 38 must match the order of the collector's ReferenceMap. A cast with
	/// "as" yields null on a type mismatch instead of throwing, so a reordered prefab only fails
	/// later, on first use. Each Com_* wrapper is created here and binds its own ExportUI.
	/// </summary>
	public void InitGeneralObjects(ReferenceCollector collector)
	{
		this.collector = collector;
		Object[] t_ObjectArray = collector.ReferenceMap;
		m_Btn_Background = t_ObjectArray[0] as Button;
		m_Txt_Title = t_ObjectArray[1] as TMPro.TextMeshProUGUI;
		m_Btn_Close = t_ObjectArray[2] as CustomButton;
		m_Obj_TabList = t_ObjectArray[3] as GameObject;
		m_Tog_Tab_1 = t_ObjectArray[4] as CustomToggle;
		m_Tog_Tab_2 = t_ObjectArray[5] as CustomToggle;
		m_Tog_Tab_3 = t_ObjectArray[6] as CustomToggle;
		m_Tog_Tab_4 = t_ObjectArray[7] as CustomToggle;
		m_Tog_Tab_5 = t_ObjectArray[8] as CustomToggle;
		m_Com_Currency = new Com_Currency();
		m_Com_Currency.InitGeneralObjects(t_ObjectArray[9] as ExportUI);
		m_Com_Mulit = new Com_Mulit();
		m_Com_Mulit.InitGeneralObjects(t_ObjectArray[10] as ExportUI);
		m_Obj_Default = t_ObjectArray[11] as GameObject;
		m_Txt_Time = t_ObjectArray[12] as TMPro.TextMeshProUGUI;
		m_Btn_Detail = t_ObjectArray[13] as CustomButton;
		m_Com_Item1 = new Com_Item();
		m_Com_Item1.InitGeneralObjects(t_ObjectArray[14] as ExportUI);
		m_Com_Item2 = new Com_Item();
		m_Com_Item2.InitGeneralObjects(t_ObjectArray[15] as ExportUI);
		m_Com_Item3 = new Com_Item();
		m_Com_Item3.InitGeneralObjects(t_ObjectArray[16] as ExportUI);
		m_Com_Item4 = new Com_Item();
		m_Com_Item4.InitGeneralObjects(t_ObjectArray[17] as ExportUI);
		m_Com_Item5 = new Com_Item();
		m_Com_Item5.InitGeneralObjects(t_ObjectArray[18] as ExportUI);
		m_Com_Item6 = new Com_Item();
		m_Com_Item6.InitGeneralObjects(t_ObjectArray[19] as ExportUI);
		m_Com_Item7 = new Com_Item();
		m_Com_Item7.InitGeneralObjects(t_ObjectArray[20] as ExportUI);
		m_Com_Item8 = new Com_Item();
		m_Com_Item8.InitGeneralObjects(t_ObjectArray[21] as ExportUI);
		m_Com_Item9 = new Com_Item();
		m_Com_Item9.InitGeneralObjects(t_ObjectArray[22] as ExportUI);
		m_Com_ItemWish = new Com_Item();
		m_Com_ItemWish.InitGeneralObjects(t_ObjectArray[23] as ExportUI);
		m_Obj_Rotation = t_ObjectArray[24] as GameObject;
		m_Img_Pointer = t_ObjectArray[25] as Image;
		m_Btn_FiveBlessing = t_ObjectArray[26] as CustomButton;
		m_Btn_WishList = t_ObjectArray[27] as CustomButton;
		m_Obj_WishList = t_ObjectArray[28] as GameObject;
		m_Btn_WishListClose = t_ObjectArray[29] as CustomButton;
		m_GRoll_WishItemScrollView = t_ObjectArray[30] as LoopGridScroll;
		m_Com_WishItem = new Com_Item();
		m_Com_WishItem.InitGeneralObjects(t_ObjectArray[31] as ExportUI);
		m_Btn_WishSubmit = t_ObjectArray[32] as CustomButton;
		m_Txt_WishListTitle = t_ObjectArray[33] as TMPro.TextMeshProUGUI;
		m_Obj_DrawList = t_ObjectArray[34] as GameObject;
		m_Btn_DrawListClose = t_ObjectArray[35] as Button;
		m_Rollv_DrawListScrollView = t_ObjectArray[36] as ScrollRect;
		m_Com_DrawListItem = new Com_Item();
		m_Com_DrawListItem.InitGeneralObjects(t_ObjectArray[37] as ExportUI);
		m_Com_ActivityTips = new Com_ActivityTips();
		m_Com_ActivityTips.InitGeneralObjects(t_ObjectArray[38] as ExportUI);
	}

	/// <summary>
	/// Mirrors InitGeneralObjects. Each wrapper clears its own references before the field is
	/// dropped, so this must only run after InitGeneralObjects has created the wrappers.
	/// </summary>
	public void ClearGeneralObjects()
	{
		collector = null;
		m_Btn_Background = null;
		m_Txt_Title = null;
		m_Btn_Close = null;
		m_Obj_TabList = null;
		m_Tog_Tab_1 = null;
		m_Tog_Tab_2 = null;
		m_Tog_Tab_3 = null;
		m_Tog_Tab_4 = null;
		m_Tog_Tab_5 = null;
		m_Com_Currency.ClearGeneralObjects();
		m_Com_Currency = null;
		m_Com_Mulit.ClearGeneralObjects();
		m_Com_Mulit = null;
		m_Obj_Default = null;
		m_Txt_Time = null;
		m_Btn_Detail = null;
		m_Com_Item1.ClearGeneralObjects();
		m_Com_Item1 = null;
		m_Com_Item2.ClearGeneralObjects();
		m_Com_Item2 = null;
		m_Com_Item3.ClearGeneralObjects();
		m_Com_Item3 = null;
		m_Com_Item4.ClearGeneralObjects();
		m_Com_Item4 = null;
		m_Com_Item5.ClearGeneralObjects();
		m_Com_Item5 = null;
		m_Com_Item6.ClearGeneralObjects();
		m_Com_Item6 = null;
		m_Com_Item7.ClearGeneralObjects();
		m_Com_Item7 = null;
		m_Com_Item8.ClearGeneralObjects();
		m_Com_Item8 = null;
		m_Com_Item9.ClearGeneralObjects();
		m_Com_Item9 = null;
		m_Com_ItemWish.ClearGeneralObjects();
		m_Com_ItemWish = null;
		m_Obj_Rotation = null;
		m_Img_Pointer = null;
		m_Btn_FiveBlessing = null;
		m_Btn_WishList = null;
		m_Obj_WishList = null;
		m_Btn_WishListClose = null;
		m_GRoll_WishItemScrollView = null;
		m_Com_WishItem.ClearGeneralObjects();
		m_Com_WishItem = null;
		m_Btn_WishSubmit = null;
		m_Txt_WishListTitle = null;
		m_Obj_DrawList = null;
		m_Btn_DrawListClose = null;
		m_Rollv_DrawListScrollView = null;
		m_Com_DrawListItem.ClearGeneralObjects();
		m_Com_DrawListItem = null;
		m_Com_ActivityTips.ClearGeneralObjects();
		m_Com_ActivityTips = null;
	}
	#endregion

	public FiveBlessingPanel() : base(EUILayer.Middle, EUIRepelType.CloseOtherBlockMaskOpenOther, EUIRepelType.CloseOtherBlockMaskOpenOtherCantClsoeUI_BackEscCantClose, 0)
	{
		customRepelGroupId = 511;
	}

	string m_Uid;
	Proto_SC_FiveCharDraw m_data = null;
	/// <summary>
	/// Ten wheel slots in OnShow order: nine prize items, then the wish item at index 9. They line
	/// up by position with LeftPools.
	/// </summary>
	List<Com_Item> m_ItemList;
	Timer m_Time = null;
	/// <summary>
	/// Per-sector angle bounds, indexed by the reply's DrawIndex. m_rotationsStart[k] and
	/// m_rotationsEnd[k] bound the landing angle for sector k.
	/// </summary>
	private float[] m_rotationsStart;
	private float[] m_rotationsEnd;
	private Tween m_Tween = null;
	private List<Com_Item> m_itemDrawList;
	/// <summary>
	/// Wish-list cell wrappers keyed by the hash code of the recycled cell GameObject, so each
	/// pooled object is wrapped once.
	/// </summary>
	private Dictionary<int, Com_Item> m_itemWishDic;
	/// <summary>
	/// One-based index into WishLists, sent on submit. It stays 0 until a toggle is switched on.
	/// </summary>
	private int m_wishItemId = 0;
	private int m_wishItemCode = 0;
	/// <summary>
	/// Set only by Open(data) and consumed by the first OnChangeUid call, so that call shows the
	/// passed data instead of requesting it again.
	/// </summary>
	private bool m_isFirst = false;
	private bool m_isStart = false;
	/// <summary>
	/// Opens with data already fetched. m_isFirst makes the first uid callback render this data
	/// rather than send another info request.
	/// </summary>
	public void Open(Proto_SC_FiveCharDraw data)
	{
		m_data = data;
		m_isFirst = true;
		Open();
	}

	/// <summary>
	/// Wires listeners and builds the per-show lists and angle tables. OnDestroy relies on
	/// m_itemDrawList and m_itemWishDic existing, so they are created here.
	/// </summary>
	protected override void OnShow()
	{
		m_Txt_Title.text = "新春集五福";
		m_Btn_Background.onClick.AddListener(Close);
		m_Btn_Close.onClick.AddListener(Close);
		m_Com_ActivityTips.m_Txt_Message.text = "新春福运转盘 \r\n" +
			"（1）抽奖规则 玩家使用 1 张福气符即可参与转盘抽奖。转盘包含多个奖励格，每次抽取会随机获得其中一个奖励，抽中后该奖励从转盘中移除。 \r\n" +
			"（2）大奖规则 在抽奖过程中，有一定概率直接获得大奖。若获得大奖，转盘上的所有剩余奖励将一次性全部获得。 \r\n" +
			"（3）抽完所有奖励 如果玩家抽完所有奖励但未获得大奖，则会自动获得心愿宠物作为最终奖励。 \r\n" +
			"（4）心愿宠物 玩家在活动开始时可选择一只“心愿宠物”作为目标奖励";
		m_Btn_Detail.onClick.AddListener(OnClickDetailCallback);
		TrustEventHandle(Manager<ActivityManager>.Instance.OnEvent.Add(OnEventCallback));
		m_ItemList = new List<Com_Item>()
		{
			m_Com_Item1,
			m_Com_Item2,
			m_Com_Item3,
			m_Com_Item4,
			m_Com_Item5,
			m_Com_Item6,
			m_Com_Item7,
			m_Com_Item8,
			m_Com_Item9,
			m_Com_ItemWish,
		};
		m_itemDrawList = new List<Com_Item>();
		m_itemWishDic = new Dictionary<int, Com_Item>();
		// Example: DrawIndex 2 lands at a random angle between -17.12 and -66.1 degrees.
		m_rotationsStart = new float[] { -273.7f, 31.1f, -17.12f, -68.8f, -121.3f, -172.1f, -222.2f, -276.9f, -66.1f, -118.2f };
		m_rotationsEnd = new float[] { -276.9f, -17.12f, -66.1f, -118.2f, -172.1f, -222.2f, -273.7f, -327.0f, -68.8f, -121.3f };
		m_Btn_DrawListClose.onClick.AddListener(OnClickDrawListCloseCallback);
		m_Btn_WishList.onClick.AddListener(OnClickWishListCallback);
		m_Btn_WishSubmit.onClick.AddListener(OnClickWishSubmitCallback);
		m_Btn_FiveBlessing.onClick.AddListener(OnClickFiveBlessingCallback);
		m_Btn_WishListClose.onClick.AddListener(OnClickWishListCloseCallback);
		m_GRoll_WishItemScrollView.OnCellValid = WishOnCellValid;
		// OnChangeUid is the callback given to the multi-uid component, so uid changes drive the
		// info requests. m_isStart then enables the first draw.
		m_Com_Mulit.Init(OnChangeUid, "", true);
		m_isStart = true;
	}

	/// <summary>
	/// Killing the tween stops it from running its completion callback against released objects.
	/// The dynamically created draw and wish wrappers are cleared here, because ClearGeneralObjects
	/// does not know about them.
	/// </summary>
	protected override void OnDestroy()
	{
		m_data = null;
		m_Time?.Destroy();
		m_Time = null;
		m_rotationsStart = null;
		m_rotationsEnd = null;
		m_Tween?.Kill();
		m_Tween = null;
		foreach (var item in m_itemDrawList)
		{
			item.ClearGeneralObjects();
		}
		m_itemDrawList.Clear();
		m_itemDrawList = null;
		foreach (var item in m_itemWishDic)
		{
			item.Value.ClearGeneralObjects();
		}
		m_itemWishDic.Clear();
		m_itemWishDic = null;
	}

	//==================================================================
	private void OnChangeUid(string uid)
	{
		m_Uid = uid;
		m_Com_Currency.SetUid(m_Uid);
		if (m_isFirst == false)
		{
			Manager<ActivityManager>.Instance.SendFiveBlessing("活动信息", m_Uid, 0, "");
			return;
		}
		m_isFirst = false;
		OnRefreshUI();
	}

	/// <summary>
	/// Dispatches on the reply's Type string. An info reply only redraws. A draw reply stores the
	/// data and starts the spin, and the UI refresh waits for the spin to finish. A failure reply
	/// only re-enables the draw button.
	/// </summary>
	private void OnEventCallback(ACTIVITY_TYPE_EVENT rType, object obj)
	{
		if (rType == ACTIVITY_TYPE_EVENT.FIVE_BLESSING)
		{
			Proto_SC_FiveCharDraw reply = (Proto_SC_FiveCharDraw)obj;
			if (reply.Type == "活动信息")
			{
				m_data = reply;
				OnRefreshUI();
			}
			if (reply.Type == "新春福运转盘抽中奖励")
			{
				m_data = reply;
				DoRotationTween();
			}
			if (reply.Type == "新春福运转盘失败")
			{
				m_isStart = true;
			}
		}
	}

	private void OnRefreshUI()
	{
		// Remaining seconds come from the server end time. Example: 90061 seconds formats as
		// 01天01时01分.
		int secondsLeft = m_data.EndTime - TimeManager.GetServerTime();
		System.TimeSpan ts = System.TimeSpan.FromSeconds(secondsLeft);
		m_Txt_Time.text = string.Format("活动剩余时间：<color=#DDDF06>{0:D2}天{1:D2}时{2:D2}分</color>", ts.Days, ts.Hours, ts.Minutes);
		// A single timer with a 1-second step is reused. Later refreshes only reset its loop count
		// to the new secondsLeft and restart it.
		if (m_Time == null)
		{
			m_Time = Timer.Create(OnTimeCall, 1.0f, secondsLeft, false);
		}
		else
		{
			m_Time.SetLoop(secondsLeft);
		}
		m_Time.ReStart();
		// A copy of LeftPools is passed, so the click closures capture a list that later replies
		// cannot change.
		OnRefreshItemList(new List<Proto_AwardData>(m_data.LeftPools));
	}

	private void OnTimeCall()
	{
		// Shows the timer's CurLoopTimes as the remaining seconds, in the same format as
		// OnRefreshUI.
		System.TimeSpan ts = System.TimeSpan.FromSeconds(m_Time.CurLoopTimes);
		m_Txt_Time.text = string.Format("活动剩余时间：<color=#DDDF06>{0:D2}天{1:D2}时{2:D2}分</color>", ts.Days, ts.Hours, ts.Minutes);
	}

	/// <summary>
	/// Indexes datas by slot, so it must hold at least as many entries as m_ItemList (10).
	/// Otherwise it throws ArgumentOutOfRangeException.
	/// </summary>
	private void OnRefreshItemList(List<Proto_AwardData> datas)
	{
		for (int i = 0; i < m_ItemList.Count; i++)
		{
			// Copying i gives each closure its own slot index instead of the loop variable's final
			// value.
			int index = i;
			m_ItemList[i].SetData(datas[i].Item, datas[i].Count);
			// Old listeners are removed first, so repeated refreshes do not stack several item
			// popups on one click.
			m_ItemList[i].m_Button.onClick.RemoveAllListeners();
			m_ItemList[i].m_Button.onClick.AddListener(() =>
			{
				Manager<ItemManager>.Instance.ShowItemTemplate(datas[index].Item.Id, new Vector2(-180, 0), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), null);
			});
		}
	}

	private void DoRotationTween()
	{
		float startAngle = 0.0f;
		float endAngle = 0.0f;
		// A DrawIndex outside the angle tables returns without animating.
		if (m_data.DrawIndex >= m_rotationsStart.Length)
		{
			return;
		}
		startAngle = m_rotationsStart[m_data.DrawIndex];
		endAngle = m_rotationsEnd[m_data.DrawIndex];
		float landingAngle = Random.Range(startAngle, endAngle);
		// Ten full turns plus the landing angle. Example: a landing angle of -100 gives a target
		// of -3700 degrees.
		float rotation = -3600f + landingAngle;
		// A running spin is paused before its reference is replaced by the new tween.
		if (m_Tween != null)
		{
			m_Tween.Pause();
		}
		m_Tween = m_Obj_Rotation.transform.DOLocalRotate(new Vector3(0, 0, rotation), 2.0f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete(() =>
		{
			// Resets the transform to landingAngle, which is the same orientation as the target
			// after full turns, so the stored angle stays small. Only after the spin are the drawn
			// items shown and the slots refreshed.
			m_Obj_Rotation.transform.localEulerAngles = new Vector3(0, 0, landingAngle);
			OnShowDrawInfos();
			OnRefreshUI();
		}).Play();
	}

	/// <summary>
	/// Pools draw-result entries. Every pooled entry is hidden first, then the first
	/// DrawInfos.Count entries are reused or newly cloned from the template into the scroll content
	/// and shown. Extra entries from earlier, larger draws stay hidden.
	/// </summary>
	private void OnShowDrawInfos()
	{
		List<Proto_AwardData> datas = new List<Proto_AwardData>(m_data.DrawInfos);
		m_Obj_DrawList.SetActive(true);
		foreach (var item in m_itemDrawList)
		{
			item.collector.gameObject.SetActive(false);
		}
		for (int i = 0; i < datas.Count; ++i)
		{
			var data = datas[i];
			Com_Item com;
			if (m_itemDrawList.Count > i)
			{
				com = m_itemDrawList[i];
			}
			else
			{
				com = new Com_Item();
				GameObject temp = Object.Instantiate(m_Com_DrawListItem.collector.gameObject, m_Rollv_DrawListScrollView.content);
				com.InitGeneralObjects(temp);
				m_itemDrawList.Add(com);
			}
			com.collector.gameObject.SetActive(true);
			com.SetData(data.Item, data.Count, true);
		}
		// Re-enables the draw button only once the result list has been filled.
		m_isStart = true;
	}

	private void RefreshWishList()
	{
		// Loading the scroll creates or rebinds the visible cells through WishOnCellValid, which
		// fills m_itemWishDic before the selection below.
		m_GRoll_WishItemScrollView.Load(m_data.WishLists.Count, 0);
		// Switches on the toggle of the previously chosen cell if it is still pooled. Otherwise it
		// switches on the first dictionary entry, in the Dictionary's enumeration order.
		if (m_itemWishDic.ContainsKey(m_wishItemCode))
		{
			m_itemWishDic[m_wishItemCode].collector.gameObject.GetComponent<CustomToggle>().IsOn = true;
		}
		else
		{
			foreach (var item in m_itemWishDic)
			{
				item.Value.collector.gameObject.GetComponent<CustomToggle>().IsOn = true;
				break;
			}
		}
	}

	/// <summary>
	/// Called for each cell the scroll makes visible. One GameObject can serve different rows over
	/// time, so the wrapper is looked up by object and rebound to row rIndex.
	/// </summary>
	private void WishOnCellValid(int rIndex, GameObject rObj)
	{
		Proto_AwardData data = m_data.WishLists[rIndex];
		int code = rObj.GetHashCode();
		Com_Item com;
		if (m_itemWishDic.ContainsKey(code))
		{
			com = m_itemWishDic[code];
		}
		else
		{
			com = new Com_Item();
			com.InitGeneralObjects(rObj);
			m_itemWishDic.Add(code, com);
		}
		com.SetData(data.Item, data.Count, false);
		CustomToggle toggle = com.collector.gameObject.GetComponent<CustomToggle>();
		// Toggle and detail listeners are replaced rather than added, because a recycled cell
		// would otherwise keep closures for its previous row.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener((ison) =>
		{
			if (ison == true)
			{
				// Stores a one-based id. Example: choosing row index 2 sets m_wishItemId to 3. The
				// cell's object hash is kept so RefreshWishList can reselect it.
				m_wishItemId = rIndex + 1;
				m_wishItemCode = code;
			}
		});

		com.m_Btn_Detial.onClick.RemoveAllListeners();
		com.m_Btn_Detial.onClick.AddListener(() =>
		{
			Manager<ItemManager>.Instance.ShowItemTemplate(data.Item.Id, new Vector2(-180, 0), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), null);
		});
	}

	private void OnClickDrawListCloseCallback()
	{
		m_Obj_DrawList.SetActive(false);
	}

	private void OnClickWishListCallback()
	{
		m_Obj_WishList.SetActive(true);
		RefreshWishList();
	}

	/// <summary>
	/// Sends the current m_wishItemId, which is 0 if no toggle was ever switched on, and hides the
	/// list without waiting for a reply.
	/// </summary>
	private void OnClickWishSubmitCallback()
	{
		Manager<ActivityManager>.Instance.SendFiveBlessing("更换心愿", m_Uid, m_wishItemId, "");
		m_Obj_WishList.SetActive(false);
	}

	private void OnClickDetailCallback()
	{
		m_Com_ActivityTips.collector.gameObject.SetActive(true);
	}

	private void OnClickFiveBlessingCallback()
	{
		// Blocks repeated draw requests while one is pending. The flag is restored by
		// OnShowDrawInfos or a failure reply.
		if (m_isStart == true)
		{
			Manager<ActivityManager>.Instance.SendFiveBlessing("抽奖1次", m_Uid, 0, "");
			m_isStart = false;
		}
	}

	private void OnClickWishListCloseCallback()
	{
		m_Obj_WishList.SetActive(false);
	}
}
