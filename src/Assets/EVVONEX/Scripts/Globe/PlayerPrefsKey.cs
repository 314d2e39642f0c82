/*
 * Names the PlayerPrefs keys for the remembered login and for the highest level reached in each
 * game; GameSixEdgeConfig uses the two sixedge keys, one per board size.
 */
namespace Globe
{
    /// <summary>
    /// 本地保存（PlayerPrefs）用到的键
    /// </summary>
    public static class PlayerPrefsKey
    {
        public const string isrember = "isrember";   //是否记住密码
        public const string account = "account";
        public const string password = "password";
        public const string onelinelevel = "onelinelevel";
        public const string sevenboardlevel = "sevenboardlevel";
        public const string virusgamelevel = "virusgamelevel";
        public const string sixedgesmalllevel = "sixedgesmalllevel";
        public const string sixedgemedialevel = "sixedgemedialevel";
    }
}
