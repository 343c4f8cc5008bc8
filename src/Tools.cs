/*
 * Static helpers for files, times, photos and messages.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// 工具类
/// </summary>
public static class Tools
{
    /// <summary>
    /// 最后一次从相册选中的图片路径，发送聊天图片时使用
    /// </summary>
    internal static string PhotoPath;

    /// <summary>
    /// 二进制序列化到文件
    /// </summary>
    public static void BinarySerilize(object obj, string path)
    {
        // FileMode.Create replaces any existing file at the path.
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            new BinaryFormatter().Serialize(fs, obj);
        }
    }

    /// <summary>
    /// 从文件二进制反序列化
    /// </summary>
    public static T BinaryDeSerilize<T>(string path)
    {
        // FileMode.Open throws if the file does not exist, and the cast throws if the stored
        // object is not a T.
        using (FileStream fs = new FileStream(path, FileMode.Open))
        {
            return (T)new BinaryFormatter().Deserialize(fs);
        }
    }

    /// <summary>
    /// Unix时间戳(秒)转本地时间
    /// </summary>
    public static DateTime StrToTime(string timeStamp)
    {
        // The timestamp is in seconds and must parse as a long: "60" is one minute after the Unix
        // epoch, shown in local time.
        return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timeStamp)).LocalDateTime;
    }

    /// <summary>
    /// Unix时间戳(毫秒)转本地时间字符串，为空时取当前时间
    /// </summary>
    public static string TimeMillToStrTime(string timeMill = null)
    {
        DateTime time = DateTime.Now;
        if (!string.IsNullOrEmpty(timeMill))
        {
            time = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(timeMill)).LocalDateTime;
        }
        // The time is formatted with 24-hour hours.
        return time.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// 从相册选一张图片，没有选择时返回null
    /// </summary>
    public static Texture2D TakeLeafletPhoto(int maxSize)
    {
        string path = PhotoPicker.Pick();
        if (string.IsNullOrEmpty(path))
        {
            // PhotoPath is left unchanged when nothing is picked.
            return null;
        }
        // The 2x2 size is only a start, because LoadImage resizes the texture to the image it
        // decodes.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        PhotoPath = path;
        return texture;
    }

    public static string TextureToBase64(Texture2D texture)
    {
        // EncodeToPNG needs a texture whose pixels are readable.
        return Convert.ToBase64String(texture.EncodeToPNG());
    }

    /// <summary>
    /// 显示提示信息
    /// </summary>
    public static void LogTips(string tips)
    {
        // Does nothing when no GameFacade instance exists.
        if (GameFacade.Instance != null)
        {
            GameFacade.Instance.ShowMessage(tips);
        }
    }
}
