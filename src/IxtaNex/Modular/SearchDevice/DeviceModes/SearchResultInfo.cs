/*
 * Describes a device found on one port during a search: its address, iRate, detected protocol and
 * model name. The numbers start at 0, protocolType starts at None and the model name starts empty
 * until the search fills them in.
 */
using Wit.IxtaNex.Modular.SearchDevice.Protocol;

namespace Wit.IxtaNex.Modular.SearchDevice.DeviceModes
{
    /// <summary>
    /// 查询结果
    /// </summary>
    public class SearchResultInfo
    {
        public SearchResultInfo(string sPortName)
        {
            this.sPortName = sPortName;
        }
        public string sPortName { get; set; } = "";
        public int DevAddr { get; set; } = 0;
        public int iRate { get; set; } = 0;
        /// <summary>
        /// 协议类型
        /// </summary>
        public SearchProtocolType protocolType { get; set; } = SearchProtocolType.None;
        public string sDeviceMode { get; set; } = "";
    }
}
