/*
 * Drives a map's background sprite and its weather particle objects, and keeps them with the main
 * camera. On each OnMapLoaded event where currentMapID is 0, the floor index picks a background
 * graphic and a particle type. Separately, the static ChangeEffect switches the rain, snow and
 * cloud objects through the last instance to run Awake. LateUpdate eases the background toward the
 * camera and snaps the particle parent onto it while either the floor switch or the ChangeEffect
 * switch is on.
 */
using UnityEngine;

public class MapEffectManager : MonoBehaviour
{
    /// <summary>
    /// The numbers match the effect codes 0, 1, 2, 3 and 8 that ChangeEffect takes.
    /// </summary>
    public enum ParticalEffectType
    {
        None = 0,       //没有
        Rainy = 1,      //下雨
        Snowy = 2,      //下雪
        RainSnow = 3,     //下雨下雪
        Cloudy = 8,       //阴天
    }
    [SerializeField] private SpriteRenderer m_SpriteRenderer;
    private Transform m_EffectTransform;

    [SerializeField] private Transform m_ParticalEffectParentTransform;
    [SerializeField] private GameObject m_SnowyEffect;       //雪
    [SerializeField] private GameObject m_CloudyEffect;       //阴天
    [SerializeField] private GameObject m_RainEffect; //雨

    private UnityEngine.Vector2Int m_PreviousPlayerLocation = UnityEngine.Vector2Int.zero;
    private UnityEngine.Vector2Int m_PlayerLocationOffset;
    private Transform m_MainCameraTrans;
	/// <summary>
	/// Set in Awake. With several instances, ChangeEffect uses the last one to wake, and it needs
	/// one to exist.
	/// </summary>
	private static MapEffectManager s_Instance;
    /// <summary>
    /// Turned on by ShowParticalEffect, while weatherEffectSwitch belongs to ChangeEffect. Either
    /// one keeps the particle parent following the camera.
    /// </summary>
    private bool mapEffectSwitch = false;

    private bool bottomEffectSwitch = false;
    private bool weatherEffectSwitch = false;

    void Awake()
    {
        m_EffectTransform = m_SpriteRenderer.transform;
        // Needs the CameraManager singleton and its MainCamera to exist when Awake runs.
        m_MainCameraTrans = MonoSingleton<CameraManager>.instance.MainCamera.transform;
		s_Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Subscribing in Start means map loads that finish before this component's Start are not
        // seen.
        MonoSingleton<MapManager>.instance.OnMapLoaded += Instance_OnMapLoaded;
    }

    private void Instance_OnMapLoaded(MapPoint obj)
    {
        // Only map id 0 updates effects here. The floor comes from the event's mapIndex.
        if (MonoSingleton<MapManager>.instance.currentMapID == 0)
        {
            int floorIndex = obj.mapIndex;

            // GetMapEffectGraphicsNo returns 0 for every floor, so the else branch runs and the
            // background is hidden.
            uint mapEffectGraphicsNo = GetMapEffectGraphicsNo(floorIndex);
            if (mapEffectGraphicsNo != 0)
            {
                bottomEffectSwitch = true;
                m_EffectTransform.gameObject.SetActive(true);
                ShowBackgroundEffect(mapEffectGraphicsNo);
                ShowParticalEffect(floorIndex);
            }
            else
            {
                ShowParticalEffect(floorIndex);
                bottomEffectSwitch = false;
                m_EffectTransform.gameObject.SetActive(false);
            }
        }
    }

    void LateUpdate()
    {
        if (bottomEffectSwitch)
        {
            SetMapBackgroundEffectPosition();
        }

        if (mapEffectSwitch || weatherEffectSwitch)
        {
            SetMapParticalEffectPosition();
        }
    }

    private void SetMapBackgroundEffectPosition()
    {
        // A factor of 0.5 moves halfway each frame: from x 0 toward a camera at x 10 it goes 5,
        // 7.5, 8.75. The y target is 0.8 of the camera's y, and z goes to 0 through the Vector2
        // conversion.
        m_EffectTransform.position = Vector3.Lerp(
            m_EffectTransform.position,
            new Vector2(m_MainCameraTrans.position.x, m_MainCameraTrans.position.y * 0.8f),
            0.5f);
    }

    /// <summary>
    /// 载入底部贴图
    /// </summary>
    /// <param name="graphicsNo"></param>
    public void ShowBackgroundEffect(uint graphicsNo)
    {
		ExternalAbManager.LoadSpriteAsync(m_SpriteRenderer, graphicsNo);
    }

