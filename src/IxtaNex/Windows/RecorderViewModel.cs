using System.Collections.Generic;
using System.Linq;
using Wit.IxtaNex.Core.Context;
using Wit.IxtaNex.Modular.Recorder.Forms;
using Wit.SDK.Modular.Aop.Attribute;
using Wit.SDK.Modular.Broadcast.Context;
using Wit.SDK.Modular.Broadcast.Entity;
using Wit.SDK.Modular.Sensor.DeviceManager;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Interface;
using Wit.SDK.Utils;

namespace Wit.IxtaNex.Windows
{
    /// <summary>
    /// 记录器
    /// Records the devices of the device manager with the recorders of the current mode.
    /// </summary>
    [Compoment]
    public class RecorderViewModel
    {
        /// <summary>
        /// The recorders of the current mode and whether each records.
        /// </summary>
        private Dictionary<AbsRecorder, bool> EnabledRecorderDict = new Dictionary<AbsRecorder, bool>();

        /// <summary>
        /// 是否正在记录
        /// </summary>
        public bool Recording { get; private set; }

        /// <summary>
        /// Takes the recorders of the current mode, all enabled; a running record is stopped
        /// first, the way the menu stops it, so that the menu and status bar follow.
        /// </summary>
        public void LoadData()
        {
            if (Recording) Toggle();
            EnabledRecorderDict = WitApplication.NowMode.RecorderList.OfType<AbsRecorder>().ToDictionary(r => r, r => true);
        }

        public Dictionary<AbsRecorder, bool> GetEnabledRecorderDict()
        {
            return EnabledRecorderDict;
        }

        /// <summary>
        /// Every enabled recorder records the current devices into the record folder, all under
        /// one time-stamp name.
        /// </summary>
        public void Start()
        {
            string name = DateTimeUtils.GetTimeStamp().ToString();
            foreach (AbsRecorder recorder in EnabledRecorderDict.Where(p => p.Value).Select(p => p.Key))
            {
                recorder.Init(WitApplication.RecordDir, WitApplication.NowMode.Model, DeviceManager.GetInstance().DeviceModels);
                recorder.StartRecord(name);
            }
            Recording = true;
        }

        public void Stop()
        {
            foreach (AbsRecorder recorder in EnabledRecorderDict.Keys)
            {
                recorder.StopRecord();
            }
            Recording = false;
        }

        /// <summary>
        /// Goes through the "RecordConfigurator" broadcast, so that the menu also shows the record
        /// state.
        /// </summary>
        public void Toggle()
        {
            AppBroadcastContext.SendBroadcast("RecordConfigurator", new BroadcastParameter());
        }

        /// <summary>
        /// 记录设置
        /// The recorders and the merging of split record files.
        /// </summary>
        public void ShowSetting()
        {
            using (FrmFileMerge frmFileMerge = new FrmFileMerge(this))
            {
                frmFileMerge.ShowDialog();
            }
        }
    }
}
