/*
 * Holds SDK mode numbers, platform ids, the feature codes sent when querying support, and static
 * flags recording which features are supported. SDKCallback.ReceiveFuncSupport overwrites the
 * flags one feature at a time, and its switch uses the same numbers as the FUNC_ strings.
 */
using UnityEngine;

namespace Com.SDK
{
    /// <summary>
    /// SDK常量定义
    /// </summary>
    public class SDKConst
    { 
        /// <summary>SDK版本：渠道ID[废弃]。</summary>
        public const int SDK_DEVELOP = 0;

        public const int SDK_4399 = 1;

        public const int SDK_FN = 2;

        public const int SDK_IOS = 3;

        //机器是越狱机，使用免密支付
        public const int SDK_IOS_JAILBREAK = 4;

        /// <summary>
        /// Every flag defaults to true, so a feature counts as supported until a reply says
        /// otherwise.
        /// </summary>
        public static bool isSurportShowUserCenter = true;
        public static bool isSurportShowGameCenter = true;
        public static bool isSurportShowFloatBar = true;
        public static bool isSurportHideFloatBar = true;
        public static bool isSurportLogout = true;
        public static bool isSurportSwitchUser = true;
        public static bool isSurportPlatformExitDialog = true;
        public static bool isSurportShowBBS = true;

        public static int PLATFORM_4399 = 1;
        public static int PLATFORM_UC = 5;
        public static int PLATFORM_91 = 7;
        public static int PLATFORM_DN = 8;
        public static int PLATFORM_LEDOU = 10;
        public static int PLATFORM_XIAOMI = 14;

        public const string FUNC_hideFloatBar = "1";

        public const string FUNC_logout = "2";

        public const string FUNC_showBBS = "3";

        public const string FUNC_showFloatBar = "4";

        public const string FUNC_showGameCenter = "5";

        public const string FUNC_showPlatformExitDialog = "6";

        public const string FUNC_showUserCenter = "7";

        public const string FUNC_switchUser = "8";

        /// <summary>
        /// Maps a mode number to an SDK name. 0 and 1 give the same name, 2 to 4 each give their
        /// own, and any other value, such as 5 or -1, gives "unknow". The numbers line up with the
        /// SDK_ constants above.
        /// </summary>
        public static string getSdkName(int mode)
        {
            if (mode == 0)
            {
                return "4399";
            }
            else if (mode == 1)
            {
                return "4399";
            }
            else if (mode == 2)
            {
                return "fn";
            }
            else if (mode == 3)
            {
                return "ios_cn";
            }
            else if (mode == 4)//越狱机
            {
                return "root_cn";
            }
            return "unknow";
        }
    }
}
