using UnityEngine;

/// <summary>The main camera, drawn pixel-perfect at CurPPU pixels per unit.</summary>
public class CameraManager : MonoSingleton<CameraManager>
{
    public int CurPPU { get; private set; } = 137;

    public void SetMainCameraPPU(int ppu)
    {
        CurPPU = ppu;
    }
}
