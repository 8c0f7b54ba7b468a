using QRCoder;
using UnityEngine;

/// <summary>Encodes text as a QR code texture (dark modules black, the rest and the quiet zone white).</summary>
public class QRCodeTool
{
    public Texture2D NormalEncodeQRCode(string text, Vector2Int size)
    {
        using QRCodeData data = QRCodeGenerator.GenerateQrCode(text, QRCodeGenerator.ECCLevel.M);
        int modules = data.ModuleMatrix.Count;
        var pixels = new Color32[size.x * size.y];
        for (int y = 0; y < size.y; y++)
            for (int x = 0; x < size.x; x++)
            {
                // Texture rows run bottom up; the matrix runs top down.
                bool dark = data.ModuleMatrix[(size.y - 1 - y) * modules / size.y][x * modules / size.x];
                byte v = dark ? (byte)0 : (byte)255;
                pixels[y * size.x + x] = new Color32(v, v, v, 255);
            }
        var texture = new Texture2D(size.x, size.y);
        texture.SetPixels32(pixels);
        texture.Apply();
        return texture;
    }
}
