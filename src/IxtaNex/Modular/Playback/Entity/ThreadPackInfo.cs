using System.Collections.Generic;

namespace Wit.IxtaNex.Modular.Playback.Entity
{
    /// <summary>
    /// 线程包信息
    /// </summary>
    internal class ThreadPackInfo
    {
        /// <summary>
        /// 数据缓存行
        /// </summary>
        public List<byte[]> BufferDataRow { get; set; } = new List<byte[]>();
        /// <summary>
        /// 启动位置
        /// </summary>
        public int startPlace { get; set; }
        /// <summary>
        /// 数据大小
        /// </summary>
        public int dataSize { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsFinish { get; set; } = false;
    }
}
