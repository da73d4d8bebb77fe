/*
 * Wraps a native Android Java plugin object for device queries, local notifications, immersive
 * mode, log capture and a help-center screen. The static constructor creates the plugin through
 * its static init method only when running on Android, leaving _plugin null elsewhere. Most calls
 * fetch the current Unity activity, often its application context, and pass it to a static method
 * on the plugin. The using declarations release each Java reference when the method returns.
 * Several getters return fixed fallbacks off Android instead of touching the plugin.
 */
using UnityEngine;

public class GHPlugin
{

    /// <summary>
    /// Set once by the static constructor and only on Android; every call made through it depends
    /// on that.
    /// </summary>
    private static AndroidJavaObject _plugin;

    static GHPlugin()
    {
        // Off Android the constructor exits early, so _plugin stays null and no Java class is
        // loaded.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        // The using block disposes the class handle after init, while the plugin object that init
        // returns is kept in _plugin.
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.evtazocorp.ghplugin.GHPlugin"))
        {
            _plugin = pluginClass.CallStatic<AndroidJavaObject>("init");
        }
    }

    public static float GetBatteryPercentage()
    {
        return GetAndroidBatteryPercentage();
    }

    public static string GetAdvertisingID()
    {
        string advID = "Editor";
        advID = GetAndroidAdvertisingID();
        // Off Android GetAndroidAdvertisingID returns null, which this turns into an empty string.
        return advID ?? "";
    }

    public static string GetBundleIdentifier()
    {
        string bundleIdentifier = "Editor";
        bundleIdentifier = GetAndroidBundleIdentifier();
        // A null or empty result, such as the empty string returned off Android, becomes
        // no_bundle_id.
        return !string.IsNullOrEmpty(bundleIdentifier) ? bundleIdentifier : "no_bundle_id";
    }

    public static string GetLogs(int lines)
    {
        return GetLogcat(lines);
    }

    /*!
	 \brief
     Gets AndroidID
	*/
    public static string GetAndroidID()
    {
        if (Application.platform != RuntimePlatform.Android) return null;
        return _plugin.CallStatic<string>("GetAndroidID");
    }

    /*!
	 \brief
     Gets AdvertisingID
	*/
    public static string GetAndroidAdvertisingID()
    {
        if (Application.platform != RuntimePlatform.Android) return null;
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        return _plugin.CallStatic<string>("GetAndroidAdvertisingID", context);
    }

    /*!
	 \brief
     Gets the Sustainable Remaining Battery
	*/
    public static float GetAndroidBatteryPercentage()
    {
        // Returns 1.0 off Android without calling the plugin.
        if (Application.platform != RuntimePlatform.Android) return 1.0f;
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        // The application context, not the activity, is what the plugin receives here.
        return _plugin.CallStatic<float>("GetBatteryPercentage", context);
    }

    /*!
	 \brief
     Triggers Activity to go Immersive mode (no soft buttons)
	*/
    public static void TriggerImmersiveMode()
    {
        if (Application.platform != RuntimePlatform.Android) return;
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        _plugin.CallStatic("TriggerImmersiveMode", unityActivity);
    }

    /*!
	 \brief
     Schedules a notification
	*/
    public static void ScheduleLocalAndroidNotification(int iWaitSeconds, string iTitle, string iMessage, int iNotificationId)
    {
        // Unlike the getters, this makes no platform check, so it relies on _plugin having been
        // set on Android.
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        _plugin.CallStatic("ShowLocalNotification", context, iTitle, iMessage, iWaitSeconds, iNotificationId);
    }

    /*!
	 \brief
     Cancels a notification
	*/
    public static void CancelLocalAndroidNotification(int iNotificationId)
    {
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        _plugin.CallStatic("CancelLocalNotification", context, iNotificationId);
    }


    /*!
	 \brief
     Cancels all notifications
	*/
    public static void CancelAllLocalAndroidNotification()
    {
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        _plugin.CallStatic("CancelAllLocalNotifications", context);
    }


    public static string GetAndroidBundleIdentifier()
    {
        if (Application.platform != RuntimePlatform.Android) return string.Empty;
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        // Reads the package name straight from the application context; the plugin is not used
        // here.
        return context.Call<string>("getPackageName");
    }

    public static string GetLogcat(int lines)
    {
        if (Application.platform != RuntimePlatform.Android) return string.Empty;
        // Passes the requested line count to the plugin and returns its text; off Android the
        // result is an empty string.
        return _plugin.CallStatic<string>("GetLogcatLog", lines);
    }

    public static void OpenZendeskHelpCenter()
    {
        using var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        _plugin.CallStatic("showZendeskHelpCenterNoContact", unityActivity);
    }
}
