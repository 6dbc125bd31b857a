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
        /// Takes received bytes; the device is told of each frame decoded.
        /// </summary>
        void Resolve(DeviceModel deviceModel, byte[] data);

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

        /// <summary>The register of the last read command (FF AA 27 reg 00).</summary>
        private int readReg;

        public byte[] MakeCommand(DeviceModel deviceModel, byte[] command)
        {
            if (command.Length >= 5 && command[0] == 0xFF && command[1] == 0xAA && command[2] == 0x27)
                readReg = command[3] | (command[4] << 8);
            return command;
        }

        public void Resolve(DeviceModel deviceModel, byte[] data)
        {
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
                    deviceModel.OnFrameDecoded();
                }
            }
        }

        internal static string F(double value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

        private void Decode(DeviceModel d, byte[] f)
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
                    d.PutDeviceData("Reg" + readReg.ToString("X2"), F(w0, "f0"));
                    d.PutDeviceData("Reg" + (readReg + 1).ToString("X2"), F(w1, "f0"));
                    d.PutDeviceData("Reg" + (readReg + 2).ToString("X2"), F(w2, "f0"));
                    d.PutDeviceData("Reg" + (readReg + 3).ToString("X2"), F(w3, "f0"));
                    break;
            }
        }
    }

    /// <summary>
    /// Modbus RTU: a command is sent to the device's "ADDR", and a read reply (address, 0x03,
    /// count, data, CRC) from that address fills the registers from the one asked for. The
    /// registers that the streaming protocol also sends get its keys and units.
    /// </summary>
    public class ModbusProtocolResolver : IProtocolResolver
    {
        private readonly List<byte> buffer = new List<byte>();

        /// <summary>The first register of the last read command.</summary>
        private int readReg;

        private static byte GetAddr(DeviceModel deviceModel)
        {
            return byte.TryParse(deviceModel.GetDeviceData("ADDR"), out byte addr) ? addr : (byte)0xFF;
        }

        public byte[] MakeCommand(DeviceModel deviceModel, byte[] command)
        {
            if (command.Length >= 3 && command[0] == 0x03)
                readReg = (command[1] << 8) | command[2];
            byte[] frame = new byte[command.Length + 1];
            frame[0] = GetAddr(deviceModel);
            Array.Copy(command, 0, frame, 1, command.Length);
            return Modbus16Utils.AddCrc16(frame);
        }

        public void Resolve(DeviceModel deviceModel, byte[] data)
        {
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
                    for (int i = 0; i + 1 < frame[2]; i += 2)
                        PutRegister(deviceModel, readReg + i / 2, (short)((frame[3 + i] << 8) | frame[4 + i]));
                    deviceModel.OnFrameDecoded();
                }
            }
        }

        private static void PutRegister(DeviceModel d, int reg, short value)
        {
            if (reg >= 0x34 && reg <= 0x36) d.PutDeviceData("Acc" + "XYZ"[reg - 0x34], WitProtocolResolver.F(value / 32768.0 * 16, "f3"));
            else if (reg >= 0x37 && reg <= 0x39) d.PutDeviceData("As" + "XYZ"[reg - 0x37], WitProtocolResolver.F(value / 32768.0 * 2000, "f3"));
            else if (reg >= 0x3D && reg <= 0x3F) d.PutDeviceData("Angle" + "XYZ"[reg - 0x3D], WitProtocolResolver.F(value / 32768.0 * 180, "f2"));
            else if (reg == 0x40) d.PutDeviceData("T", WitProtocolResolver.F(value / 100.0, "f2"));
            else d.PutDeviceData("Reg" + reg.ToString("X2"), value.ToString());
        }
    }
}
