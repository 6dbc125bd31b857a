using System;
using System.Collections.Generic;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Frames of the streaming protocol: 0x55, type, four little-endian words, checksum.
    /// </summary>
    public static class Frames
    {
        public static byte[] Frame(byte type, short w0, short w1, short w2, short w3)
        {
            List<byte> frame = new List<byte>() { 0x55, type };
            foreach (short w in new[] { w0, w1, w2, w3 }) frame.AddRange(BitConverter.GetBytes(w));
            byte sum = 0;
            foreach (byte b in frame) sum += b;
            frame.Add(sum);
            return frame.ToArray();
        }

        /// <summary>
        /// Acceleration 8 g, angular speed 1000 deg/s, angle 90 deg at 25.00 degrees: half of
        /// each full scale on x.
        /// </summary>
        public static byte[] Group()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(Frame(0x51, 16384, 0, -16384, 2500));
            bytes.AddRange(Frame(0x52, 16384, 0, 0, 2500));
            bytes.AddRange(Frame(0x53, 16384, 0, 0, 2500));
            return bytes.ToArray();
        }
    }
}
