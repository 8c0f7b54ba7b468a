/*
 * Builds and runs the settings panel, which binds each control to a game setting.
 * InitGeneralObjects fills the widget fields by position from a ReferenceCollector, and
 * ClearGeneralObjects releases them. When the panel is shown, OnShow loads each control's value
 * from GameConfig.systemConfig, PlayerPrefs, the camera manager or the character's PROTO_CHAR_FS
 * flag word, and then attaches listeners. Most switch controls are sliders that hold 0 or 1, and a
 * button next to each slider flips that value. The flag-backed switches edit the shared playerfs
 * word, apply the change locally through the static setSystem, and send the whole word to the
 * server for the character in m_Uid.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;

public class SystemSettingPanel : UIPanel,IUIGeneral
{
    #region 自动生成
    /// <summary>
    /// Prefab asset path, handed out by GetResPath.
    /// </summary>
    public const string RESPATH = "assets/res/prefabs/ui/panels/systemsettingpanel.prefab";

    #region 变量声明
    public ReferenceCollector collector;
    public Button m_Btn_Background;
    public CustomButton m_Btn_Close;
    public GameObject m_Obj_TabList;
    public CustomToggle m_Tog_Tab_1;
    public CustomToggle m_Tog_Tab_2;
    public CustomToggle m_Tog_Tab_3;
    public CustomToggle m_Tog_Tab_4;
    public CustomToggle m_Tog_Tab_5;
    public GameObject m_Obj_Default;
    public CustomToggle m_UTog_System;
    public CustomToggle m_UTog_Battle;
    public Com_PlayerHead m_Com_PlayerHead;
    public TextMeshProUGUI m_Txt_Server;
    public CustomButton m_Btn_RepareBattle;
    public ScrollRect m_URollv_SystemSetting;
    public Button m_Btn_Party;
    public Slider m_USld_Party;
    public Button m_Btn_Trade;
    public Slider m_USld_Trade;
    public Button m_Btn_Duel;
    public Slider m_USld_Duel;
    public Button m_Btn_Friend;
    public Slider m_USld_Friend;
    public Button m_Btn_AutoConnect;
    public Slider m_USld_AutoConnect;
    public Button m_Btn_ShieldStall;
    public Slider m_USld_ShieldStall;
    public Button m_Btn_StallHaveSee;
    public Slider m_USld_StallHaveSee;
    public Button m_Btn_OnKeyStall;
    public Slider m_USld_OnKeyStall;
    public Button m_Btn_ShieldPet;
    public Slider m_USld_ShieldPet;
    public Button m_Btn_Music;
    public Slider m_USld_Music;
    public Slider m_USld_music;
    public Slider m_USld_Sound;
    public Button m_Btn_Eeffect;
    public Slider m_USld_Eeffect;
    public Button m_Btn_ShieldPlayer;
    public Slider m_USld_ShieldPlayer;
    public Slider m_USld_BattleEffect;
    public Button m_Btn_VSync;
    public Slider m_USld_ShieldVSync;
    public Slider m_USld_Brightness;
    public Toggle m_UTog_NameClose;
    public Toggle m_UTog_NameOrdinary;
    public Toggle m_UTog_NameDetailed;
    public Slider m_USld_SpecialLeft;
    public TextMeshProUGUI m_Txt_ScreenLeft;
    public Slider m_USld_SpecialRight;
    public TextMeshProUGUI m_Txt_ScreenRight;
    public Toggle m_UTog_CameraNomal;
    public Toggle m_UTog_CameraLow;
    public Toggle m_UTog_CameraHigh;
    public Slider m_USld_Camera;
    public TextMeshProUGUI m_Txt_Camera;
    public GameObject m_Obj_Other;
    public TMP_CustomDropdown m_Drd_Resolution;
    public GameObject m_Obj_BattleTab;
    public Button m_Btn_BattleLock;
    public Slider m_USld_BattleLock;
    public Button m_Btn_BattleInjury;
    public Slider m_USld_BattleInjury;
    public Button m_Btn_autofight_steal;
    public Slider m_USld_CaptePet;
    public Button m_Btn_autofight_boss;
    public Slider m_USld_Boss;
    public Button m_Btn_noBattleCard;
    public Slider m_USld_NoBattleCard;
    public Toggle m_UTog_Togther;
    public Toggle m_UTog_Random;
    public CustomButton m_Btn_LogOut;
    public CustomButton m_Btn_BackRegistration;
    public CustomButton m_Btn_LockScreeen;
    public CustomButton m_Btn_Notice;
    public Com_Currency m_Currency;
    public Com_Mulit m_Com_Mulit;
    public TextMeshProUGUI m_Txt_Title;
    #endregion
    public string GetResPath()
    {
        return RESPATH;
    }
    /// <summary>
    /// Convenience overload that looks up the ReferenceCollector on the given object and does
    /// nothing if the object has none.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector rc = collectorObj.GetComponent<ReferenceCollector>();
        if (rc != null)
        {
            InitGeneralObjects(rc);
        }
    }
    /// <summary>
    /// Assigns every widget by position from collector.ReferenceMap, so the order of these lines
    /// must match the order of the map exactly. Each `++index` moves to the next entry; an entry of
    /// the wrong type becomes null through `as` rather than throwing. The three composite parts
    /// (player head, currency, Com_Mulit) are built here and fill themselves from their own
    /// ExportUI entry, so inserting a widget means shifting every later assignment by one.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        int index = 0;
        object[] objs = collector.ReferenceMap;
        m_Btn_Background = objs[index] as Button;
        m_Btn_Close = objs[++index] as CustomButton;
        m_Obj_TabList = objs[++index] as GameObject;
        m_Tog_Tab_1 = objs[++index] as CustomToggle;
        m_Tog_Tab_2 = objs[++index] as CustomToggle;
        m_Tog_Tab_3 = objs[++index] as CustomToggle;
        m_Tog_Tab_4 = objs[++index] as CustomToggle;
        m_Tog_Tab_5 = objs[++index] as CustomToggle;
        m_Obj_Default = objs[++index] as GameObject;
        m_UTog_System = objs[++index] as CustomToggle;
        m_UTog_Battle = objs[++index] as CustomToggle;
        // The player head is not a widget from the map; it is a new object that fills its own
        // fields from the next ExportUI entry.
        m_Com_PlayerHead = new Com_PlayerHead();
        m_Com_PlayerHead.InitGeneralObjects(objs[++index] as ExportUI);
        m_Txt_Server = objs[++index] as TextMeshProUGUI;
        m_Btn_RepareBattle = objs[++index] as CustomButton;
        m_URollv_SystemSetting = objs[++index] as ScrollRect;
        m_Btn_Party = objs[++index] as Button;
        m_USld_Party = objs[++index] as Slider;
        m_Btn_Trade = objs[++index] as Button;
        m_USld_Trade = objs[++index] as Slider;
        m_Btn_Duel = objs[++index] as Button;
        m_USld_Duel = objs[++index] as Slider;
        m_Btn_Friend = objs[++index] as Button;
        m_USld_Friend = objs[++index] as Slider;
        m_Btn_AutoConnect = objs[++index] as Button;
        m_USld_AutoConnect = objs[++index] as Slider;
        m_Btn_ShieldStall = objs[++index] as Button;
        m_USld_ShieldStall = objs[++index] as Slider;
        m_Btn_StallHaveSee = objs[++index] as Button;
        m_USld_StallHaveSee = objs[++index] as Slider;
        m_Btn_OnKeyStall = objs[++index] as Button;
        m_USld_OnKeyStall = objs[++index] as Slider;
        m_Btn_ShieldPet = objs[++index] as Button;
        m_USld_ShieldPet = objs[++index] as Slider;
        m_Btn_Music = objs[++index] as Button;
        m_USld_Music = objs[++index] as Slider;
        m_USld_music = objs[++index] as Slider;
        m_USld_Sound = objs[++index] as Slider;
        m_Btn_Eeffect = objs[++index] as Button;
        m_USld_Eeffect = objs[++index] as Slider;
        m_Btn_ShieldPlayer = objs[++index] as Button;
        m_USld_ShieldPlayer = objs[++index] as Slider;
        m_USld_BattleEffect = objs[++index] as Slider;
        m_Btn_VSync = objs[++index] as Button;
        m_USld_ShieldVSync = objs[++index] as Slider;
        m_USld_Brightness = objs[++index] as Slider;
        m_UTog_NameClose = objs[++index] as Toggle;
        m_UTog_NameOrdinary = objs[++index] as Toggle;
        m_UTog_NameDetailed = objs[++index] as Toggle;
        m_USld_SpecialLeft = objs[++index] as Slider;
        m_Txt_ScreenLeft = objs[++index] as TextMeshProUGUI;
        m_USld_SpecialRight = objs[++index] as Slider;
        m_Txt_ScreenRight = objs[++index] as TextMeshProUGUI;
        m_UTog_CameraNomal = objs[++index] as Toggle;
        m_UTog_CameraLow = objs[++index] as Toggle;
        m_UTog_CameraHigh = objs[++index] as Toggle;
        m_USld_Camera = objs[++index] as Slider;
        m_Txt_Camera = objs[++index] as TextMeshProUGUI;
        m_Obj_Other = objs[++index] as GameObject;
        m_Drd_Resolution = objs[++index] as TMP_CustomDropdown;
        m_Obj_BattleTab = objs[++index] as GameObject;
        m_Btn_BattleLock = objs[++index] as Button;
        m_USld_BattleLock = objs[++index] as Slider;
        m_Btn_BattleInjury = objs[++index] as Button;
        m_USld_BattleInjury = objs[++index] as Slider;
        m_Btn_autofight_steal = objs[++index] as Button;
        m_USld_CaptePet = objs[++index] as Slider;
        m_Btn_autofight_boss = objs[++index] as Button;
        m_USld_Boss = objs[++index] as Slider;
        m_Btn_noBattleCard = objs[++index] as Button;
        m_USld_NoBattleCard = objs[++index] as Slider;
        m_UTog_Togther = objs[++index] as Toggle;
        m_UTog_Random = objs[++index] as Toggle;
        m_Btn_LogOut = objs[++index] as CustomButton;
        m_Btn_BackRegistration = objs[++index] as CustomButton;
        m_Btn_LockScreeen = objs[++index] as CustomButton;
        m_Btn_Notice = objs[++index] as CustomButton;
        m_Currency = new Com_Currency();
        m_Currency.InitGeneralObjects(objs[++index] as ExportUI);
        m_Com_Mulit = new Com_Mulit();
        m_Com_Mulit.InitGeneralObjects(objs[++index] as ExportUI);
        m_Txt_Title = objs[++index] as TextMeshProUGUI;
    }
    /// <summary>
    /// Releases every reference taken by InitGeneralObjects. The composite parts are cleared before
    /// they are dropped, so this must only run after InitGeneralObjects; otherwise the
    /// ClearGeneralObjects calls on them would hit null.
    /// </summary>
    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Background = null;
        m_Btn_Close = null;
        m_Obj_TabList = null;
        m_Tog_Tab_1 = null;
        m_Tog_Tab_2 = null;
        m_Tog_Tab_3 = null;
        m_Tog_Tab_4 = null;
        m_Tog_Tab_5 = null;
        m_Obj_Default = null;
        m_UTog_System = null;
        m_UTog_Battle = null;
        m_Com_PlayerHead.ClearGeneralObjects();
        m_Com_PlayerHead = null;
        m_Txt_Server = null;
        m_Btn_RepareBattle = null;
        m_URollv_SystemSetting = null;
        m_Btn_Party = null;
        m_USld_Party = null;
        m_Btn_Trade = null;
        m_USld_Trade = null;
        m_Btn_Duel = null;
        m_USld_Duel = null;
        m_Btn_Friend = null;
        m_USld_Friend = null;
        m_Btn_AutoConnect = null;
        m_USld_AutoConnect = null;
        m_Btn_ShieldStall = null;
        m_USld_ShieldStall = null;
        m_Btn_StallHaveSee = null;
        m_USld_StallHaveSee = null;
        m_Btn_OnKeyStall = null;
        m_USld_OnKeyStall = null;
        m_Btn_ShieldPet = null;
        m_USld_ShieldPet = null;
        m_Btn_Music = null;
        m_USld_Music = null;
        m_USld_music = null;
        m_USld_Sound = null;
        m_Btn_Eeffect = null;
        m_USld_Eeffect = null;
        m_Btn_ShieldPlayer = null;
        m_USld_ShieldPlayer = null;
        m_USld_BattleEffect = null;
        m_Btn_VSync = null;
        m_USld_ShieldVSync = null;
        m_USld_Brightness = null;
        m_UTog_NameClose = null;
        m_UTog_NameOrdinary = null;
        m_UTog_NameDetailed = null;
        m_USld_SpecialLeft = null;
        m_Txt_ScreenLeft = null;
        m_USld_SpecialRight = null;
        m_Txt_ScreenRight = null;
        m_UTog_CameraNomal = null;
        m_UTog_CameraLow = null;
        m_UTog_CameraHigh = null;
        m_USld_Camera = null;
        m_Txt_Camera = null;
        m_Obj_Other = null;
        m_Drd_Resolution = null;
        m_Obj_BattleTab = null;
        m_Btn_BattleLock = null;
        m_USld_BattleLock = null;
        m_Btn_BattleInjury = null;
        m_USld_BattleInjury = null;
        m_Btn_autofight_steal = null;
        m_USld_CaptePet = null;
        m_Btn_autofight_boss = null;
        m_USld_Boss = null;
        m_Btn_noBattleCard = null;
        m_USld_NoBattleCard = null;
        m_UTog_Togther = null;
        m_UTog_Random = null;
        m_Btn_LogOut = null;
        m_Btn_BackRegistration = null;
        m_Btn_LockScreeen = null;
        m_Btn_Notice = null;
        m_Currency.ClearGeneralObjects();
        m_Currency = null;
        m_Com_Mulit.ClearGeneralObjects();
        m_Com_Mulit = null;
        m_Txt_Title = null;

    }

    #endregion

    /// <summary>
    /// The 14 on/off sliders, kept in the same order as switchBtns and fs, so position i in all
    /// three lists refers to one setting.
    /// </summary>
    private List<Slider> m_SwitchSlider;
    /// <summary>
    /// Name display mode toggles; the position in this list is the value stored in
    /// displayNameSwitch (0, 1 or 2).
    /// </summary>
    private List<Toggle> m_NameToggle;
    /// <summary>
    /// Battle mode toggles: position 0 clears PROTO_CHAR_FS_BATTLERANDOM and position 1 sets it.
    /// </summary>
    private List<Toggle> m_BattleToggle;
    /// <summary>
    /// Camera toggles; the position is the type passed to SetCamera.
    /// </summary>
    private List<Toggle> m_CameraSizeToggle;
    /// <summary>
    /// Set by setData just before it moves a slider in code, so that the slider listener skips its
    /// local apply and server send for that one change.
    /// </summary>
    private bool changeFlag;
    /// <summary>
    /// Uid of the character being edited. It is static so the static setSystem can check it; while
    /// it names a character other than the main player, setSystem changes nothing locally.
    /// </summary>
    private static string m_Uid;
    /// <summary>
    /// Working copy of the edited character's flag word; the switch and battle-mode listeners
    /// change bits here and send the whole value.
    /// </summary>
    private PROTO_CHAR_FS playerfs;
    /// <summary>
    /// Buttons that flip the matching m_SwitchSlider entry; their order matches that list.
    /// </summary>
    private Button[] switchBtns;

    public SystemSettingPanel() : base((Moli.EUILayer)2, (Moli.EUIRepelType)60, (Moli.EUIRepelType)62, 0) {
        customRepelGroupId = 511;
    }
    /// <summary>
    /// Stores the uid before opening, so every listener and setSystem see the character that is
    /// being edited.
    /// </summary>
    public void Open(string uid)
    {
        m_Uid = uid;
        base.Open();
    }
    protected override void OnShow()
    {
        // Sets the panel title.
        m_Txt_Title.text = "设 置";

        // Keeps the sliders in step when the server changes the flags; OnDestroy removes both
        // handlers again.
        PlayerDataHolder.OnFsChanged += setData;
        PlayerDataHolder.OnPlayerDataChanged += UpPlayerData;

        m_SwitchSlider = new List<Slider>();
        m_NameToggle = new List<Toggle>();
        m_CameraSizeToggle = new List<Toggle>();
        m_BattleToggle = new List<Toggle>();

        // Values are loaded before the listeners are attached further down, so filling in the
        // panel does not write the INI file or apply anything.
        m_USld_Sound.value = GameConfig.systemConfig.SEVolume;
        m_USld_music.value = GameConfig.systemConfig.BGMVolume;
        m_USld_SpecialLeft.value = GameConfig.systemConfig.specialScreenLeft;
        m_USld_SpecialRight.value = GameConfig.systemConfig.specialScreenRight;
        m_Txt_ScreenLeft.text = GameConfig.systemConfig.specialScreenLeft.ToString();
        m_Txt_ScreenRight.text = GameConfig.systemConfig.specialScreenRight.ToString();
        m_USld_Brightness.value = GameConfig.systemConfig.brightness;

        // vSync is stored in PlayerPrefs as a string; if the key is missing or does not parse, the
        // slider falls back to 0.
        m_USld_ShieldVSync.value = PlayerPrefs.GetString("vSyncCount", "0").ToInt(0);

        m_Btn_Close.onClick.AddListener(Close);
        m_Btn_Background.onClick.AddListener(Close);

        m_UTog_System.onValueChanged.AddListener(OnSystemToggleChanged);

        m_UTog_Battle.onValueChanged.AddListener(OnBattleToggleChanged);

        // Sound and music volumes are kept as whole steps in the config, and AudioManager gets ten
        // times that value: a slider at 7 stores 7 and sets the volume to 70. Each change rewrites
        // the INI file at once.
        m_USld_Sound.onValueChanged.AddListener((float value) => {
            GameConfig.systemConfig.SEVolume = (int)value;
            AudioManager.SEVolume = (int)value * 10;
            GameConfig.systemConfig.WriteInINIFile();
        });
        m_USld_music.onValueChanged.AddListener((float value) => {
            GameConfig.systemConfig.BGMVolume = (int)value;
            AudioManager.BGMVolume = (int)value * 10;
            GameConfig.systemConfig.WriteInINIFile();
        });
        m_USld_Brightness.onValueChanged.AddListener((float value) => {
            GameConfig.systemConfig.brightness = (int)value;
            GameConfig.systemConfig.WriteInINIFile();
        });

        m_USld_SpecialLeft.onValueChanged.AddListener(OnSpecialLeftChanged);

        m_USld_SpecialRight.onValueChanged.AddListener(OnSpecialRightChanged);

        m_CameraSizeToggle.Add(m_UTog_CameraNomal);
        m_CameraSizeToggle.Add(m_UTog_CameraLow);
        m_CameraSizeToggle.Add(m_UTog_CameraHigh);

        // `type` copies the loop variable so that each lambda keeps its own position; only the
        // toggle that turns on applies its camera setting.
        for (int i = 0; i < m_CameraSizeToggle.Count; i++)
        {
            int type = i;
            m_CameraSizeToggle[i].onValueChanged.AddListener((bool ison) => {
                if (ison)
                {
                    SetCamera(type);
                }
            });
        }
        // Marks the toggle that matches the current pixels-per-unit value without notifying, so
        // opening the panel does not reset the camera.
        NowCamera();

        m_USld_Camera.onValueChanged.AddListener(OnCameraSliderChanged);

        // SetValueWithoutNotify keeps the camera from being set back to its own value on open; the
        // label shows the same number.
        m_USld_Camera.SetValueWithoutNotify(MonoSingleton<CameraManager>.instance.CurPPU);
        m_Txt_Camera.text = MonoSingleton<CameraManager>.instance.CurPPU.ToString();

        m_Btn_RepareBattle.onClick.AddListener(OnClickRepareBattle);

        // Flips vSync between 0 and 1 using the slider as the current state. It applies the value
        // to QualitySettings, stores it as the string PlayerPrefs key that OnShow reads back, and
        // shows a tip. No listener is attached to m_USld_ShieldVSync, so setting its value here
        // has no other effect.
        m_Btn_VSync.onClick.AddListener(() => {
            int setInt;
            if (m_USld_ShieldVSync.value == 1)
            {
                setInt = 0;
            }
            else
            {
                setInt = 1;
            }
            m_USld_ShieldVSync.value = setInt;
            QualitySettings.vSyncCount = setInt;
            PlayerPrefs.SetString("vSyncCount", setInt.ToString());

            if (setInt == 1)
            {
                Manager<NotifyManager>.Instance.Tip("开启垂直同步");
            }
            else
            {
                Manager<NotifyManager>.Instance.Tip("关闭垂直同步");
            }
        });

        // Order must match m_SwitchSlider and fs, because each button flips the slider at the same
        // index and the slider writes flag fs[index].
        switchBtns = new Button[] { m_Btn_Party, m_Btn_Duel, m_Btn_Friend, m_Btn_Trade, m_Btn_BattleInjury, m_Btn_ShieldStall, m_Btn_StallHaveSee, m_Btn_ShieldPlayer, m_Btn_Music, m_Btn_Eeffect, m_Btn_noBattleCard, m_Btn_BattleLock, m_Btn_OnKeyStall, m_Btn_ShieldPet };

        m_SwitchSlider.Add(m_USld_Party);
        m_SwitchSlider.Add(m_USld_Duel);
        m_SwitchSlider.Add(m_USld_Friend);
        m_SwitchSlider.Add(m_USld_Trade);
        m_SwitchSlider.Add(m_USld_BattleInjury);
        m_SwitchSlider.Add(m_USld_ShieldStall);
        m_SwitchSlider.Add(m_USld_StallHaveSee);
        m_SwitchSlider.Add(m_USld_ShieldPlayer);
        m_SwitchSlider.Add(m_USld_Music);
        m_SwitchSlider.Add(m_USld_Eeffect);
        m_SwitchSlider.Add(m_USld_NoBattleCard);
        m_SwitchSlider.Add(m_USld_BattleLock);
        m_SwitchSlider.Add(m_USld_OnKeyStall);
        m_SwitchSlider.Add(m_USld_ShieldPet);

        // A button only flips its slider between 0 and 1; the change then fires that slider's
        // onValueChanged listener, which does the real work.
        for (int i = 0; i < switchBtns.Length; i++)
        {
            int index = i;
            switchBtns[index].onClick.AddListener(() =>
            {
                m_SwitchSlider[index].value = m_SwitchSlider[index].value == 1 ? 0 : 1;
            });
        }

        // Sets the starting positions from playerfs before the listener is attached, so the first
        // sync sends nothing. Each listener then handles a user change. It sets or clears bit
        // fs[index]: for example, moving the Duel slider (index 1) to 1 ORs in PROTO_CHAR_FS_DUEL.
        // It applies the change locally with a tip, saves the INI file and sends the whole flag
        // word as an int. When changeFlag is set, it clears the flag and stops, so a sync from
        // setData is not sent back to the server.
        for (int i = 0; i < m_SwitchSlider.Count; i++)
        {
            int index = i;
            if (playerfs.HasFlag(fs[i]))
            {
                m_SwitchSlider[i].value = 1;
            }
            else
            {
                m_SwitchSlider[i].value = 0;
            }
            m_SwitchSlider[i].onValueChanged.AddListener((float value) => {
                if (changeFlag)
                {
                    changeFlag = false;
                    return;
                }

                if (value == 1)
                {
                    playerfs |= fs[index];
                }
                else
                {
                    playerfs &= ~fs[index];
                }

                setSystem(playerfs, index);
                GameConfig.systemConfig.WriteInINIFile();

                Manager<RoleManager>.Instance.SendConfig((int)playerfs, m_Uid);
            });
        }

        m_NameToggle.Add(m_UTog_NameClose);
        m_NameToggle.Add(m_UTog_NameOrdinary);
        m_NameToggle.Add(m_UTog_NameDetailed);

        // The saved displayNameSwitch value selects its toggle before listeners exist. Afterwards,
        // turning a toggle on stores its position, broadcasts it through SetNameOption and saves
        // it.
        for (int i = 0; i < m_NameToggle.Count; i++)
        {
            int index = i;
            if (GameConfig.systemConfig.displayNameSwitch == index)
            {
                m_NameToggle[i].isOn = true;
            }
            m_NameToggle[i].onValueChanged.AddListener((bool ison) => {
                if (ison)
                {
                    GameConfig.systemConfig.displayNameSwitch = index;
                    SetNameOption(GameConfig.systemConfig.displayNameSwitch);
                    GameConfig.systemConfig.WriteInINIFile();
                }

            });
        }

        m_BattleToggle.Add(m_UTog_Togther);
        m_BattleToggle.Add(m_UTog_Random);
        // Only the toggle being turned on acts. It sets or clears the random-battle bit in
        // playerfs and sends the updated word for m_Uid; this does not go through setSystem and
        // does not write the INI file.
        for (int i = 0; i < m_BattleToggle.Count; i++)
        {
            int index = i;
            m_BattleToggle[i].onValueChanged.AddListener((bool ison) => {
                if (ison)
                {
                    if (index == 1)
                    {
                        playerfs |= PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLERANDOM;
                    }
                    else
                    {
                        playerfs &= (~PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLERANDOM);
                    }

                    Manager<RoleManager>.Instance.SendConfig((int)playerfs, m_Uid);
                }

            });
        }


        // The first run writes a default of 0, so the key exists from then on. A stored 1 turns on
        // BattleManager.LevelOnePetStop, and the slider is set before its listener is attached.
        int StopLevelOne;
        if (!PlayerPrefs.HasKey("StopLevelOne"))
        {
            PlayerPrefs.SetInt("StopLevelOne", 0);
        }
        StopLevelOne = PlayerPrefs.GetInt("StopLevelOne");
        Manager<BattleManager>.Instance.LevelOnePetStop = StopLevelOne == 1;
        m_USld_CaptePet.value = Manager<BattleManager>.Instance.LevelOnePetStop ? 1 : 0;
        // Keeps PlayerPrefs and BattleManager in step with the slider: a value of 1 stores 1 and
        // sets the flag to true, any other value stores 0 and sets it to false.
        m_USld_CaptePet.onValueChanged.AddListener(new UnityAction<float>((float value) => {
            if (value == 1)
            {
                PlayerPrefs.SetInt("StopLevelOne", 1);
            }
            else
            {
                PlayerPrefs.SetInt("StopLevelOne", 0);
            }
            Manager<BattleManager>.Instance.LevelOnePetStop = value == 1 ? true : false;
        }));
        m_Btn_autofight_steal.onClick.AddListener(() =>
        {
            m_USld_CaptePet.value = (m_USld_CaptePet.value == 1) ? 0 : 1;
        });

        // Same pattern as the pet setting above, using the StopFightBoss key and
        // BattleManager.BossFightStop.
        int StopFightBoss;
        if (!PlayerPrefs.HasKey("StopFightBoss"))
        {
            PlayerPrefs.SetInt("StopFightBoss", 0);
        }
        StopFightBoss = PlayerPrefs.GetInt("StopFightBoss");
        Manager<BattleManager>.Instance.BossFightStop = StopFightBoss == 1;
        m_USld_Boss.value = Manager<BattleManager>.Instance.BossFightStop ? 1 : 0;
        m_USld_Boss.onValueChanged.AddListener(new UnityAction<float>((float value) => {
            if (value == 1)
            {
                PlayerPrefs.SetInt("StopFightBoss", 1);
            }
            else
            {
                PlayerPrefs.SetInt("StopFightBoss", 0);
            }
            Manager<BattleManager>.Instance.BossFightStop = value == 1 ? true : false;
        }));
        m_Btn_autofight_boss.onClick.AddListener(() =>
        {
            m_USld_Boss.value = (m_USld_Boss.value == 1) ? 0 : 1;
        });

        // The auto-reconnect switch is stored only in GameConfig.systemConfig and saved to the INI
        // file at once; it does not touch the flag word.
        m_Btn_AutoConnect.onClick.AddListener(() =>
        {
            m_USld_AutoConnect.value = (m_USld_AutoConnect.value == 1) ? 0 : 1;
        });
        m_USld_AutoConnect.value =  GameConfig.systemConfig.autoReconnect ? 1 : 0;
        m_USld_AutoConnect.onValueChanged.AddListener(new UnityAction<float> 
            ((float value) => {
                GameConfig.systemConfig.autoReconnect = value == 1 ? true : false;
                GameConfig.systemConfig.WriteInINIFile();
            }));

        m_Drd_Resolution.Rotation_Z = -90;
        // Builds one option per entry in PIXELS_PERFECT_RESOLUTIONS, where each entry is a {width,
        // height} pair, so an option's index is also its index in that table.
        var options = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < GlobalDefine.PIXELS_PERFECT_RESOLUTIONS.Length; i++)
        {
            int[] resolution = GlobalDefine.PIXELS_PERFECT_RESOLUTIONS[i];
            options.Add(new TMP_Dropdown.OptionData($"分辨率 {resolution[0]},{resolution[1]}"));
        }
        m_Drd_Resolution.options = options;
        // The listener is attached before the current resolution is selected. If several entries
        // match the screen size, the last one wins; if none match, the dropdown keeps its default
        // value.
        m_Drd_Resolution.onValueChanged.AddListener(ResolutionCallback);
        for (int i = 0; i < GlobalDefine.PIXELS_PERFECT_RESOLUTIONS.Length; i++)
        {
            if (GlobalDefine.PIXELS_PERFECT_RESOLUTIONS[i][0] == AppManager.ScreenWidth && GlobalDefine.PIXELS_PERFECT_RESOLUTIONS[i][1] == AppManager.ScreenHeight)
            {
                m_Drd_Resolution.value = i;
            }
        }

        m_Obj_Other.gameObject.SetActive(true);

        m_Btn_LogOut.onClick.AddListener(OnClickLogOutCallback);
        m_Btn_BackRegistration.onClick.AddListener(OnClickBackRegistrationCallback);
        m_Btn_LockScreeen.onClick.AddListener(OnClickLockScreeenCallback);
        m_Btn_Notice.onClick.AddListener(OnClickNoticeCallback);

        NeedUpdate = true;
        // Hands OnChangeUid to Com_Mulit as the callback for switching which character is being
        // edited.
        m_Com_Mulit.Init(OnChangeUid);
    }

    /// <summary>
    /// Switches the panel to another character. It reloads playerfs from that character's etcFlag,
    /// and setData syncs the sliders without sending anything back. It points the currency display
    /// at the uid, selects the battle mode toggle without notifying so no SendConfig goes out, and
    /// then refreshes the header.
    /// </summary>
    private void OnChangeUid(string uid)
    {
        m_Uid = uid;
        var player = PlayerDataHolder.GetPlayerFromUid(uid);
        playerfs = player.etcFlag;
        setData(uid);
        m_Currency.SetUid(uid);
        if (playerfs.HasFlag(PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLERANDOM))
        {
            m_BattleToggle[1].SetIsOnWithoutNotify(true);
        }
        else
        {
            m_BattleToggle[0].SetIsOnWithoutNotify(true);
        }

        SetsServerAndHead();
    }

    /// <summary>
    /// Unsubscribes from the static PlayerDataHolder events so that a destroyed panel is not called
    /// later, and drops the lists built in OnShow.
    /// </summary>
    protected override void OnDestroy()
    {
        PlayerDataHolder.OnFsChanged -= setData;
        PlayerDataHolder.OnPlayerDataChanged -= UpPlayerData;

        m_SwitchSlider.Clear();
        m_SwitchSlider = null;
        m_NameToggle.Clear();
        m_NameToggle = null;
        m_CameraSizeToggle.Clear();
        m_CameraSizeToggle = null;
    }

    /// <summary>
    /// Asks for confirmation before logging out. ignoreAutoReconnect is set first so that the
    /// disconnect which follows does not start a reconnect. While connected it sends a logout
    /// request and plays a sound effect; otherwise it closes the client with the relogin reason.
    /// </summary>
    private void OnClickLogOutCallback()
    {
        
        Manager<NotifyManager>.Instance.ShowMessageBox("您确定是否现在要进行<color=#ff5a00>[登出游戏]</color>操作\n例如迷宫地图和特殊地图登出游戏\n会导致游戏人物回到登入点<color=#038900>特别注意哦！</color>", txt_confirm: "登 出", callbackConfirm: () => {
            GameConfig.ignoreAutoReconnect = true;
            if (NetworkManager.Client.isConnected)
            {
                Manager<LoginManager>.Instance.SendLogout();
                Singleton<AudioUtil>.Instance.PlaySE(206);
            }
            else
            {
                NetworkManager.Client.Close(CloseReason.ENUM_CLOSE_REASON_RELOGIN);
            }
            
        });
    }

    /// <summary>
    /// Opens the security code panel for the character being edited, passing type 1.
    /// </summary>
    private void OnClickBackRegistrationCallback()
    {
        UIManager.GetUIPanel<SecurityCodePanel>().Open(m_Uid, type: 1);
    }

    private void OnClickLockScreeenCallback()
    {
        UIManager.GetUIPanel<ScreenLocker>().Open();
    }

    private void OnClickNoticeCallback()
    {
        Manager<LoginManager>.Instance.OpenNoticePanel();
    }

    /// <summary>
    /// Fills the header with the edited character's head and name, and shows the server as
    /// "group-server". The names come from the server list, indexed by LoginManager's current group
    /// and server indices.
    /// </summary>
    private void SetsServerAndHead()
    {
        var player = PlayerDataHolder.GetPlayerFromUid(m_Uid);

        m_Com_PlayerHead.SetData(player);
        m_Com_PlayerHead.m_Txt_Name.text = player.name;

        var group = DataCenterHotfix.serverList.ListServer[Manager<LoginManager>.Instance.GroupIndex];
        var server = group.Servers[Manager<LoginManager>.Instance.ServerIndex];
        m_Txt_Server.text = group.GroupName + "-" + server.name;
    }

    protected override void Update()
    {
        base.Update();

    }

    /// <summary>
    /// Flag for each switch position, in the same order as m_SwitchSlider and switchBtns; setSystem
    /// uses the same index to pick the local effect.
    /// </summary>
    private static PROTO_CHAR_FS[] fs = new PROTO_CHAR_FS[] { PROTO_CHAR_FS.PROTO_CHAR_FS_PARTY,PROTO_CHAR_FS.PROTO_CHAR_FS_DUEL,PROTO_CHAR_FS.PROTO_CHAR_FS_TRADECARD,PROTO_CHAR_FS.PROTO_CHAR_FS_TRADEITEM, 
        PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLE_INJURY, PROTO_CHAR_FS.PROTO_CHAR_FS_SHIELDSTREET, PROTO_CHAR_FS.PROTO_CHAR_FS_LOOKEDSTREET, PROTO_CHAR_FS.PROTO_CHAR_FS_SHIELDPLAYER,
        PROTO_CHAR_FS.PROTO_CHAR_FS_MUSIC,PROTO_CHAR_FS.PROTO_CHAR_FS_EFFECT,PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLE_CARD, PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLELOCK, PROTO_CHAR_FS.PROTO_CHAR_FS_STALL_ONE,PROTO_CHAR_FS.PROTO_CHAR_FS_SHIELDPET};

    /// <summary>
    /// One shared message object that is reused for every setting broadcast; sender and body are
    /// set again before each Publish.
    /// </summary>
    private static SettingChangeMessage m_SettingChangeMsg = new SettingChangeMessage();

    /// <summary>
    /// Publishes the name display mode under the sender "DisplayNameSwitch". Any value outside 0 to
    /// 2 is replaced by 2: for example, 1 stays 1, while -1 and 5 both become 2.
    /// </summary>
    public static void SetNameOption(int selectIndex)
    {
        m_SettingChangeMsg.body = selectIndex >= 0 && selectIndex <= 2 ? selectIndex : 2;
        m_SettingChangeMsg.sender = "DisplayNameSwitch";
        MessageBroker.Default.Publish(m_SettingChangeMsg);
    }

    /// <summary>
    /// Applies the stored settings without showing the panel. Every flag of the main player is
    /// applied with tips off, the volumes are scaled by ten, and the name mode and notch offsets
    /// are pushed out from the config.
    /// </summary>
    public static void initSystem()
    {
        for (int i = 0; i < fs.Length; i++)
        {
            setSystem(PlayerDataHolder.GetPlayerFromUid(PlayerDataHolder.MainPlayerUid).etcFlag, i, false);
        }
        AudioManager.SEVolume = GameConfig.systemConfig.SEVolume * 10;
        AudioManager.BGMVolume = GameConfig.systemConfig.BGMVolume * 10;
        SetNameOption(GameConfig.systemConfig.displayNameSwitch);
        AppManager.SetNotchOffsetTop(GameConfig.systemConfig.specialScreenLeft);
        AppManager.SetNotchOffsetBottom(GameConfig.systemConfig.specialScreenRight);
    }

    /// <summary>
    /// Applies one flag position to local state, and shows an on or off tip when tipFlag is true.
    /// It returns at once when m_Uid names a character other than the main player, so edits to
    /// another character only reach the server. The index must be a position in fs, and position 10
    /// has no local effect.
    /// </summary>
    public static void setSystem(PROTO_CHAR_FS playerFS, int index,bool tipFlag = true)
    {

        if (!string.IsNullOrEmpty(m_Uid) && m_Uid != PlayerDataHolder.MainPlayerUid)
        {
            return;
        }

        switch (index)
        {
            case 0:
                // Positions 0 to 3 mirror their bit into the matching GameConfig.systemConfig
                // switch.
                GameConfig.systemConfig.partySwitch = playerFS.HasFlag(fs[index]);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启组队" : "关闭组队");
                }
                break;
            case 1:
                GameConfig.systemConfig.pkSwitch = playerFS.HasFlag(fs[index]);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启决斗" : "关闭决斗");
                }
                break;
            case 2:
                GameConfig.systemConfig.nameCardSwitch = playerFS.HasFlag(fs[index]);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启交友" : "关闭好友");
                }
                break;
            case 3:
                GameConfig.systemConfig.tradeSwitch = playerFS.HasFlag(fs[index]);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启交易" : "关闭交易");
                }
                break;
            // Positions 4 to 7 only show a tip; they change no local state.
            case 4:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启受伤停战" : "关闭受伤停战");
                }
                break;
            case 5:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "屏蔽摊位" : "显示摊位");
                }
                break;
            case 6:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启摊位已阅" : "关闭摊位已阅");
                }
                break;
            case 7:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "屏蔽其它玩家" : "显示其它玩家");
                }
                break;
            case 8:
                // The sound flag is the reverse of mute. muteMusic is stored as 1 when sound is on
                // and as 0 when it is off.
                AudioManager.mute = !playerFS.HasFlag(fs[index]);
                GameConfig.systemConfig.audioSwitch = playerFS.HasFlag(fs[index]);
                PlayerPrefs.SetInt("muteMusic", AudioManager.mute ? 0 : 1);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启声音" : "关闭声音");
                }
                break;
            case 9:
                GameConfig.systemConfig.effectSwitch = playerFS.HasFlag(fs[index]);
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启特效" : "关闭特效");
                }
                // Besides the config switch, the effects setting is broadcast as 1 or 0 under the
                // sender "EffectSwitch".
                m_SettingChangeMsg.sender = "EffectSwitch";
                m_SettingChangeMsg.body = GameConfig.systemConfig.effectSwitch ? 1 : 0;
                MessageBroker.Default.Publish(m_SettingChangeMsg);
                break;
            case 11:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启战斗注视" : "关闭战斗注视");
                }
                // BattleLook is stored the other way round from the flag: 0 when the flag is set,
                // 1 when it is clear.
                PlayerPrefs.SetInt("BattleLook", playerFS.HasFlag(fs[index]) ? 0 : 1);
                break;
            case 12:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "开启一键看摊" : "关闭一键看摊");
                }
                break;
            case 13:
                if (tipFlag)
                {
                    Manager<NotifyManager>.Instance.Tip(playerFS.HasFlag(fs[index]) ? "隐藏宠物" : "显示宠物");
                }
                break;
            case 10:
                break;
        }

    }

    /// <summary>
    /// Reloads playerfs from the edited character's flags and syncs the sliders with it. A slider is
    /// touched only when its value differs, so each changeFlag set is consumed by exactly one
    /// listener call.
    /// </summary>
    private void setData(string uid)
    {
        if (uid != m_Uid)
        {
            return;
        }
        playerfs = PlayerDataHolder.GetPlayerFromUid(uid).etcFlag;

        // Syncs the sliders from the flag word. The slider listener then sees changeFlag and
        // returns early, so this sync sends nothing back.
        for (int i = 0; i < m_SwitchSlider.Count; i++)
        {
            if (playerfs.HasFlag(fs[i]))
            {
                if (m_SwitchSlider[i].value == 0)
                {
                    changeFlag = true;
                    m_SwitchSlider[i].value = 1;
                }
            }
            else
            {
                if (m_SwitchSlider[i].value == 1)
                {
                    changeFlag = true;
                    m_SwitchSlider[i].value = 0;
                }
            }
        }
    }

    private void UpPlayerData(string uid)
    {
        if (uid != m_Uid)
        {
            return;
        }

        var player = PlayerDataHolder.GetPlayerFromUid(uid);
    }

    /// <summary>
    /// Shows or hides the system settings scroll view with the tab state.
    /// </summary>
    public void OnSystemTabChanged(bool isOn)
    {
        m_URollv_SystemSetting?.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Shows or hides the battle settings tab with the tab state.
    /// </summary>
    public void OnBattleTabChanged(bool isOn)
    {
        m_Obj_BattleTab?.SetActive(isOn);
    }

    /// <summary>
    /// Looks up the {width, height} pair at the chosen option's index and applies it through
    /// AppManager.
    /// </summary>
    private void ResolutionCallback(int index)
    {
        int width = GlobalDefine.PIXELS_PERFECT_RESOLUTIONS[index][0];
        int height = GlobalDefine.PIXELS_PERFECT_RESOLUTIONS[index][1];
        AppManager.SetResolution(width, height, true);
    }

    /// <summary>
    /// Stops with a tip when no battle repairs are left (repairBattle is zero or below). Otherwise
    /// it asks for confirmation before requesting the repair.
    /// </summary>
    private void OnClickRepareBattle()
    {
        if (PlayerDataHolder.playerData.repairBattle <= 0)
        {
            Manager<NotifyManager>.Instance.Tip("今日修复战斗次数已达上限");
            return;
        }
        else
        {
            Manager<NotifyManager>.Instance.ShowMessageBox("您确定要修复战斗吗？", callbackConfirm: () =>
            {
                Manager<BattleRelpayManager>.Instance.RepareBattle();
            });
        }
    }

    /// <summary>
    /// Maps a camera toggle position to a pixels-per-unit value: 0 gives 137, 1 gives 150 and 2
    /// gives 125. Any other type keeps the default of 137.
    /// </summary>
    private void SetCamera(int type)
    {
        int ppu = 137;
        switch (type)
        {
            case 0:
                ppu = 137;
                break;
            case 1:
                ppu = 150;
                break;
            case 2:
                ppu = 125;
                break;
        }
        MonoSingleton<CameraManager>.instance.SetMainCameraPPU(ppu);
    }

    /// <summary>
    /// Reverse of SetCamera: 125 selects position 2, 150 selects position 1, and any other value,
    /// including a custom slider value, selects position 0. The toggle is set without notifying, so
    /// the camera stays as it is.
    /// </summary>
    private void NowCamera()
    {
        int curPPU = MonoSingleton<CameraManager>.instance.CurPPU;
        int index;
        if (curPPU == 125)
        {
            index = 2;
        }
        else if(curPPU == 150)
        {
            index = 1;
        }
        else
        {
            index = 0;
        }

       m_CameraSizeToggle[index].SetIsOnWithoutNotify(true);
    }
    /// <summary>
    /// Only the toggle that turns on acts, which makes the two tabs show one view each.
    /// </summary>
    private void OnSystemToggleChanged(bool ison)
    {
        if (ison)
        {
            m_URollv_SystemSetting.gameObject.SetActive(true);
            m_Obj_BattleTab.SetActive(false);
        }
    }
    private void OnBattleToggleChanged(bool ison)
    {
        if (ison)
        {
            m_URollv_SystemSetting.gameObject.SetActive(false);
            m_Obj_BattleTab.SetActive(true);

            // Each time the battle tab is opened, the mode toggles are synced again from playerfs
            // without notifying, so a change made elsewhere shows up without being sent again.
            if (playerfs.HasFlag(PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLERANDOM))
            {
                m_BattleToggle[1].SetIsOnWithoutNotify(true);
            }
            else
            {
                m_BattleToggle[0].SetIsOnWithoutNotify(true);
            }
        }
    }
    /// <summary>
    /// The label and the config keep the truncated whole number, while AppManager receives the raw
    /// float. Each change rewrites the INI file.
    /// </summary>
    private void OnSpecialLeftChanged(float value)
    {
        int result = (int)value;
        m_Txt_ScreenLeft.text = result.ToString();
        GameConfig.systemConfig.specialScreenLeft = result;

        AppManager.SetNotchOffsetTop(value);
        GameConfig.systemConfig.WriteInINIFile();
    }
    /// <summary>
    /// Same as OnSpecialLeftChanged for the bottom offset.
    /// </summary>
    private void OnSpecialRightChanged(float value)
    {
        int result = (int)value;
        m_Txt_ScreenRight.text = result.ToString();
        GameConfig.systemConfig.specialScreenRight = result;

        AppManager.SetNotchOffsetBottom(value);
        GameConfig.systemConfig.WriteInINIFile();
    }
    /// <summary>
    /// Applies the slider as a whole pixels-per-unit value; the label shows the raw slider value.
    /// </summary>
    private void OnCameraSliderChanged(float value)
    {
        MonoSingleton<CameraManager>.instance.SetMainCameraPPU((int)value);
        m_Txt_Camera.text = value.ToString();
    }
    /// <summary>
    /// Same toggle-and-save logic as the vSync button lambda in OnShow.
    /// </summary>
    private void OnClickVSync()
    {
        int setInt;
        if (m_USld_ShieldVSync.value == 1)
        {
            setInt = 0;
        }
        else
        {
            setInt = 1;
        }
        m_USld_ShieldVSync.value = setInt;
        QualitySettings.vSyncCount = setInt;
        PlayerPrefs.SetString("vSyncCount", setInt.ToString());

        if (setInt == 1)
        {
            Manager<NotifyManager>.Instance.Tip("开启垂直同步");
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("关闭垂直同步");
        }
    }
    /// <summary>
    /// Flips the pet slider between 0 and 1; its listener then applies the change.
    /// </summary>
    private void OnClickCapturePet()
    {
        m_USld_CaptePet.value = (m_USld_CaptePet.value == 1) ? 0 : 1;
    }
    /// <summary>
    /// Flips the boss slider between 0 and 1; its listener then applies the change.
    /// </summary>
    private void OnClickBoss()
    {
        m_USld_Boss.value = (m_USld_Boss.value == 1) ? 0 : 1;
    }
    /// <summary>
    /// Flips the auto-reconnect slider between 0 and 1; its listener then saves the change.
    /// </summary>
    private void OnClickAutoConnect()
    {
        m_USld_AutoConnect.value = (m_USld_AutoConnect.value == 1) ? 0 : 1;
    }
}
