/*
 * Starts the vdev helper process on a fixed port path for the length of one test and stops it on
 * Dispose. Test parallelization is turned off for the whole assembly because every test shares
 * this path and the application's static state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Wit.IxtaNex.Tests
{
    /// <summary>
    /// Runs the virtual serial device of stubs/VirtualDevice at a port name for one test.
    /// </summary>
    public sealed class VirtualDevice : IDisposable
    {
        public const string PortName = "/dev/ttyUSB9";
        private readonly Process process;

        public VirtualDevice(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdev"), PortName + " " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // The child process starts without the host's LD_PRELOAD.
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            process = Process.Start(info);
            // Reading one line waits for the helper's first output before the test goes on.
            process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Sends a command at the rate and gives the answer.
        /// </summary>
        public static string Ask(int baud, string command)
        {
            using (SerialPort port = new SerialPort(PortName, baud))
            {
                port.Open();
                port.Write(command);
                Thread.Sleep(300);
                return port.ReadExisting();
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            // The port path is deleted only after the helper has exited.
            File.Delete(PortName);
        }
    }
}
