// Stand-in for the maker's SDK device model (Wit.SDK.Modular.Sensor.Device): device data, opening over a connector, timed reads and decoding of received bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Device.Modular.ProtocolResolver.Role;
using Wit.SDK.Modular.Sensor.Modular.Connector.Interface;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context;
using Wit.SDK.Utils;

namespace Wit.SDK.Modular.Sensor.Device.Entity
{
    /// <summary>
    /// One read command: text, or hex bytes when sendHex; a new line is added when sendNewLine.
    /// </summary>
    public class CmdBean
    {
        public string sendData { get; set; } = "";
        public bool sendHex { get; set; }
        public bool sendNewLine { get; set; }
    }

    public enum ProtocolType
    {
        /// <summary>11-byte frames 0x55, type, 8 data bytes, checksum, sent by the sensor.</summary>
        WitProtocol,
        /// <summary>Modbus RTU read replies from the device's address.</summary>
        ModbusProtocol,
    }

    /// <summary>
    /// What a device of a product mode speaks.
    /// </summary>
    public class DeviceOption
    {
        public ProtocolType ProtocolType { get; set; }
    }
}

namespace Wit.SDK.Modular.Sensor.Device
{
    public class DeviceEvents
    {
        public delegate void OnListenKeyUpdateHandler(DeviceModel deviceModel);
        public delegate void OnReceiveDataHandler(DeviceModel deviceModel, byte[] data);
    }

    /// <summary>
    /// A device: its data by key, its connector and its protocol. While open, it sends each
    /// DataProcessorContext.ReadCmdList command every AutoReadInterval ms, and the bytes it
    /// receives are decoded into its data.
    /// </summary>
    public class DeviceModel
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public IConnector Connector { get; set; }
        public bool IsOpen { get; private set; }
        public bool IsPlaybackDevice { get; set; }

        /// <summary>Raised after data keys changed.</summary>
        public event DeviceEvents.OnListenKeyUpdateHandler OnListenKeyUpdate;

        /// <summary>Raised with every chunk of bytes the device takes in.</summary>
        public event DeviceEvents.OnReceiveDataHandler OnReceiveData;

        private readonly Dictionary<string, string> deviceData = new Dictionary<string, string>();
        private readonly IProtocolResolver resolver;
        private Thread readThread;

