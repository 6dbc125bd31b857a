/*
 * Keeps the application's settings, such as the software name, last model, serial port and baud
 * rates, file paths, skin, language and gyro range, in the shared WitConfig store. Each property
 * is a thin pass-through: every get reads its key through WitConfigHelper and every set writes it
 * at once, so the class holds no state of its own. Two instances see the same values. Enum
 * settings are stored as integers and cast back when read.
 */
using HandyControl.Data;
using Wit.SDK.Modular.Language.Emuns;
using Wit.SDK.Modular.WitConfig;
using Wit.SDK.Modular.IxtaNex.Config.constant;

namespace Wit.IxtaNex.Core.Entity
{
    public class ApplicationConfig
    {
        /// <summary>
        /// 软件名
        /// </summary>
        public string SoftName
        {
            // Nothing is cached, so each read of SoftName goes back to the config store, and a
            // value written elsewhere shows up on the next read.
            get => WitConfigHelper.ReadToString(IxtaNexConfigConstant.SoftName);
            set => WitConfigHelper.WriteString(IxtaNexConfigConstant.SoftName, value);
        }

        /// <summary>
        /// 上一次系列
        /// </summary>
        public string LastModel
        {
            get => WitConfigHelper.ReadToString(IxtaNexConfigConstant.LastModel);
            set => WitConfigHelper.WriteString(IxtaNexConfigConstant.LastModel, value);
        }

        /// <summary>
        /// 串口波特率
        /// </summary>
        public int SPBaudRate
        {
            get => WitConfigHelper.ReadToInt(IxtaNexConfigConstant.SPBaudRate);
            set => WitConfigHelper.WriteInt(IxtaNexConfigConstant.SPBaudRate, value);
        }

        /// <summary>
        /// can串口波特率
        /// </summary>
        public int SPCanBaudRate
        {
            // Uses its own key, separate from SPBaudRate, so the CAN rate and the plain serial
            // rate are kept independently.
            get => WitConfigHelper.ReadToInt(IxtaNexConfigConstant.SPCanBaudRate);
            set => WitConfigHelper.WriteInt(IxtaNexConfigConstant.SPCanBaudRate, value);
        }

        /// <summary>
        /// 端口号
        /// </summary>
        public string SPPort
        {
            get => WitConfigHelper.ReadToString(IxtaNexConfigConstant.SPPort);
            set => WitConfigHelper.WriteString(IxtaNexConfigConstant.SPPort, value);
        }

        /// <summary>
        /// 升级文件路径
        /// </summary>
        public string UpgradeFilePath
        {
            get => WitConfigHelper.ReadToString(IxtaNexConfigConstant.UpgradeFilePath);
            set => WitConfigHelper.WriteString(IxtaNexConfigConstant.UpgradeFilePath, value);
        }

        /// <summary>
        /// 回放文件路径
        /// </summary>
        public string PlayFilePath
        {
            get => WitConfigHelper.ReadToString(IxtaNexConfigConstant.PlayFilePath);
            set => WitConfigHelper.WriteString(IxtaNexConfigConstant.PlayFilePath, value);
        }

        /// <summary>
        /// 皮肤类型
        /// </summary>
        public SkinType SkinType
        {
            // A C# cast from int to enum does not check the value, so a stored number that matches
            // no SkinType member comes back as that raw number.
            get => (SkinType)WitConfigHelper.ReadToInt(IxtaNexConfigConstant.SkinType);
            // Saves the enum's underlying integer, which the getter above casts back.
            set => WitConfigHelper.WriteInt(IxtaNexConfigConstant.SkinType, (int)value);
        }

        /// <summary>
        /// 语言类型
        /// </summary>
        public LanguageType LanguageType
        {
            // As with SkinType, any stored integer casts to LanguageType, even one with no defined
            // member.
            get => (LanguageType)WitConfigHelper.ReadToInt(IxtaNexConfigConstant.LanguageType);
            set => WitConfigHelper.WriteInt(IxtaNexConfigConstant.LanguageType, (int)value);
        }

        /// <summary>
        /// 陀螺仪量程
        /// </summary>
        public int GyroRange
        {
            get => WitConfigHelper.ReadToInt(IxtaNexConfigConstant.GyroRange);
            set => WitConfigHelper.WriteInt(IxtaNexConfigConstant.GyroRange, value);
        }

    }
}
