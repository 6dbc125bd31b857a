/*
 * Checks that a device added to the shared device manager is found again by its port and Modbus
 * address, and by no other port or address. The private lookup is reached through reflection, and
 * a fresh start comes first so devices from earlier tests can't match.
 */
using System.Reflection;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Modular.Device;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Job 3: one device per address on a port.
    /// </summary>
    public class DeviceRulesTest
    {
        private static bool ExistModbusId(string portName, short modbusId)
        {
            MethodInfo method = typeof(OpenDeviceUtils).GetMethod("GetExistModbusId", BindingFlags.NonPublic | BindingFlags.Static);
            // The id is passed as a short because reflection needs each argument's type to fit the
            // private method's parameter types.
            return (bool)method.Invoke(null, new object[] { portName, modbusId });
        }

        [Fact]
        public void SameAddressOnOnePortIsFoundAgain()
        {
            TestDirs.FreshStart();
            DeviceModel device = DeviceModelFactory.CreateDeviceModel("COM7,9600,50", "COM7,9600,50", WitApplication.NowMode.DeviceOption);
            device.Connector = new SPConnector(new SerialPortConfig() { PortName = "COM7", BaudRate = 9600 });
            device.SetAddr("80");
            DeviceManager.GetInstance().AppendDevice(device);

            Assert.True(ExistModbusId("COM7", 0x50));
            Assert.False(ExistModbusId("COM7", 0x51));
            Assert.False(ExistModbusId("COM8", 0x50));
        }
    }
}
