/*
 * Runs the Bluetooth module form FrmBleSearch against a VirtualDevice on a serial port and checks
 * the result afterward through the form's status label, its controls and fresh queries to the
 * virtual module. Each test first calls TestDirs.FreshStart, then keeps the VirtualDevice inside a
 * using block so it is disposed once the test ends. Application.Run blocks until the form closes,
 * so every test arranges the close (a timer, the Shown handler, or the form itself) and asserts
 * only after Run returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Wit.IxtaNex.Core.Modular.Usb2;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Jobs 5 and 6: Bluetooth 2.0 module configuration, one-button and advanced.
    /// </summary>
    public class BleTest
    {
        /// <summary>
        /// Reads the private label lblStatu by reflection; if that field is renamed, GetField
        /// returns null and the GetValue call throws NullReferenceException.
        /// </summary>
        private static string Status(FrmBleSearch form)
        {
            return ((Label)typeof(FrmBleSearch).GetField("lblStatu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text;
        }

        /// <summary>
        /// The recursive search finds controls nested in panels; indexing [0] throws
        /// IndexOutOfRangeException when no control has that name, so a renamed control fails here.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// A connected sensor on the virtual port.
        /// </summary>
        private static DeviceModel OpenSensor()
        {
            DeviceModel sensor = new DeviceModel(VirtualDevice.PortName, VirtualDevice.PortName, new DeviceOption());
            sensor.Connector = new SPConnector(new SerialPortConfig() { PortName = VirtualDevice.PortName, BaudRate = 115200 });
            sensor.OpenDevice();
            return sensor;
        }

        [Fact]
        public void OneButtonSetsModuleTo115200AndMaster()
        {
            TestDirs.FreshStart();
            using (new VirtualDevice("ble", "9600", "0"))
            {
                FrmBleSearch form = new FrmBleSearch(1, new List<DeviceModel>());
                // No timer is set, so this test returns only if the form closes itself.
                Application.Run(form);
                Assert.Equal("设置成功!", Status(form));
                // The module was started at 9600 but is queried here at 115200. A success status
                // alone is not enough: the module must really answer at the new rate.
                Assert.Equal("+BAUD=115200,NONE\r\n", VirtualDevice.Ask(115200, "AT+BAUD"));
                Assert.Equal("+ROLE=SppMaster\r\n", VirtualDevice.Ask(115200, "AT+ROLE"));
            }
        }

        [Fact]
        public void OneButtonWarnsWhenSensorStreams()
        {
            TestDirs.FreshStart();
            using (new VirtualDevice("wit", "115200", "1500"))
            {
                DeviceModel sensor = OpenSensor();
                FrmBleSearch form = new FrmBleSearch(1, new List<DeviceModel>() { sensor });
                // The timer starts in Shown, so the 3000 ms count from display, and the Tick
                // closes the form, which ends Application.Run.
                Timer timer = new Timer() { Interval = 3000 };
                timer.Tick += (s, e) => form.Close();
                form.Shown += (s, e) => timer.Start();
                Application.Run(form);
                timer.Dispose();
                Assert.Equal("已经连接到传感器设备，不能进行设置，请断开连接设备的电源!", Status(form));
                // The warning alone does not pass the test: the sensor the caller opened must
                // still be open afterward.
                Assert.True(sensor.IsOpen);
                sensor.CloseDevice();
            }
        }

        [Fact]
        public void AdvancedConfigGivesStreamingSensorItsConnectionBack()
        {
            TestDirs.FreshStart();
            using (new VirtualDevice("wit", "115200", "1500"))
            {
                DeviceModel sensor = OpenSensor();
                FrmBleSearch form = new FrmBleSearch(2, new List<DeviceModel>() { sensor });
                // Every 1000 ms tick closes all other open forms first. Only a tick that finds
                // none closes the main form. For example, tick 1 closes a dialog the form opened,
                // and tick 2 finds none and closes the form.
                Timer timer = new Timer() { Interval = 1000 };
                timer.Tick += (s, e) =>
                {
                    Form[] others = Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray();
                    foreach (Form other in others) other.Close();
                    if (others.Length == 0) form.Close();
                };
                timer.Start();
                Application.Run(form);
                timer.Dispose();
                // Checks the underlying serial port rather than a flag. The cast relies on the
                // connector still being the SPConnector set in OpenSensor.
                Assert.True(((SPConnector)sensor.Connector).SerialPort.IsOpen);
                sensor.CloseDevice();
            }
        }

        /// <summary>
        /// commandForm is passed to the VirtualDevice as its third argument. The row's read
        /// commands, with or without "=?", are what the virtual module is then queried with.
        /// </summary>
        [Theory]
        [InlineData(0, "AT+NAME", "AT+PIN")]
        [InlineData(1, "AT+NAME=?", "AT+PIN=?")]
        public void AdvancedConfigReadsAndWritesModule(int commandForm, string readName, string readPin)
        {
            TestDirs.FreshStart();
            using (new VirtualDevice("ble", "9600", commandForm.ToString()))
            {
                FrmBleSearch form = new FrmBleSearch(2, new List<DeviceModel>());
                string baud = null, name = null, pin = null;
                // The sentinels null and -1 make the asserts fail if the Shown handler never ran.
                int parity = -1, role = -1;
                form.Shown += (s, e) =>
                {
                    ComboBox ports = Find<ComboBox>(form, "cmbSerialPort");
                    // The fields are read right after the port is chosen, in the same handler, so
                    // the asserts expect that selection to have filled them in at once.
                    ports.SelectedIndex = ports.Items.IndexOf(VirtualDevice.PortName);
                    baud = Find<ComboBox>(form, "cmbBaud").Text;
                    parity = Find<ComboBox>(form, "cmbCheck").SelectedIndex;
                    role = Find<ComboBox>(form, "cmbWorkMode").SelectedIndex;
                    name = Find<TextBox>(form, "txtBleName").Text;
                    pin = Find<TextBox>(form, "txtPwd").Text;
                    Find<TextBox>(form, "txtBleName").Text = "ImuBle";
                    Find<Button>(form, "btnSetUpBleName").PerformClick();
                    Find<TextBox>(form, "txtPwd").Text = "5678";
                    Find<Button>(form, "btnSetUpPwd").PerformClick();
                    // Closing here ends Application.Run. The values were captured in the handler
                    // because the asserts only run after this point.
                    form.Close();
                };
                Application.Run(form);
                Assert.Equal("9600", baud);
                Assert.Equal(0, parity);
                Assert.Equal(1, role);
                Assert.Equal("IMU-BLE", name);
                Assert.Equal("1234", pin);
                // The written name and PIN must read back from the module at 9600, using the row's
                // own read command.
                Assert.Equal("+NAME=ImuBle\r\n", VirtualDevice.Ask(9600, readName));
                Assert.Equal("+PIN=5678\r\n", VirtualDevice.Ask(9600, readPin));
            }
        }
    }
}
