// Stand-in for the maker's SDK device searcher (Wit.SDK.Modular.Sensor.Modular.Searcher): probes serial ports at a list of rates.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Device.Utils;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Role;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Entity;
using Wit.SDK.Modular.Sensor.Utils;

namespace Wit.SDK.Modular.Sensor.Modular.Searcher.Entity
{
    public class SearcherOption
    {
        /// <summary>Rates tried on each port, in order.</summary>
        public List<int> Bauds { get; set; } = new List<int>();
        public string[] PortNames { get; set; } = new string[0];
        /// <summary>Modbus address asked by the probe.</summary>
        public int DefaultId { get; set; }
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Searcher.Interface
{
    public delegate void SearchLogHandler(string log, params object[] args);

    /// <summary>
    /// BeginStart probes every port of the option at its rates in order, and keeps a device for
    /// each port that answers in the protocol; it returns when the probe is done or stopped.
    /// </summary>
    public abstract class AbsSearcher
    {
        public event SearchLogHandler SearchLogEvent;
        private readonly List<DeviceModel> result = new List<DeviceModel>();
        private volatile bool searching;
        private volatile bool stopping;

        protected DeviceOption DeviceOption { get; }

        protected AbsSearcher(DeviceOption deviceOption)
        {
            DeviceOption = deviceOption;
        }

        public List<DeviceModel> GetResult()
        {
            lock (result) return new List<DeviceModel>(result);
        }

        public bool IsSearching() => searching;

        public void Stop()
        {
            stopping = true;
        }

        protected void Log(string log, params object[] args)
        {
            SearchLogEvent?.Invoke(log, args);
        }

        public void BeginStart(SearcherOption option)
        {
            lock (result) result.Clear();
            searching = true;
            stopping = false;
            try
            {
                foreach (string portName in option.PortNames)
                {
                    foreach (int baud in option.Bauds)
                    {
                        if (stopping) return;
                        Log("{0} {1}", portName, baud);
                        if (ProbePort(portName, baud, option))
                        {
                            SerialPortConfig config = new SerialPortConfig() { PortName = portName, BaudRate = baud };
                            DeviceModel deviceModel = DeviceModelFactory.CreateDeviceModel(portName, portName, DeviceOption);
                            deviceModel.Connector = new SPConnector(config);
                            lock (result) result.Add(deviceModel);
                            break;
                        }
                    }
                }
            }
            finally
            {
                searching = false;
            }
        }

        private bool ProbePort(string portName, int baud, SearcherOption option)
        {
            try
            {
                using (SerialPort port = new SerialPort(portName, baud))
                {
                    port.Open();
                    port.DiscardInBuffer();
                    return Probe(port, option);
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// True when the device on the open port answers.
        /// </summary>
        protected abstract bool Probe(SerialPort port, SearcherOption option);

        protected static byte[] ReadFor(SerialPort port, int milliseconds)
        {
            Thread.Sleep(milliseconds);
            byte[] data = new byte[port.BytesToRead];
            int read = port.Read(data, 0, data.Length);
            Array.Resize(ref data, read);
            return data;
        }
    }
}

namespace Wit.SDK.Modular.Sensor.Modular.Searcher.Role
{
    using Wit.SDK.Modular.Sensor.Modular.Searcher.Interface;

    /// <summary>
    /// Listens for a frame of the streaming protocol with a good checksum.
    /// </summary>
    public class WitSearcher : AbsSearcher
    {
        public WitSearcher(DeviceOption deviceOption) : base(deviceOption) { }

        protected override bool Probe(SerialPort port, SearcherOption option)
        {
            byte[] data = ReadFor(port, 300);
            for (int i = 0; i + 11 <= data.Length; i++)
            {
                if (data[i] != 0x55) continue;
                byte[] frame = new byte[11];
                Array.Copy(data, i, frame, 0, 11);
                if (WitProtocolUtils.CheckSUM(frame)) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Asks the option's address for one register and waits for a reply with a good CRC.
    /// </summary>
    public class ModbusSearcher : AbsSearcher
    {
        public ModbusSearcher(DeviceOption deviceOption) : base(deviceOption) { }

        protected override bool Probe(SerialPort port, SearcherOption option)
        {
            byte[] cmd = Modbus16Utils.GetRead((byte)option.DefaultId, 0x2e, 1);
            port.Write(cmd, 0, cmd.Length);
            byte[] data = ReadFor(port, 200);
            return data.Length >= 7 && data[0] == (byte)option.DefaultId && Modbus16Utils.CheckModbusCrc16(data);
        }
    }
}
