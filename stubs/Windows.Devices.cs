// Plain stand-in for WinRT's device watcher (Windows.Devices.Enumeration), LampArray lighting
// devices (Windows.Devices.Lights), Windows.Foundation.TypedEventHandler and Windows.UI.Color,
// which exist only on Windows, with only the members that Dynamic_Lighting_Device_Class calls.
// The devices connected are read from the text file that the environment variable
// LAMPARRAY_DEVICES names, one device a line: Id|Name|Kind|IsEnabled (Kind a LampArrayKind name,
// IsEnabled true or false); unset means no devices. SetColor prints the colour it would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Lights;
using Windows.Foundation;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }
}

namespace Windows.Devices.Lights
{
    public enum LampArrayKind
    {
        Undefined,
        Keyboard,
        Mouse,
        Chassis,
    }

    public class LampArray
    {
        internal string Id;
        internal string Name;

        public bool IsEnabled { get; private set; }
        public LampArrayKind LampArrayKind { get; private set; }

        public static string GetDeviceSelector()
        {
            return "LampArray";
        }

        /// <summary>
        /// The device of the file's line with this Id, or null where no line has it.
        /// </summary>
        public static Task<LampArray> FromIdAsync(string deviceId)
        {
            return Task.FromResult(Connected_Devices().Find(v => v.Id == deviceId));
        }

        public void SetColor(Windows.UI.Color desiredColor)
        {
            Console.WriteLine($"LampArray {Id}: SetColor #{desiredColor.A:X2}{desiredColor.R:X2}{desiredColor.G:X2}{desiredColor.B:X2}");
        }

        internal static List<LampArray> Connected_Devices()
        {
            List<LampArray> Devices = new List<LampArray>();
            string Devices_File = Environment.GetEnvironmentVariable("LAMPARRAY_DEVICES");
            if (string.IsNullOrEmpty(Devices_File))
            {
                return Devices;
            }
            foreach (string Line in File.ReadAllLines(Devices_File))
            {
                if (Line.Trim().Length == 0)
                {
                    continue;
                }
                string[] Fields = Line.Split('|');
                Devices.Add(new LampArray
                {
                    Id = Fields[0],
                    Name = Fields[1],
                    LampArrayKind = Enum.Parse<LampArrayKind>(Fields[2]),
                    IsEnabled = bool.Parse(Fields[3]),
                });
            }
            return Devices;
        }
    }
}

namespace Windows.Devices.Enumeration
{
    public class DeviceInformation
    {
        public string Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Every device of the file is a LampArray, so the selector leaves none out.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter)
        {
            return new DeviceWatcher();
        }

        internal DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }

    public class DeviceInformationUpdate
    {
        public string Id { get; private set; }
    }

    public class DeviceWatcher
    {
        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;

        // No device leaves or changes here: these are never raised.
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed { add { } remove { } }
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated { add { } remove { } }

        /// <summary>
        /// Returns at once; Added is then raised for each device, in the file's order, on a thread
        /// of the watcher's own.
        /// </summary>
        public void Start()
        {
            Thread Watcher_Thread = new Thread(() =>
            {
                foreach (LampArray v in LampArray.Connected_Devices())
                {
                    Added?.Invoke(this, new DeviceInformation(v.Id, v.Name));
                }
            });
            Watcher_Thread.IsBackground = true;
            Watcher_Thread.Start();
        }
    }
}
