using UnityEngine;

/// <summary>
/// The phone's model and maker, read from android.os.Build.
/// </summary>
public static class AndroidDevice
{
    public static string MODEL => new AndroidJavaClass("android.os.Build").GetStatic<string>("MODEL");

    public static string MANUFACTURER => new AndroidJavaClass("android.os.Build").GetStatic<string>("MANUFACTURER");
}

/// <summary>
/// The Android release, read from android.os.Build$VERSION.
/// </summary>
public static class AndroidVersion
{
    public static string RELEASE => new AndroidJavaClass("android.os.Build$VERSION").GetStatic<string>("RELEASE");
}
