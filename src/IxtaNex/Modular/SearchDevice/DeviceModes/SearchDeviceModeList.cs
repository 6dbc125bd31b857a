/*
 * Root of the model search list; GetDeviceMode tries its entries in order and returns the first
 * fully matched model.
 */
using System.Collections.Generic;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;

namespace Wit.IxtaNex.Modular.SearchDevice.DeviceModes
{
#pragma warning disable IDE1006 // 命名样式

    /// <summary>
    /// 搜索列表
    /// </summary>
    public class SearchDeviceModeList
    {
        public List<SearchDeviceInfo> searchDeviceInfos { get; set; }
    }
}
