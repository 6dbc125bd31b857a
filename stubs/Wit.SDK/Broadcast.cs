// Stand-in for the maker's SDK broadcasts (Wit.SDK.Modular.Broadcast): receivers registered by name.
using System.Collections.Generic;
using System.Linq;

namespace Wit.SDK.Modular.Broadcast.Entity
{
    /// <summary>
    /// Named values carried by a broadcast.
    /// </summary>
    public class BroadcastParameter : Dictionary<string, object>
    {
        /// <summary>
        /// A missing key gives null.
        /// </summary>
        public string GetString(string key)
        {
            return TryGetValue(key, out object value) ? value?.ToString() : null;
        }
    }
}

namespace Wit.SDK.Modular.Broadcast.Interface
{
    using Wit.SDK.Modular.Broadcast.Entity;

    public interface IReceiver
    {
        void onReceive(string action, BroadcastParameter broadcastParameter);
    }
}

namespace Wit.SDK.Modular.Broadcast.Context
{
    using Wit.SDK.Modular.Broadcast.Entity;
    using Wit.SDK.Modular.Broadcast.Interface;

    /// <summary>
    /// A broadcast reaches every receiver registered under its name.
    /// </summary>
    public static class AppBroadcastContext
    {
        private static readonly List<KeyValuePair<string, IReceiver>> receivers = new List<KeyValuePair<string, IReceiver>>();

        public static void RegisterReceiver(string action, IReceiver receiver)
        {
            lock (receivers) receivers.Add(new KeyValuePair<string, IReceiver>(action, receiver));
        }

        /// <summary>
        /// Removes the receiver under every name it was registered with.
        /// </summary>
        public static void UnregisterReceiver(IReceiver receiver)
        {
            lock (receivers) receivers.RemoveAll(r => r.Value == receiver);
        }

        public static void SendBroadcast(string action, BroadcastParameter broadcastParameter)
        {
            List<IReceiver> targets;
            lock (receivers) targets = receivers.Where(r => r.Key == action).Select(r => r.Value).ToList();
            foreach (IReceiver receiver in targets) receiver.onReceive(action, broadcastParameter ?? new BroadcastParameter());
        }
    }
}