        public DeviceModel(string deviceId, string deviceName, DeviceOption deviceOption)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            resolver = deviceOption?.ProtocolType == ProtocolType.ModbusProtocol ? (IProtocolResolver)new ModbusProtocolResolver() : new WitProtocolResolver();
        }

        #region 数据

        /// <summary>
        /// Sets one key and raises OnListenKeyUpdate.
        /// </summary>
        public void SetDeviceData(string key, string value)
        {
            PutDeviceData(key, value);
            OnListenKeyUpdate?.Invoke(this);
        }

        /// <summary>
        /// Sets one key without raising the update event.
        /// </summary>
        public void PutDeviceData(string key, string value)
        {
            lock (deviceData) deviceData[key] = value;
        }

        /// <summary>
        /// A key never set gives null.
        /// </summary>
        public string GetDeviceData(string key)
        {
            lock (deviceData) return deviceData.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>
        /// A copy of all keys and values in the order they were first set.
        /// </summary>
        public List<KeyValuePair<string, string>> GetDeviceDataList()
        {
            lock (deviceData) return deviceData.ToList();
        }

        /// <summary>
        /// Stores the Modbus address, in decimal text, under "ADDR".
        /// </summary>
        public void SetAddr(string addr)
        {
            SetDeviceData("ADDR", addr);
        }

        #endregion

        #region 连接

        public void SetSerialPortBaud(int baud)
        {
            if (Connector is SPConnector spConnector)
            {
                spConnector.SerialPortConfig.BaudRate = baud;
                spConnector.SerialPort.BaudRate = baud;
            }
        }

        /// <summary>
        /// A playback device opens without a connector; any other opens its connector and starts
        /// the timed reads. An open device whose connector was closed opens the connector again.
        /// </summary>
        public void OpenDevice()
        {
            if (!IsPlaybackDevice && Connector != null)
            {
                Connector.Open();
                Connector.OnReceiveData -= OnDataReceived;
                Connector.OnReceiveData += OnDataReceived;
            }
            if (IsOpen) return;
            IsOpen = true;
            if (!IsPlaybackDevice && Connector != null)
            {
                readThread = new Thread(ReadThread) { IsBackground = true };
                readThread.Start();
            }
        }

        /// <summary>
        /// The connector closes only when no other open device shares it.
        /// </summary>
        public void CloseDevice()
        {
            if (!IsOpen) return;
            IsOpen = false;
            if (Connector != null)
            {
                Connector.OnReceiveData -= OnDataReceived;
                bool shared = DeviceManager.DeviceManager.GetInstance().DeviceModels.Any(d => d != this && d.IsOpen && d.Connector == Connector);
                if (!shared) Connector.Close();
            }
        }

        private void ReadThread()
        {
            while (IsOpen)
            {
                List<CmdBean> cmdList = DataProcessorContext.ReadCmdList;
                for (int i = 0; IsOpen && cmdList != null && i < cmdList.Count; i++)
                {
                    try
                    {
                        SendCmd(cmdList[i]);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex.Message);
                    }
                    Thread.Sleep(Math.Max(1, DataProcessorContext.AutoReadInterval));
                }
                if (cmdList == null || cmdList.Count == 0) Thread.Sleep(Math.Max(1, DataProcessorContext.AutoReadInterval));
            }
        }

        /// <summary>
        /// Sends one command. A hex Modbus command is given without address and CRC; the device
        /// adds its own address and the CRC.
        /// </summary>
        private void SendCmd(CmdBean cmd)
        {
            byte[] data;
            if (cmd.sendHex)
            {
                string hex = (cmd.sendData ?? "").Replace(" ", "").Replace("0x", "").Replace("0X", "");
                data = new byte[hex.Length / 2];
                for (int i = 0; i < data.Length; i++) data[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
                data = resolver.MakeCommand(this, data);
            }
            else
            {
                data = Encoding.ASCII.GetBytes(cmd.sendData ?? "");
            }
            if (cmd.sendNewLine) data = data.Concat(new byte[] { 0x0D, 0x0A }).ToArray();
            Connector?.SendData(data);
        }

        #endregion

        /// <summary>
        /// Bytes from the connector or a playback: decoded by the protocol into device data.
        /// </summary>
        public void OnDataReceived(byte[] data)
        {
            if (data == null || data.Length == 0) return;
            OnReceiveData?.Invoke(this, data);
            resolver.Resolve(this, data);
        }

        /// <summary>
        /// One update for each frame the protocol decodes.
        /// </summary>
        internal void OnFrameDecoded()
        {
            PutDeviceData("Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            OnListenKeyUpdate?.Invoke(this);
        }
    }
}

namespace Wit.SDK.Modular.Sensor.Device.Utils
{
    using Wit.SDK.Modular.Sensor.Device;

    public static class DeviceModelFactory
    {
        public static DeviceModel CreateDeviceModel(string deviceId, string deviceName, DeviceOption deviceOption)
        {
            return new DeviceModel(deviceId, deviceName, deviceOption);
        }

        /// <summary>
        /// A device with a time-stamp id and name.
        /// </summary>
        public static DeviceModel CreateDeviceModel(DeviceOption deviceOption)
        {
            string id = DateTimeUtils.GetTimeStamp().ToString() + "." + Guid.NewGuid().ToString("N").Substring(0, 4);
            return new DeviceModel(id, id, deviceOption);
        }
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.DataProcessor.Context
{
    public static class DataProcessorContext
    {
        public const int DefaultAutoReadInterval = 200;

        /// <summary>Milliseconds between two read commands.</summary>
        public static int AutoReadInterval { get; set; } = DefaultAutoReadInterval;

        public static List<CmdBean> ReadCmdList { get; set; } = new List<CmdBean>();
    }
}
