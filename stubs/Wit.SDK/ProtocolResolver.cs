// Stand-in for the maker's SDK protocol resolvers (Wit.SDK.Modular.Sensor.Device.Modular.ProtocolResolver): received bytes into device data.
using System;
using System.Collections.Generic;
using System.Globalization;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Utils;

namespace Wit.SDK.Modular.Sensor.Device.Modular.ProtocolResolver.Role
{
    public interface IProtocolResolver
    {
        /// <summary>
        /// Takes received bytes; true when device data changed.
        /// </summary>
        bool Resolve(DeviceModel deviceModel, byte[] data);

        /// <summary>
        /// The bytes to send for a hex read command.
        /// </summary>
        byte[] MakeCommand(DeviceModel deviceModel, byte[] command);
    }

    /// <summary>
    /// The streaming protocol: 11-byte frames 0x55, type, four little-endian words, checksum.
    /// A frame with a bad checksum is dropped byte by byte until the next 0x55.
    /// </summary>
    public class WitProtocolResolver : IProtocolResolver
    {
        private readonly List<byte> buffer = new List<byte>();

        public byte[] MakeCommand(DeviceModel deviceModel, byte[] command)
        {
            return command;
        }

        public bool Resolve(DeviceModel deviceModel, byte[] data)
        {
            bool updated = false;
            lock (buffer)
            {
                buffer.AddRange(data);
                while (buffer.Count >= 11)
                {
                    if (buffer[0] != 0x55) { buffer.RemoveAt(0); continue; }
                    byte[] frame = buffer.GetRange(0, 11).ToArray();
                    if (!WitProtocolUtils.CheckSUM(frame)) { buffer.RemoveAt(0); continue; }
                    buffer.RemoveRange(0, 11);
                    Decode(deviceModel, frame);
                    updated = true;
                }
            }
            return updated;
        }

        private static string F(double value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

        private static void Decode(DeviceModel d, byte[] f)
        {
            double w0 = BitConverter.ToInt16(f, 2), w1 = BitConverter.ToInt16(f, 4), w2 = BitConverter.ToInt16(f, 6), w3 = BitConverter.ToInt16(f, 8);
            switch (f[1])
            {
                case 0x50:
                    d.PutDeviceData("ChipTime", string.Format("{0}-{1}-{2} {3}:{4}:{5}.{6:000}", 2000 + f[2], f[3], f[4], f[5], f[6], f[7], BitConverter.ToInt16(f, 8)));
                    break;
                case 0x51:
                    d.PutDeviceData("AccX", F(w0 / 32768.0 * 16, "f3"));
                    d.PutDeviceData("AccY", F(w1 / 32768.0 * 16, "f3"));
                    d.PutDeviceData("AccZ", F(w2 / 32768.0 * 16, "f3"));
                    d.PutDeviceData("T", F(w3 / 100.0, "f2"));
                    break;
                case 0x52:
                    d.PutDeviceData("AsX", F(w0 / 32768.0 * 2000, "f3"));
                    d.PutDeviceData("AsY", F(w1 / 32768.0 * 2000, "f3"));
                    d.PutDeviceData("AsZ", F(w2 / 32768.0 * 2000, "f3"));
                    break;
                case 0x53:
                    d.PutDeviceData("AngleX", F(w0 / 32768.0 * 180, "f2"));
                    d.PutDeviceData("AngleY", F(w1 / 32768.0 * 180, "f2"));
                    d.PutDeviceData("AngleZ", F(w2 / 32768.0 * 180, "f2"));
                    break;
                case 0x54:
                    d.PutDeviceData("HX", F(w0, "f0"));
                    d.PutDeviceData("HY", F(w1, "f0"));
                    d.PutDeviceData("HZ", F(w2, "f0"));
                    break;
                case 0x55:
                    d.PutDeviceData("D0", F(w0, "f0"));
                    d.PutDeviceData("D1", F(w1, "f0"));
                    d.PutDeviceData("D2", F(w2, "f0"));
                    d.PutDeviceData("D3", F(w3, "f0"));
                    break;
                case 0x56:
                    d.PutDeviceData("P", BitConverter.ToInt32(f, 2).ToString());
                    d.PutDeviceData("H", F(BitConverter.ToInt32(f, 6) / 100.0, "f2"));
                    break;
                case 0x57:
                    d.PutDeviceData("Lon", F(BitConverter.ToInt32(f, 2) / 10000000.0, "f6"));
                    d.PutDeviceData("Lat", F(BitConverter.ToInt32(f, 6) / 10000000.0, "f6"));
                    break;
                case 0x58:
                    d.PutDeviceData("GPSHeight", F(w0 / 10.0, "f1"));
                    d.PutDeviceData("GPSYaw", F(w1 / 10.0, "f1"));
                    break;
                case 0x5F:
                    // A register read reply holds four registers from the one last asked for.
                    int reg = int.TryParse(d.GetDeviceData("ReadReg"), out int r) ? r : 0;
                    d.PutDeviceData("Reg" + reg.ToString("X2"), F(w0, "f0"));
                    d.PutDeviceData("Reg" + (reg + 1).ToString("X2"), F(w1, "f0"));
                    d.PutDeviceData("Reg" + (reg + 2).ToString("X2"), F(w2, "f0"));
                    d.PutDeviceData("Reg" + (reg + 3).ToString("X2"), F(w3, "f0"));
                    break;
            }
        }
    }

    /// <summary>
    /// Modbus RTU: a command is sent to the device's "ADDR", and a read reply (address, 0x03,
    /// count, data, CRC) from that address fills the registers from the one asked for.
    /// </summary>
    public class ModbusProtocolResolver : IProtocolResolver
    {
        private readonly List<byte> buffer = new List<byte>();

        private static byte GetAddr(DeviceModel deviceModel)
        {
            return byte.TryParse(deviceModel.GetDeviceData("ADDR"), out byte addr) ? addr : (byte)0xFF;
        }

        public byte[] MakeCommand(DeviceModel deviceModel, byte[] command)
        {
            if (command.Length >= 3 && command[0] == 0x03)
                deviceModel.PutDeviceData("ReadReg", ((command[1] << 8) | command[2]).ToString());
            byte[] frame = new byte[command.Length + 1];
            frame[0] = GetAddr(deviceModel);
            Array.Copy(command, 0, frame, 1, command.Length);
            return Modbus16Utils.AddCrc16(frame);
        }

        public bool Resolve(DeviceModel deviceModel, byte[] data)
        {
            bool updated = false;
            byte addr = GetAddr(deviceModel);
            lock (buffer)
            {
                buffer.AddRange(data);
                while (buffer.Count >= 5)
                {
                    if (buffer[0] != addr || buffer[1] != 0x03 || buffer[2] == 0) { buffer.RemoveAt(0); continue; }
                    int length = buffer[2] + 5;
                    if (buffer.Count < length) break;
                    byte[] frame = buffer.GetRange(0, length).ToArray();
                    if (!Modbus16Utils.CheckModbusCrc16(frame)) { buffer.RemoveAt(0); continue; }
                    buffer.RemoveRange(0, length);
                    int reg = int.TryParse(deviceModel.GetDeviceData("ReadReg"), out int r) ? r : 0;
                    for (int i = 0; i + 1 < frame[2]; i += 2)
                        deviceModel.PutDeviceData("Reg" + (reg + i / 2).ToString("X2"), ((short)((frame[3 + i] << 8) | frame[4 + i])).ToString());
                    updated = true;
                }
            }
            return updated;
        }
    }
}
