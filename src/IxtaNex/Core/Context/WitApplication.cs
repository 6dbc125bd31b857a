/*
 * Sets up process-wide application state once, from the static constructor. It creates the config,
 * language, temp and record directories if they are missing, then calls Init. Init loads the
 * stored configuration and initializes language resources from ApplicationConfig.LanguageType. It
 * then sets the calling thread's UI culture, fills SPModeList from a sensor search, picks NowMode
 * and hands that mode's read command list to DataProcessorContext. The main window view model
 * reads NowMode and ApplicationConfig from these static properties.
 */
using System;
using System.Collections.Generic;
using Wit.SDK.Modular.Aop.Interface;
using Wit.IxtaNex.Core.Entity;

using System.Threading;
using Wit.IxtaNex.Core.Utils;
using Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context;
using System.IO;
using Wit.SDK.Modular.WitConfig;
using Wit.SDK.Utils;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using System.Windows;
using Wit.IxtaNex.Core.Modular.WitSensor.Context;
using System.Globalization;

namespace Wit.IxtaNex.Core.Context
{
    /// <summary>
    /// 应用程序上下文
    /// </summary>
    public static class WitApplication
    {

        /// <summary>
        /// The directory properties use static initializers, so C# assigns them before this body
        /// runs. If Init fails, for example because no sensor mode exists, that failure appears as
        /// a TypeInitializationException on the first access to WitApplication.
        /// </summary>
        static WitApplication()
        {
            if (!Directory.Exists(ApplicationConfigDir))
            {
                Directory.CreateDirectory(ApplicationConfigDir);
            }
            if (!Directory.Exists(LanguageFileDir))
            {
                Directory.CreateDirectory(LanguageFileDir);
            }
            if (!Directory.Exists(ApplicationTempDir))
            {
                Directory.CreateDirectory(ApplicationTempDir);
            }
            if (!Directory.Exists(RecordDir))
            {
                Directory.CreateDirectory(RecordDir);
            }
            Init();
        }



        /// <summary>
        /// Order matters. The config must load before the language, which reads
        /// ApplicationConfig.LanguageType, and both must load before the sensor mode is chosen.
        /// </summary>
        public static void Init()
        {
            WitConfigHelper.LoadData(ApplicationConfigDir + "WitConfig\\");
            // LanguageUtils reads WitApplication.LanguageFileDir in its own static constructor,
            // and that property already holds its value here.
            LanguageUtils.Init(ApplicationConfig.LanguageType);
            // English maps to "en", 日文 to "ja-JP" and every other language to "zh-CN". Only the
            // current thread's UI culture changes.
            if (Wit.SDK.Modular.Language.LanguageHelper.LanguageType == Wit.SDK.Modular.Language.Emuns.LanguageType.English)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            }
            else if (Wit.SDK.Modular.Language.LanguageHelper.LanguageType == Wit.SDK.Modular.Language.Emuns.LanguageType.日文)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            }


            // Clearing first keeps a repeated call to Init from listing the same modes twice.
            SPModeList.Clear();
            List<string> spModeList = WitSensorUtils.SearchSensor();
            SPModeList.AddRange(spModeList);

            NowMode = WitSensorUtils.GetSensorOption(ApplicationConfig.LastModel);
            // Falls back to the first discovered mode when no last model is stored or the stored
            // one cannot be resolved; with no mode to fall back to, the program cannot start.
            if ((ApplicationConfig.LastModel == null || NowMode == null) && spModeList.Count > 0)
            {
                NowMode = WitSensorUtils.GetSensorOption(spModeList[0]);

            }
            else if (NowMode == null)
            {
                throw new Exception("无法打开上位机,因为没有任何模式可选");
            }




            // Hands DataProcessorContext the result of CopyOjbect on the chosen mode's
            // ReadCmdList, so this line needs NowMode to be non-null.
            DataProcessorContext.ReadCmdList = CopyObjectUtils.CopyOjbect<List<SDK.Modular.Sensor.Device.Entity.CmdBean>>(NowMode.ReadCmdList);

        }

        #region Get
        public static IApplicationContext ApplicationContext { set; get; }

        public static string ApplicationConfigDir { set; get; } = AppDirectoryUtils.GetConfigDir();

        public static string ConfigMatchProductModel { set; get; } = AppDirectoryUtils.GetConfigDir() + "\\ConfigurationSpace\\MatchProducts\\MatchProductModel.xml";

        public static string ApplicationTempDir { set; get; } = AppDirectoryUtils.GetTempDir();
        public static string RecordDir { set; get; } = AppDirectoryUtils.GetRecordDir();

        /// <summary>
        /// 语言文件目录
        /// </summary>
        public static string LanguageFileDir { set; get; } = AppDirectoryUtils.GetConfigDir() + "Languges\\";

        /// <summary>
        /// Starts as a default instance, and Init reads LanguageType and LastModel from it right
        /// after WitConfigHelper.LoadData.
        /// </summary>
        public static ApplicationConfig ApplicationConfig { set; get; } = new ApplicationConfig();


        public static List<string> SPModeList { set; get; } = new List<string>();

        /// <summary>
        /// Active product option; the main window view model takes its configurator type, view
        /// layout, upgrade option and protocol type from here.
        /// </summary>
        public static WitProductOption NowMode { set; get; }



        #endregion
    }
}
