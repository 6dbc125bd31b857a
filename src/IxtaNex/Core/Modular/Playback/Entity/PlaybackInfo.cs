/*
 * Holds the state of a text-based playback: parallel arrays of buffered data rows and info rows, a
 * device-model map, a completion flag, and a file stream that Close releases. DataCount counts
 * only the data rows. The row getters index straight into the arrays and throw on an out-of-range
 * index.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.WitSensor.Entity;
using Wit.SDK.Utils;

namespace Wit.IxtaNex.Core.Modular.Playback.Entity
{
    public class PlaybackInfo
    {
        public FileStream stream;
        public Dictionary<string, DeviceModel> PlaybackDeviceModels { get; set; }
        public bool Completed = false;
        public string[] BufferDataRow = new string[0];
        public string[] BufferInfoRow = new string[0];
        public int DataCount { get { return BufferDataRow.Length; } }

        public PlaybackInfo() { }

        internal void Close()
        {
            if (stream != null)
                stream.Close();
        }

        public string GetInfoRowText(int i)
        {
            return BufferInfoRow[i];
        }
        public string GetDataRowText(int i)
        {
            return BufferDataRow[i];
        }
    }
}