    #region 播放的特效
    /// <summary>
    /// 根据地图楼层获取底部贴图资源ID
    /// </summary>
    /// <param name="floor"></param>
    /// <returns></returns>
    public uint GetMapEffectGraphicsNo(int floor)
    {
        uint result = 0;
        switch (floor)
        {
            case 0:
                {
                    result = 0;
                    break;
                }
        }

        return result;
    }

    public void ShowParticalEffect(int floor, bool forceSet = false, ParticalEffectType targetType = ParticalEffectType.None)
    {
        mapEffectSwitch = true;
        ParticalEffectType type = GetParticalEffectType(floor, forceSet, targetType);

        // Rainy and RainSnow have no case, so no object changes and mapEffectSwitch stays true.
        // The rain object is never touched here.
        switch (type)
        {
            case ParticalEffectType.Snowy:
                {
                    m_CloudyEffect.SetActive(false);
                    m_SnowyEffect.SetActive(true);
                    break;
                }
            case ParticalEffectType.Cloudy:
                {
                    m_CloudyEffect.SetActive(true);
                    m_SnowyEffect.SetActive(false);
                    break;
                }
            case ParticalEffectType.None:
                {
                    m_CloudyEffect.SetActive(false);
                    m_SnowyEffect.SetActive(false);
                    mapEffectSwitch = false;
                    break;
                }
        }
    }

    /// <summary>
    /// 设置粒子特效位移
    /// </summary>
    private void SetMapParticalEffectPosition()
    {
        // Snapped rather than eased, with z fixed at 0.
        m_ParticalEffectParentTransform.position = new Vector3(
            m_MainCameraTrans.position.x,
            m_MainCameraTrans.position.y,
            0);
    }

    #region 粒子特效
    /// <summary>
    /// 根据楼层获取地图粒子特效类型
    /// </summary>
    /// <param name="floor"></param>
    /// <returns></returns>
    private ParticalEffectType GetParticalEffectType(int floor, bool forceSet, ParticalEffectType targetType)
    {
        // forceSet skips the floor table and returns targetType as given.
        if (forceSet)
        {
            return targetType;
        }

        return GetParticalEffectType(floor);
    }

    /// <summary>
    /// 根据楼层获取地图粒子特效类型
    /// </summary>
    /// <param name="floor"></param>
    /// <returns></returns>
    private ParticalEffectType GetParticalEffectType(int floor)
    {
        ParticalEffectType type = ParticalEffectType.None;
        // Only the first six floors give Cloudy. Every other floor, including those with empty
        // cases, gives None.
        switch (floor)
        {
            case 30689:
            case 30691:
            case 30692:
            case 30693:
            case 30694:
            case 30695:
                {
                    type = ParticalEffectType.Cloudy;

                    break;
                }
            case 104:
                {

                    break;
                }
            case 5581:
                {

                    break;
                }
            case 7450:
            case 7451:
                {
                    break;
                }
            case 8255:
            case 8256:
            case 8257:
                {
                    break;
                }
            case 61000:
                {
                    break;
                }
            case 61100:
                {
                    break;
                }
            default:
                break;
        }

        return type;
    }

    #endregion
    #endregion

    #region 释放资源
    private void OnDestroy()
    {
    }
    #endregion

    public static void ChangeEffect(int effect, int level, string option)
    {
        // Set before the switch, so codes 4 to 7 and any unlisted code leave it on without
        // changing objects. Only 0 turns it off.
        s_Instance.weatherEffectSwitch = true;
        switch (effect)
        {
            case 0:
                {
                    // Following continues if mapEffectSwitch is still on.
                    s_Instance.weatherEffectSwitch = false;
                    s_Instance.m_RainEffect.SetActive(false);
                    s_Instance.m_SnowyEffect.SetActive(false);
                    s_Instance.m_CloudyEffect.SetActive(false);
                    break;
                }
            case 1:
                {
                    s_Instance.m_RainEffect.SetActive(true);
                    s_Instance.m_SnowyEffect.SetActive(false);
                    s_Instance.m_CloudyEffect.SetActive(false);
                    break;
                }
            case 2:
                {
                    s_Instance.m_RainEffect.SetActive(false);
                    s_Instance.m_SnowyEffect.SetActive(true);
                    s_Instance.m_CloudyEffect.SetActive(false);
                    break;
                }
            case 3:
                {
                    s_Instance.m_RainEffect.SetActive(true);
                    s_Instance.m_SnowyEffect.SetActive(true);
                    s_Instance.m_CloudyEffect.SetActive(false);
                    break;
                }
            case 4:
            case 5:
            case 6:
            case 7:
                {
                    break;
                }
            case 8:
                {
                    s_Instance.m_RainEffect.SetActive(false);
                    s_Instance.m_SnowyEffect.SetActive(false);
                    s_Instance.m_CloudyEffect.SetActive(true);
                    break;
                }
        }
    }
}
