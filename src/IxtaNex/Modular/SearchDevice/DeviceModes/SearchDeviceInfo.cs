/*
 * Names one device model and holds the conditions that must all pass before GetDeviceMode reports
 * that model.
 */
using System.Collections.Generic;
using Wit.IxtaNex.Modular.SearchDevice.Protocol;

namespace Wit.IxtaNex.Modular.SearchDevice.DeviceModes
{
#pragma warning disable IDE1006 // 命名样式

    public class SearchDeviceInfo
    {
        public string sDeviceMode { get; set; } = "";
        public List<SearchDevModeWhere> searchDevModeWheres { get; set; }
    }
}
