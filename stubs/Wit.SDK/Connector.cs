// Stand-in for the maker's SDK connectors (Wit.SDK.Modular.Sensor.Modular.Connector): a serial port shared by the devices on it.
using System;
using System.IO.Ports;
using System.Threading;
using Wit.Framework.Communicate.Serial.Entity;

namespace Wit.Framework.Communicate.Serial.Entity
{
    /// <summary>
    /// Serial settings of a product mode.
    /// </summary>
    public class SerialPortOption
    {
        public bool DTREnable { get; set; }
        public int DefaultBaud { get; set; } = 9600;
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Connector.Entity
{
    public interface IConnectConfig { }

    public class SerialPortConfig : IConnectConfig
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; } = 9600;
        public bool DTREnable { get; set; }
    }

    public class CanOption
    {
        public bool IsCan { get; set; }
    }

    /// <summary>
    /// How a product mode connects: one device per port, or several addressed devices on one
    /// port, over CAN or not.
    /// </summary>
    public class ConnectionOption
    {
        public bool IsMulti { get; set; }
        public CanOption canOption { get; set; } = new CanOption();
        public SerialPortOption SerialPortOption { get; set; } = new SerialPortOption();
        public int DefaultId { get; set; }
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Connector.Interface
{
    using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;

    public delegate void ReceiveDataHandler(byte[] data);

    public interface IConnector
    {
        event ReceiveDataHandler OnReceiveData;
        void Open();
        void Close();
        void SendData(byte[] data);
        IConnectConfig GetConfig();
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Connector.Role
{
    using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
    using Wit.SDK.Modular.Sensor.Modular.Connector.Interface;

    /// <summary>
    /// A connector over a System.IO.Ports.SerialPort made from its config. While the port is
    /// open a reader thread hands the received bytes to every listener of OnReceiveData.
    /// </summary>
    public class SPConnector : IConnector
    {
        public SerialPortConfig SerialPortConfig { get; private set; }
        public SerialPort SerialPort { get; private set; }
        public event ReceiveDataHandler OnReceiveData;
        private readonly object sendLock = new object();

        public SPConnector(SerialPortConfig serialPortConfig)
        {
            SerialPortConfig = serialPortConfig;
            SerialPort = new SerialPort(serialPortConfig.PortName, serialPortConfig.BaudRate);
        }

        /// <summary>
        /// Opens the port at the config's rate and DTR; an open port is left as it is.
        /// </summary>
        public void Open()
        {
            if (SerialPort.IsOpen) return;
            SerialPort.PortName = SerialPortConfig.PortName;
            SerialPort.BaudRate = SerialPortConfig.BaudRate;
            SerialPort.DtrEnable = SerialPortConfig.DTREnable;
            SerialPort.Open();
            new Thread(ReadThread) { IsBackground = true }.Start(SerialPort);
        }

        public void Close()
        {
            if (SerialPort.IsOpen) SerialPort.Close();
        }

        public void SendData(byte[] data)
        {
            lock (sendLock)
            {
                if (SerialPort.IsOpen) SerialPort.Write(data, 0, data.Length);
            }
        }

        public IConnectConfig GetConfig()
        {
            return SerialPortConfig;
        }

        private void ReadThread(object port)
        {
            SerialPort serialPort = (SerialPort)port;
            try
            {
                while (serialPort.IsOpen)
                {
                    int count = serialPort.BytesToRead;
                    if (count <= 0)
                    {
                        Thread.Sleep(5);
                        continue;
                    }
                    byte[] data = new byte[count];
                    int read = serialPort.Read(data, 0, count);
                    if (read < count) Array.Resize(ref data, read);
                    OnReceiveData?.Invoke(data);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Connector.Interface
{
    /// <summary>
    /// A listener of received bytes.
    /// </summary>
    public interface DataReceivedInterface
    {
        void OnDataReceived(byte[] data);
    }
}
