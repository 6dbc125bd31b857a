// Stand-in for the maker's SDK utilities (Wit.SDK.Utils): program folders, deep copy and time stamps.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Wit.SDK.Utils
{
    /// <summary>
    /// Folders under the program's folder, each ending with a separator and created when asked.
    /// </summary>
    public static class AppDirectoryUtils
    {
        private static string GetDir(string name)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string GetConfigDir() => GetDir("Config");
        public static string GetTempDir() => GetDir("Temp");
        public static string GetRecordDir() => GetDir("Record");
        public static string GetAutoUpdateProgramDir() => GetDir("AutoUpdate");
    }

    /// <summary>
    /// Deep copy through XML serialization, so the copy shares no object with the source.
    /// </summary>
    public static class CopyObjectUtils
    {
        public static T CopyOjbect<T>(T source)
        {
            if (source == null) return default(T);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, source);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }

    public static class DateTimeUtils
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
