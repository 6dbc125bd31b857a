/*
 * Runs the Match Products form against the virtual serial device and checks what it reports. When
 * a sensor answers, it checks the protocol, baud rate, model name, port or Modbus address. When
 * nothing answers, it checks for a null result and a tip text. A last test breaks the match file
 * and checks that a run writes the file again.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.SearchDevice.Windows;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Job 4: Match Products finds the sensor on the serial ports.
    /// </summary>
    public class MatchProductsTest
    {
        private static FrmAutoMatchProducts RunMatch()
        {
            TestDirs.FreshStart();
            FrmAutoMatchProducts form = new FrmAutoMatchProducts();
            // Application.Run blocks until the form closes, so each test relies on the form
            // closing itself once its search ends.
            Application.Run(form);
            return form;
        }

        [Fact]
        public void FindsStreamingSensor()
        {
            using (new VirtualDevice("wit", "115200", "1500"))
            {
                FrmAutoMatchProducts form = RunMatch();
                Assert.True(form.IsMatchSuccess);
                Assert.Equal(SearchProtocolType.WitProtocol, form.ResultInfo.protocolType);
                Assert.Equal(115200, form.ResultInfo.iRate);
                Assert.Equal("Serial IMU", form.ResultInfo.sDeviceMode);
                Assert.Equal(VirtualDevice.PortName, form.ResultInfo.sPortName);
            }
        }

        [Fact]
        public void FindsModbusSensor()
        {
            // The Modbus device is started at address 0x50, and the result must give that address
            // back as DevAddr.
            using (new VirtualDevice("modbus", "9600", "0x50", "2500"))
            {
                FrmAutoMatchProducts form = RunMatch();
                Assert.True(form.IsMatchSuccess);
                Assert.Equal(SearchProtocolType.ModbusProtocol, form.ResultInfo.protocolType);
                Assert.Equal(9600, form.ResultInfo.iRate);
                Assert.Equal(0x50, form.ResultInfo.DevAddr);
                Assert.Equal("Modbus IMU", form.ResultInfo.sDeviceMode);
            }
        }

        [Fact]
        public void ReportsNoMatchWithoutSensor()
        {
            using (new VirtualDevice("silent", "9600"))
            {
                FrmAutoMatchProducts form = RunMatch();
                Assert.False(form.IsMatchSuccess);
                Assert.Null(form.ResultInfo);
                // The tip label is a private field, so it is read through reflection.
                Label lblTip = (Label)typeof(FrmAutoMatchProducts).GetField("lblTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal("未能匹配设备型号！", lblTip.Text);
            }
        }

        [Fact]
        public void UnreadableMatchFileIsWrittenAgain()
        {
            string file = WitApplication.ConfigMatchProductModel;
            string shipped = File.ReadAllText(file);
            try
            {
                // An unclosed root element leaves the match file unreadable as XML.
                File.WriteAllText(file, "<SearchDeviceModeList>");
                using (new VirtualDevice("silent", "9600"))
                {
                    Assert.False(RunMatch().IsMatchSuccess);
                }
                // After the run, the file again holds the default model list, including the
                // streaming model's entry.
                Assert.Contains("<sDeviceMode>Serial IMU</sDeviceMode>", File.ReadAllText(file));
            }
            finally
            {
                // The text read before the test is put back in the finally block, so a failed
                // assert can't leave the broken file for later tests.
                File.WriteAllText(file, shipped);
            }
        }
    }
}
