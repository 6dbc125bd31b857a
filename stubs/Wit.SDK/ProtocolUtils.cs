// Stand-in for the maker's SDK protocol helpers (Wit.SDK.Modular.Sensor.Utils): Modbus and streaming-protocol commands, CRC and checksum, free ports.
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Wit.SDK.Modular.Sensor.Utils
{
    public static class Modbus16Utils
    {
        /// <summary>
        /// CRC-16/Modbus of the first count bytes.
        /// </summary>
        public static ushort GetCrc16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        /// <summary>
        /// Appends the CRC, low byte first.
        /// </summary>
        public static byte[] AddCrc16(byte[] data)
        {
            ushort crc = GetCrc16(data, data.Length);
            byte[] result = new byte[data.Length + 2];
            Array.Copy(data, result, data.Length);
            result[data.Length] = (byte)(crc & 0xFF);
            result[data.Length + 1] = (byte)(crc >> 8);
            return result;
        }

        /// <summary>
        /// Read holding registers (function 3) from the address, for count registers.
        /// </summary>
        public static byte[] GetRead(byte devAddr, ushort reg, ushort count)
        {
            return AddCrc16(new byte[] { devAddr, 0x03, (byte)(reg >> 8), (byte)reg, (byte)(count >> 8), (byte)count });
        }

        /// <summary>
        /// True when the last two bytes are the CRC of the ones before them.
        /// </summary>
        public static bool CheckModbusCrc16(byte[] frame)
        {
            if (frame == null || frame.Length < 3) return false;
            ushort crc = GetCrc16(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)(crc & 0xFF) && frame[frame.Length - 1] == (byte)(crc >> 8);
        }
    }

    public static class WitProtocolUtils
    {
        /// <summary>
        /// Register read of the streaming protocol; the sensor answers with a 0x55 0x5F frame
        /// holding four registers from reg.
        /// </summary>
        public static byte[] GetRead(byte reg)
        {
            return new byte[] { 0xFF, 0xAA, 0x27, reg, 0x00 };
        }

        /// <summary>
        /// True for an 11-byte frame whose last byte is the low byte of the sum of the others.
        /// </summary>
        public static bool CheckSUM(byte[] frame)
        {
            if (frame == null || frame.Length < 11) return false;
            byte sum = 0;
            for (int i = 0; i < 10; i++) sum += frame[i];
            return sum == frame[10];
        }
    }

    public static class SerialPortUtils
    {
        /// <summary>
        /// The ports that can be opened now.
        /// </summary>
        public static string[] GetUnoccupiedPortNames()
        {
            List<string> result = new List<string>();
            foreach (string portName in SerialPort.GetPortNames())
            {
                try
                {
                    using (SerialPort port = new SerialPort(portName))
                    {
                        port.Open();
                        port.Close();
                    }
                    result.Add(portName);
                }
                catch (Exception)
                {
                }
            }
            return result.ToArray();
        }
    }
}
