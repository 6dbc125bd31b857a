/*
 * Key strings under which ApplicationConfig saves its settings, each prefixed "IxtaNex.".
 */
namespace Wit.SDK.Modular.IxtaNex.Config.constant
{
    /// <summary>
    /// 配置键
    /// The keys ApplicationConfig stores its settings under.
    /// </summary>
    public static class IxtaNexConfigConstant
    {
        public const string SoftName = "IxtaNex.SoftName";
        public const string LastModel = "IxtaNex.LastModel";
        public const string SPBaudRate = "IxtaNex.SPBaudRate";
        public const string SPCanBaudRate = "IxtaNex.SPCanBaudRate";
        public const string SPPort = "IxtaNex.SPPort";
        public const string UpgradeFilePath = "IxtaNex.UpgradeFilePath";
        public const string PlayFilePath = "IxtaNex.PlayFilePath";
        public const string SkinType = "IxtaNex.SkinType";
        /// <summary>
        /// The stored key text "IxtaNex.LangugeType" stands as it is. Changing the string would no
        /// longer find settings saved under it.
        /// </summary>
        public const string LanguageType = "IxtaNex.LangugeType";
        /// <summary>
        /// Likewise for "IxtaNex.GyroRang".
        /// </summary>
        public const string GyroRange = "IxtaNex.GyroRang";
    }
}
