using System;
using System.Collections.Generic;
using Wit.Controls.Modular.DataView.Controls;
using Wit.Controls.Modular.IapUpdate;
using Wit.Searcher.Wpf.Searcher.Search.Entity;
using Wit.SDK.Modular.Sensor.Device.Entity;
using Wit.SDK.Modular.Sensor.Modular.Connector.Entity;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Interface;
using Wit.SDK.Modular.Sensor.Modular.Recorder.Role;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Entity;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Interface;
using Wit.SDK.Modular.Sensor.Modular.Searcher.Role;

namespace Wit.IxtaNex.Core.Modular.WitSensor.Entity
{
    /// <summary>
    /// 产品模式
    /// One product mode as read from the product-mode file by WitSensorUtils. The
    /// searcher and the recorders are made once per option, so changes to them last as long as
    /// the option is the current mode.
    /// </summary>
    public class WitProductOption
    {
        /// <summary>
        /// 型号名
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 协议类型
        /// </summary>
        public ProtocolType ProtocolType { get; set; }

        /// <summary>
        /// 读取指令
        /// </summary>
        public List<CmdBean> ReadCmdList { get; set; } = new List<CmdBean>();

        public ConnectionOption ConnectionOption { get; set; } = new ConnectionOption();

        public SearcherOption SearcherOption { get; set; } = new SearcherOption();

        /// <summary>
        /// Set only for a mode whose device panel is the finder panel.
        /// </summary>
        public FinderContextOption FinderContextOption { get; set; }

        public ViewContainerConfig ViewContainerConfig { get; set; } = new ViewContainerConfig();

        public IapUpgradeOption IapUpgradeOption { get; set; } = new IapUpgradeOption();

        /// <summary>
        /// Assembly-qualified name of the configurator class.
        /// </summary>
        public string ConfiguratorTypeName { get; set; }

        public Type ConfiguratorType => Type.GetType(ConfiguratorTypeName, true);

        public DeviceOption DeviceOption => new DeviceOption() { ProtocolType = ProtocolType };

        private List<IRecorder> _RecorderList;
        /// <summary>
        /// 记录器
        /// A text table, the received bytes and the playback rows.
        /// </summary>
        public List<IRecorder> RecorderList
        {
            get
            {
                if (_RecorderList == null)
                    _RecorderList = new List<IRecorder>() { new TextRecorder(), new BinRecorder(), new PlayRecorder() };
                return _RecorderList;
            }
        }

        private AbsSearcher _Searcher;
        /// <summary>
        /// 搜索器
        /// Listens for frames, or asks the Modbus address.
        /// </summary>
        public AbsSearcher Searcher
        {
            get
            {
                if (_Searcher == null)
                    _Searcher = ProtocolType == ProtocolType.ModbusProtocol ? (AbsSearcher)new ModbusSearcher(DeviceOption) : new WitSearcher(DeviceOption);
                return _Searcher;
            }
        }
    }
}
