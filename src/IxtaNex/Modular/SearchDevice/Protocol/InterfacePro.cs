using System.IO.Ports;
using Wit.IxtaNex.Modular.SearchDevice.DeviceModes;

namespace Wit.IxtaNex.Modular.SearchDevice.Protocol
{
    /// <summary>
    /// A protocol handler both recognises the protocol from received bytes and then asks the device
    /// for its model over the open port.
    /// </summary>
    internal interface InterfacePro
    {
        /// <summary>
        /// 获取协议类型
        /// </summary>
        SearchProtocolType GetProtocolType(byte[] datas, ref SearchResultInfo deviceInfo);

        /// <summary>
        /// 获取设备型号
        /// </summary>
        string GetDeviceMode(SerialPort sPort, SearchDeviceModeList searchDeviceModeList, byte DevAddr);
    }

    /// <summary>
    /// 协议类型定义
    /// </summary>
    public enum SearchProtocolType
    {
        /// <summary>
        /// None is last, so it is not the enum's default value; a zero-initialised
        /// SearchProtocolType reads as WitProtocol.
        /// </summary>
        WitProtocol,
        /// <summary>
        /// Modbus
        /// </summary>
        ModbusProtocol,
        /// <summary>
        /// 无效
        /// </summary>
        None,
    }
}
