/*
 * Turns a recorded playback file into a PlaybackInfo. Only the lines holding the ">>>" marker are
 * kept as the buffered rows. One playback device model is then made for each distinct name found
 * before the marker. The models use the device option of WitApplication.NowMode, so a mode must be
 * set before loading. A read error is written to the debug output and returns the result with no
 * rows or devices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Core.Modular.Playback.Entity;
using Wit.SDK.Modular.Sensor.Device;
using Wit.SDK.Modular.Sensor.Device.Utils;

namespace Wit.GenSoftware.Modular.Playback.Utils
{
    /// <summary>
    /// 回放文件工具
    /// </summary>
    public static class PlaybackUtils
    {
        /// <summary>
        /// Reads the rows "name&gt;&gt;&gt;key=value,..." of a .play file, with one playback
        /// device per recorded name, keyed "name.Play". A missing file, or one with no such row,
        /// gives Completed false.
        /// </summary>
        public static PlaybackInfo LoadFile(string filePath)
        {
            PlaybackInfo playbackInfo = new PlaybackInfo();
            // The dictionary is made before any early return, so callers get an empty dictionary
            // rather than null even when the file is missing or unreadable.
            playbackInfo.PlaybackDeviceModels = new Dictionary<string, DeviceModel>();
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) return playbackInfo;
            try
            {
                playbackInfo.BufferDataRow = File.ReadAllLines(filePath).Where(r => r.Contains(">>>")).ToArray();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return playbackInfo;
            }
            foreach (string row in playbackInfo.BufferDataRow)
            {
                // For a row "IMU1>>>..." the key is "IMU1.Play". Every kept row contains the
                // marker, so IndexOf cannot return -1 here.
                string key = row.Substring(0, row.IndexOf(">>>")) + ".Play";
                // Later rows with a name already seen are skipped, so each recorded name gets
                // exactly one device model.
                if (playbackInfo.PlaybackDeviceModels.ContainsKey(key)) continue;
                DeviceModel deviceModel = DeviceModelFactory.CreateDeviceModel(key, key, WitApplication.NowMode.DeviceOption);
                deviceModel.IsPlaybackDevice = true;
                playbackInfo.PlaybackDeviceModels.Add(key, deviceModel);
            }
            // Completed follows DataCount, not the number of device models.
            playbackInfo.Completed = playbackInfo.DataCount > 0;
            return playbackInfo;
        }
    }
}
