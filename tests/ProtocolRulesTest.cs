/*
 * Checks the protocol rules Match Products relies on. A streaming frame or a Modbus reply is
 * accepted only when its checksum or CRC is correct. Among models described by register
 * conditions, the first model whose range or prefix holds for the value read is chosen.
 */
using System.Collections.Generic;
using System.IO.Ports;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;
using Wit.SDK.Modular.Sensor.Utils;
using Xunit;

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// The rules Match Products rests on: the frames each protocol takes, and the conditions.
    /// </summary>
    public class ProtocolRulesTest
    {
        private static SearchProtocolType Detect(InterfacePro protocol, byte[] data, SearchResultInfo info)
        {
            // The ref only reaches this helper's own parameter, so the caller sees what the
            // protocol sets on the passed object, not any replacement object.
            return protocol.GetProtocolType(data, ref info);
        }

        [Fact]
        public void FramesWithBadChecksumOrCrcAreNotTaken()
        {
            byte[] frame = { 0x00, 0x55, 0x51, 1, 0, 2, 0, 3, 0, 0xC4, 0x09, 0 };
            // The checksum at index 11 is the byte sum of indices 1 to 10, which leaves out the
            // leading 0x00.
            for (int i = 1; i < 11; i++) frame[11] += frame[i];
            SearchResultInfo info = new SearchResultInfo("p");
            Assert.Equal(SearchProtocolType.WitProtocol, Detect(new WitProtocol(), frame, info));
            frame[11]++;
            Assert.Equal(SearchProtocolType.None, Detect(new WitProtocol(), frame, info));

            // The reply has address 0x51, function 0x03, a byte count of 2 and the value 0x09C4,
            // then the CRC in bytes 5 and 6. The address is read back as DevAddr.
            byte[] reply = Modbus16Utils.AddCrc16(new byte[] { 0x51, 0x03, 0x02, 0x09, 0xC4 });
            Assert.Equal(SearchProtocolType.ModbusProtocol, Detect(new ModbusProtocol(), reply, info));
            Assert.Equal(0x51, info.DevAddr);
            reply[5] ^= 0xFF;
            Assert.Equal(SearchProtocolType.None, Detect(new ModbusProtocol(), reply, new SearchResultInfo("p")));
        }

        private static SearchDeviceInfo Model(string name, string value)
        {
            return new SearchDeviceInfo() { sDeviceMode = name, searchDevModeWheres = new List<SearchDevModeWhere>() { new SearchDevModeWhere() { regAddr = 0x2E, sValue = value, iValueSize = 2 } } };
        }

        [Fact]
        public void FirstModelWhoseRangeOrPrefixHoldsIsTaken()
        {
            SearchDeviceModeList list = new SearchDeviceModeList()
            {
                searchDeviceInfos = new List<SearchDeviceInfo>() { Model("A", "1501~1999"), Model("B", "16"), Model("C", "1400~1500"), Model("D", "15") },
            };
            using (new VirtualDevice("wit", "115200", "1500"))
            using (SerialPort port = new SerialPort(VirtualDevice.PortName, 115200))
            {
                port.Open();
                // The device gives 1500. A's range starts at 1501 and B's prefix is 16, so C's
                // range wins with its upper bound included. Once C is removed, D's prefix 15
                // matches.
                Assert.Equal("C", new WitProtocol().GetDeviceMode(port, list, 0xFF));
                list.searchDeviceInfos.RemoveAt(2);
                Assert.Equal("D", new WitProtocol().GetDeviceMode(port, list, 0xFF));
            }
        }
    }
}
