using UnityEngine;
using System;

public class GHConst
{
    /*!
	 \brief
     返回服务器的版本号
	*/
    public const string SERVER_API_VERSION = "1.0";
    public const string SERVER_URL = "https://server.example";

    public static Vector3 POS_OFF_SCREEN = Vector3.right * 1000;

    /// <summary>
    /// The directory under the Resources folder containing the game data
    /// </summary>
    public const string RESOURCE_PATH = "gamedata/";

    /// <summary>
    /// The directory under the common directory containing the boss txt file sent to the programmers before a release.
    /// </summary>
    public const string BOSS_INFO_DOC_PATH = "Documents/";

    public static readonly string[] SERVER_INFO_FILES = {
                                                            "AchievementInfo",
                                                            "FairyInfo",
                                                            "ServerVarsInfo",
                                                            "SkillInfo",
                                                            "ImprovementInfo",
                                                            "UnlockablesInfo",
                                                            "BusinessInfo",
                                                            "TechInfo",
                                                            "LocalizationUpdateInfo",
                                                            "SupportInfo",
                                                            "DailyRewardsInfo"
                                                        };



    /// <summary>
    /// Counted once, when the type initializes, from the enum's member names. Adding an IAPItem
    /// member changes this count, and so does an alias name that shares a value with another
    /// member.
    /// </summary>
    public static int IAP_TYPE_COUNT = Enum.GetNames(typeof(IAPItem)).Length;
    /// <summary>
    /// These codes are strings, so they must be compared with string equality against the reply
    /// text, not with integer status codes.
    /// </summary>
    public static string ERROR_CODE_SERVER_BUSY = "404";
    public static string ERROR_CODE_OFF_SYNC = "409";
    public static string ERROR_CODE_CRITICAL = "417";

    // Number of worlds
    public const int NUM_WORLDS = 3;


    // UI camera is set to layer 5
    public const int LAYER_UI = 5;
    /// <summary>
    /// Unity layer indices must lie in 0 to 31 and must match the layers set up in the project
    /// settings.
    /// </summary>
    public const int LAYER_UI_NON_BLOCK = 8;
    public const int LAYER_MONEY = 9;
    public const int LAYER_FLOOR = 10;

    public const string PATH_IMAGE_TECHCARD = "Images/TechCards/";
    /// <summary>
    /// This is a file-name prefix, not a folder: callers append the rest of the name directly.
    /// </summary>
    public const string PATH_IMAGE_FLAG = "Images/Flag/CountryFlag_";

    // YOU MUST NOT CHANGE THIS WITHOUT UPDATING BUILD AND MOVE SCRIPT!!!
    public const string PATH_PREFAB = "Prefabs/";

    /// <summary>
    /// Width over height for a portrait screen: 768 / 1024 = 0.75.
    /// </summary>
    public const float IPAD_ASPECT_RATIO = 0.75f; // 768x1024 >> 3/4
    public const int MAX_CLAN_MEMBER_COUNT = 25;

    public static Color MONEY_COLOR = new Color(0.49411765f, 0.8235294f, 0.31764707f, 1);
    public static Color GOLD_MONEY_COLOR = new Color(1,1, 0.4f, 1);

    public static float FAIRY_Z = -5;
    /// <summary>
    /// Five minutes: 300 seconds.
    /// </summary>
    public static readonly TimeSpan MAX_CLANINFO_REFRESH_TIME = TimeSpan.FromMinutes(5);

    public const int MAX_CACHED_FORUM_MESSAGES = 200;
}
