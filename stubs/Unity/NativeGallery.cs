// Stand-in for the NativeGallery plug-in: the device's photo gallery is the client's data folder, an
// album is a folder in it; the image is written as a PNG and the callback gets the result.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaSaveCallback(bool success, string path);

    public static void SaveImageToGallery(Texture2D image, string album, string filename, MediaSaveCallback callback = null)
    {
        string path = Path.Combine(Application.persistentDataPath, album, filename);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, image.EncodeToPNG());
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            callback?.Invoke(false, null);
            return;
        }
        callback?.Invoke(true, path);
    }
}
