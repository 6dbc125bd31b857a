/*
 * One model-matching condition: the register to read, the expected value or range, and the value's
 * byte size.
 */
using Wit.IxtaNex.Modular.SearchDevice.Protocol;

namespace Wit.IxtaNex.Modular.SearchDevice.DeviceModes
{
#pragma warning disable IDE1006 // 命名样式

    public class SearchDevModeWhere
    {
        public byte regAddr { get; set; }
        public string sValue { get; set; }
        public int iValueSize { get; set; }
    }
}
