/*
 * Checks how WitApplication.Init picks the mode and interface language from the application
 * config. It also holds TestDirs, which points the config and record folders at new temporary
 * folders before each test starts the application again.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Wit.IxtaNex.Core.Context;
using Wit.SDK.Modular.Language.Emuns;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Job 1: the start loads config, language and modes, and picks the mode.
    /// </summary>
    [Collection("App")]
    public class StartTest
    {
        [Fact]
        public void StartPicksLastModelAndLanguage()
        {
            TestDirs.FreshStart();
            Assert.True(WitApplication.SPModeList.Count >= 4);
            Assert.Equal(WitApplication.SPModeList[0], WitApplication.NowMode.Model);
            Assert.Equal("zh-CN", Thread.CurrentThread.CurrentUICulture.Name);

            WitApplication.ApplicationConfig.LastModel = WitApplication.SPModeList[1];
            WitApplication.ApplicationConfig.LanguageType = LanguageType.EN;
            WitApplication.Init();
            Assert.Equal(WitApplication.SPModeList[1], WitApplication.NowMode.Model);
            Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);

            // A LastModel that isn't in the mode list falls back to the first mode.
            WitApplication.ApplicationConfig.LastModel = "no such model";
            WitApplication.Init();
            Assert.Equal(WitApplication.SPModeList[0], WitApplication.NowMode.Model);
        }
    }

    public static class TestDirs
    {
        public static string NewDir()
        {
            // A random name under the temp folder keeps each test's files apart, and the returned
            // path ends with a separator.
            string dir = Path.Combine(Path.GetTempPath(), "ixtanex-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Starts again on a fresh config folder: first mode, Chinese texts, empty record folder.
        /// </summary>
        public static void FreshStart()
        {
            // Both folders are set before Init, so Init uses the new config folder. The device
            // manager instance is shared, so devices left by earlier tests are cleared.
            WitApplication.ApplicationConfigDir = NewDir();
            WitApplication.RecordDir = NewDir();
            WitApplication.Init();
            DeviceManager.GetInstance().ClearDevice();
        }
    }
}
