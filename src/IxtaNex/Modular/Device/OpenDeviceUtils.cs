/*
 * Checks the port, baud, CAN baud and Modbus ID chosen for a serial connection and builds a
 * DeviceModel bound to an SPConnector. On the first missing, invalid or duplicate value it shows a
 * modal prompt and returns null. Both lookups scan the shared DeviceManager singleton:
 * GetExistCoreConnect finds a connector already used by an open device on the same port, and
 * GetExistModbusId checks that port's devices for a matching stored address. In single-device mode
 * a port already in use is refused. Both multi-device paths reuse that port's connector, so
 * several addressed devices share one serial link.
 */
using System;
using System.IO.Ports;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Interface;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;


namespace Wit.IxtaNex.Modular.Device
{
#pragma warning disable IDE1006 // 命名样式

    class OpenDeviceUtils
    {

        /// <summary>
        /// These prompts are bilingual Lang values, and every message box below takes its text and
        /// caption from their ToString().
        /// </summary>
        static Lang OpenErrorTips = new Lang() { ZHCN = "打开设备发生错误,请重新连接设备再试：", EN = "Open the device error, please try again reconnect the device:" };
        static Lang promptTips = new Lang() { ZHCN = "提示", EN = "prompt" };
        static Lang PleaseSelectPortTips = new Lang() { ZHCN = "请选择串口", EN = "Please select a serial port" };
        static Lang PleaseSelectBaudTips = new Lang() { ZHCN = "请选择波特率", EN = "Please select the baud rate" };
        static Lang PleaseSelectCanBaudTips = new Lang() { ZHCN = "请选择can波特率", EN = "Please select the can baud rate" };
        static Lang deviceOpenedTips = new Lang() { ZHCN = "这个设备已经打开", EN = "This device has been opened" };
        static Lang PleaseEnterTips = new Lang() { ZHCN = "请输入ModbusId", EN = "Please enter the ModbusId" };
        static Lang PleaseValidTips = new Lang() { ZHCN = "请输入有效的ModbusId", EN = "Please enter a valid ModbusId" };
        static Lang openedEquipmentTips = new Lang() { ZHCN = "已经打开了这个设备", EN = "Has opened up the equipment" };
        /// <summary>
        /// The process-wide DeviceManager is fetched once when the class is first used. Its
        /// DeviceModels list may be null, so both lookup loops test for that on every pass.
        /// </summary>
        static DeviceManager DeviceManager = DeviceManager.GetInstance();
        /// <summary>
        /// True when an open device on the same port already has this Modbus ID; the ID is compared
        /// as the decimal text that OpenDevice stores, e.g. 0x50 becomes "80".
        /// </summary>
        static private bool GetExistModbusId(string portName, short modbusId)
        {

            bool ExistModbusId = false;
            // 判断打开的设备中有没有匹配的串口
            for (int i = 0; DeviceManager.DeviceModels != null && i < DeviceManager.DeviceModels.Count; i++)
            {
                // Only serial-port connectors carry a port name to compare, so devices on any
                // other connector type are skipped.
                if (DeviceManager.DeviceModels[i].Connector is SPConnector)
                {
                    SPConnector spConnector = DeviceManager.DeviceModels[i].Connector as SPConnector;

                    // Both parts must hold on the same device. The port name comparison is ordinal
                    // and case-sensitive, so "com3" does not match "COM3".
                    if (portName.Equals(spConnector.SerialPortConfig.PortName) && modbusId.ToString().Equals(DeviceManager.DeviceModels[i].GetDeviceData("ADDR")))
                    {
                        ExistModbusId = true;
                        break;
                    }
                }
            }
            // This is false when DeviceModels is null or empty, or when no device on the port
            // carries this address.
            return ExistModbusId;

        }
        /// <summary>
        /// 获取存在的核心连接器
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        private static SPConnector GetExistCoreConnect(string portName)
        {
            // This stays null when no open device uses the port, and OpenDevice takes null to mean
            // a new connector must be created.
            SPConnector spConnector = null;

            // 判断打开的设备中有没有匹配的串口
            for (int i = 0; DeviceManager.DeviceModels != null && i < DeviceManager.DeviceModels.Count; i++)
            {
                if (DeviceManager.DeviceModels[i].Connector is SPConnector)
                {
                    SPConnector connector = DeviceManager.DeviceModels[i].Connector as SPConnector;


                    // The first device on the port wins. Devices added through the multi-device
                    // paths below reuse this same connector, so any later match on the port points
                    // to the same object.
                    if (portName.Equals(connector.SerialPortConfig.PortName))
                    {
                        spConnector = connector;
                        break;
                    }
                }
            }
            return spConnector;

        }
        /// <summary>
        /// ConnectionOption picks one of three paths. Not multi is the single-device path, multi
        /// with canOption.IsCan is the CAN path, and any other multi setting is the third path.
        /// Every failed check shows a prompt and returns null, so the result must be null-checked.
        /// An inBaud or inCanBaud of 0 means nothing was selected.
        /// </summary>
        public static DeviceModel OpenDevice(ConnectionOption ConnectionOption, DeviceOption DeviceOption, string inPortName, int inBaud,
            string inModbusid, int inCanBaud)
        {
            if (!ConnectionOption.IsMulti)
            {//单设备连接
                // A null or empty port name stops here, before any lookup.
                if (string.IsNullOrEmpty(inPortName))
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectPortTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                // Only 0 counts as no baud chosen, and any other value goes straight into the port
                // config.
                if (inBaud == 0)
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectBaudTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                // In single-device mode, a port that any open device already uses is refused with
                // the already-opened prompt. Only a free port gets a fresh connector.
                SPConnector coreConnector = GetExistCoreConnect(inPortName);
                if (coreConnector == null)
                {
                    SerialPortConfig serialPortConfig = new SerialPortConfig();
                    serialPortConfig.PortName = inPortName;
                    serialPortConfig.BaudRate = inBaud;
                    // Only this path copies the DTR setting from the connection options into the
                    // new port config.
                    serialPortConfig.DTREnable = ConnectionOption.SerialPortOption.DTREnable;

                    coreConnector = new SPConnector(serialPortConfig);
                }
                else
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = deviceOpenedTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                // The port name is passed for both of the factory's name arguments and is also set
                // as DeviceName. No address is stored on this path.
                DeviceModel deviceModel = DeviceModelFactory.CreateDeviceModel(inPortName, inPortName, DeviceOption);
                deviceModel.Connector = coreConnector;
                deviceModel.DeviceName = inPortName;
                return deviceModel;
            }
            else if (ConnectionOption.IsMulti && ConnectionOption.canOption.IsCan)
            {//多设备do
                if (string.IsNullOrEmpty(inPortName))
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectPortTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                if (inBaud == 0)
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectBaudTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                // Beyond the port and baud checks, the CAN path also requires a CAN baud, with 0
                // meaning none chosen.
                if (inCanBaud == 0)
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectCanBaudTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }
                if (string.IsNullOrEmpty(inModbusid))
                {

                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseEnterTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }
                else
                {
                    // This normalizes input such as " 0x50 " to "50". It trims spaces, then
                    // upper-cases so that both "0x" and "0X" become "0X", then strips that prefix.
                    inModbusid = inModbusid.Trim(' ');
                    inModbusid = inModbusid.ToUpperInvariant();
                    inModbusid = inModbusid.Replace("0X", "");
                }

                short modbusid;
                try
                {
                    // The ID is always read as hexadecimal, so "50" gives 80 and "10" gives 16.
                    // Non-hex text, or more than four hex digits, throws and lands in the catch.
                    // Four digits with the top bit set, such as "FFFF", parse to a negative short.
                    modbusid = short.Parse(inModbusid, System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseValidTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                // An existing connector on the port is reused with its own baud rate, so devices
                // with different IDs share one serial link. Only when the port is free is a new
                // connector built from port and baud.
                SPConnector coreConnector = GetExistCoreConnect(inPortName);

                if (coreConnector == null)
                {

                    SerialPortConfig serialPortConfig = new SerialPortConfig();
                    serialPortConfig.PortName = inPortName;
                    serialPortConfig.BaudRate = inBaud;
                    coreConnector = new SPConnector(serialPortConfig);

                }

                // The same ID on the same port is refused, while the same ID on another port is
                // allowed.
                if (GetExistModbusId(inPortName, modbusid))
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = openedEquipmentTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }


                // The name is the port, the baud in decimal and the ID in lowercase hex without
                // prefix. For example, COM3, 9600 and ID 80 give "COM3,9600,50".
                string modbusDeviceName = inPortName + "," + inBaud.ToString() + "," + modbusid.ToString("x");
                DeviceModel deviceModel = DeviceModelFactory.CreateDeviceModel(modbusDeviceName, modbusDeviceName, DeviceOption);
                deviceModel.Connector = coreConnector;
                // ADDR is stored in decimal, the form the duplicate check compares (0x50 is stored
                // as "80").
                deviceModel.SetDeviceData("ADDR", modbusid.ToString());

                return deviceModel;
            }
            else
            {//多设备
                // This path runs the same port, baud and Modbus ID checks as the CAN path, without
                // the CAN baud check.
                if (string.IsNullOrEmpty(inPortName))
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectPortTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                if (inBaud == 0)
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseSelectBaudTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                if (string.IsNullOrEmpty(inModbusid))
                {

                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseEnterTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }
                else
                {
                    // Same normalization as the CAN path: trim spaces, upper-case, drop "0X".
                    inModbusid = inModbusid.Trim(' ');
                    inModbusid = inModbusid.ToUpperInvariant();
                    inModbusid = inModbusid.Replace("0X", "");
                }

                short modbusid;
                try
                {
                    modbusid = short.Parse(inModbusid, System.Globalization.NumberStyles.HexNumber);
                }
                catch
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = PleaseValidTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }

                SPConnector coreConnector = GetExistCoreConnect(inPortName);

                if (coreConnector == null)
                {

                    SerialPortConfig serialPortConfig = new SerialPortConfig();
                    serialPortConfig.PortName = inPortName;
                    serialPortConfig.BaudRate = inBaud;
                    coreConnector = new SPConnector(serialPortConfig);

                }

                // The duplicate-ID check runs against the same port, as in the CAN path.
                if (GetExistModbusId(inPortName, modbusid))
                {
                    HandyControl.Controls.MessageBox.Show(new HandyControl.Data.MessageBoxInfo
                    {
                        Message = openedEquipmentTips.ToString(),
                        Caption = promptTips.ToString(),
                        Button = System.Windows.MessageBoxButton.OK,
                        IconBrushKey = "AccentBrush",
                        IconKey = "AskGeometry"
                    });
                    return null;
                }


                string modbusDeviceName = inPortName + "," + inBaud.ToString() + "," + modbusid.ToString("x");
                DeviceModel deviceModel = DeviceModelFactory.CreateDeviceModel(modbusDeviceName, modbusDeviceName, DeviceOption);
                deviceModel.Connector = coreConnector;
                // Here the address is set through SetAddr with its decimal text, and inCanBaud is
                // stored as decimal text under "_canBaud".
                deviceModel.SetAddr(modbusid.ToString());
                deviceModel.SetDeviceData("_canBaud", inCanBaud.ToString());


                return deviceModel;
            }



        }
    }

}
