using System;
using UnityEngine;

/// <summary>
/// The main camera: where it looks, its post effects, the event of a change of its size, and the pixels per
/// unit it is drawn at.
/// </summary>
public class CameraManager : MonoSingleton<CameraManager>
{
    public static event Action OnCameraSizeChanged;

    private float m_LastSize;

    public Camera MainCamera { get; private set; }
    public bool IsBlurOpen { get; set; }
    public bool PostEffectEnabled { get; private set; } = true;
    public int CurPPU { get; private set; } = 137;

    protected override void Awake()
    {
        base.Awake();
        MainCamera = GetComponent<Camera>();
        m_LastSize = MainCamera.orthographicSize;
    }

    private void LateUpdate()
    {
        if (m_LastSize == MainCamera.orthographicSize)
            return;
        m_LastSize = MainCamera.orthographicSize;
        OnCameraSizeChanged?.Invoke();
    }

    public void SetPostEffectEnabeld(bool enabled)
    {
        PostEffectEnabled = enabled;
    }

    /// <summary>Centres the camera on a world point; its depth stays.</summary>
    public void SetCameraPos(Vector3 position)
    {
        MainCamera.transform.position = new Vector3(position.x, position.y, MainCamera.transform.position.z);
    }

    /// <summary>The battle is shown around the world origin, without post effects.</summary>
    public void SetBattleCamera()
    {
        SetPostEffectEnabeld(false);
        SetCameraPos(Vector3.zero);
    }

    /// <summary>One world unit takes ppu screen pixels: the camera's half height follows.</summary>
    public void SetMainCameraPPU(int ppu)
    {
        CurPPU = ppu;
        MainCamera.orthographicSize = Screen.height / 2f / ppu;
    }
}
