// Stands in for the phone's native pieces: status bar chrome, the map app launcher, Umeng analytics,
// push registration and the photo picker (fed by the host's `photo FILE`).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ApplicationChrome
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }
    public static States statusBarState;
}

public static class AndroidTools
{
    public static void OpenGaodeUrl(string address) =>
        Application.OpenURL("androidamap://keywordNavi?sourceApplication=nurse&keyword=" + Uri.EscapeDataString(address ?? "") + "&style=2");
}

public class UmengManager : MonoBehaviour
{
    public void DicEvent(Dictionary<string, string> dic) =>
        Debug.Log("[Umeng] " + string.Join(", ", dic.Select(kv => kv.Key + "=" + kv.Value)));
}

public class PushManager : MonoBehaviour
{
    // Made once and kept in PlayerPrefs.
    public string RegId
    {
        get
        {
            if (!PlayerPrefs.HasKey("PushRegId")) PlayerPrefs.SetString("PushRegId", Guid.NewGuid().ToString("N"));
            return PlayerPrefs.GetString("PushRegId");
        }
    }
}

public static class PhotoPicker
{
    public static string Next;
    public static string Pick()
    {
        string path = Next;
        Next = null;
        return path;
    }
}
