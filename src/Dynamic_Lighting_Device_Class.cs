/*
 * Finds lamp-array lighting devices through a DeviceWatcher. The Added handler builds a capability
 * descriptor for IDs containing one of four listed substrings. Add_To_Device_List opens the
 * LampArray, sets a category from its kind, numbers and stores it, then raises
 * Device_Change_Event. Set_To_All_Device and Get_All_Device_Cap_Json read the stored list under
 * its lock. Nothing happens until Get_Device_List starts the watcher.
 */
using IXTELIO_Comm_Fun;
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration;
using Windows.Devices.Lights;
using Windows.UI;

namespace TORNEREN
{
    public class Dynamic_Lighting_Device_Class
    {
        /// <summary>
        /// Called with a one-element list holding the descriptor just stored.
        /// </summary>
        public IXTELIO_Capability_Event_delegate Device_Change_Event;

        private List<Dynamic_Lighting_Device_Info> Device_List = new List<Dynamic_Lighting_Device_Info>();
        private DeviceWatcher DL_Device_Watcher;

        /// <summary>
        /// When true, Set_To_All_Device skips painting; only read in the code shown.
        /// </summary>
        private bool Is_Device_Change = false;

        /// <summary>
        /// Serializes descriptor building in the Added handler. Add_To_Device_List is not awaited,
        /// so the lock is released before its LampArray lookup completes.
        /// </summary>
        private Object Lock_Obj = new Object();
        /// <summary>
        /// 获取 WIN-32 RGB 动态灯光设备
        /// </summary>
        /// <returns></returns>
        public bool Get_Device_List()
        {
            bool Function_Flag = false;
            try
            {
                Device_List.Clear();
                // The selector limits the watcher to devices that expose a LampArray.
                DL_Device_Watcher = DeviceInformation.CreateWatcher(LampArray.GetDeviceSelector());
                if (DL_Device_Watcher != null)
                {
                    DL_Device_Watcher.Added += DL_Device_Watcher_Added;
                    DL_Device_Watcher.Removed += DL_Device_Watcher_Removed;
                    DL_Device_Watcher.Updated += DL_Device_Watcher_Updated;
                    // After Start, Added fires for each present device and for later arrivals, on
                    // watcher threads.
                    DL_Device_Watcher.Start();
                    // True only once the watcher has started; a null watcher or an exception gives
                    // false.
                    Function_Flag = true;
                }

            }
            catch (Exception ex1)
            {
                Function_Flag = false;
            }

            return Function_Flag;

        }

        /// <summary>
        /// async void: the caller continues at the first await and gets no completion or result.
        /// </summary>
        public async void Add_To_Device_List(Device_Capability_Desp Temp_Device)
        {
            List<Device_Capability_Desp> ltEventargs = new List<Device_Capability_Desp>();
            ltEventargs.Add(Temp_Device);

            Dynamic_Lighting_Device_Info Temp_Info = new Dynamic_Lighting_Device_Info();
            // Throws if the key is absent; the Added handler always sets it.
            string Device_Id = Temp_Device.Ext_Desp["Device_ID"];
            if (Device_Id != null)
            {
                Temp_Info.lampArray = await LampArray.FromIdAsync(Device_Id);
            }

            // Missing or disabled arrays are dropped, and no event is raised for them.
            if (Temp_Info.lampArray != null && Temp_Info.lampArray.IsEnabled)
            {
                // Keyboard and Mouse get their own categories; Chassis and every other kind get
                // the NULL category.
                switch (Temp_Info.lampArray.LampArrayKind)
                {
                    case LampArrayKind.Keyboard:
                        Temp_Device.Device_Category_ID = IXTELIO_Capability_Category_enum.KeyBoard;
                        break;
                    case LampArrayKind.Chassis:
                        Temp_Device.Device_Category_ID = IXTELIO_Capability_Category_enum.IXTELIO_Capability_Category_NULL;
                        break;
                    case LampArrayKind.Mouse:
                        Temp_Device.Device_Category_ID = IXTELIO_Capability_Category_enum.IXTELIO_Capability_Category_Mouse;
                        break;
                    default:
                        Temp_Device.Device_Category_ID = IXTELIO_Capability_Category_enum.IXTELIO_Capability_Category_NULL;
                        break;
                }
                Temp_Info.device_Capability = Temp_Device;
                // Devices are added here after the await while the pipe thread reads the list, so
                // every use of Device_List holds its lock.
                lock (Device_List)
                {
                    // Numbered from 1000 by list size under the lock, e.g. the first device gets
                    // 1000 and the third 1002. Entries are never removed, so each ID is distinct.
                    Temp_Device.Device_ID = Device_List.Count + 1000;
                    Device_List.Add(Temp_Info);
                }

                // Raised after the lock is released; the App handler calls
                // Get_All_Device_Cap_Json, which takes the same lock.
                Device_Change_Event?.Invoke(ltEventargs);
            }
            Temp_Info = null;

        }

        /// <summary>
        /// 设置 WIN-32 RGB 动态灯光
        /// </summary>
        /// <param name="R"></param>
        /// <param name="G"></param>
        /// <param name="B"></param>
        public void Set_To_All_Device(int R, int G, int B)
        {
            try
            {
                if (!Is_Device_Change)
                {
                    lock (Device_List)
                    {
                        foreach (var v in Device_List)
                        {
                            if (v.lampArray.IsEnabled)
                            {
                                // Alpha is fixed at 255. The byte casts wrap out-of-range values,
                                // e.g. 300 becomes 44 and -1 becomes 255.
                                v.lampArray.SetColor(Color.FromArgb(255, (byte)R, (byte)G, (byte)B));
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
            }
        }


        public string Get_All_Device_Cap_Json()
        {
            // An empty string is also what callers get on any failure.
            string Device_List_Json = "";
            try
            {
                List<Device_Capability_Desp> Device_Cap = new List<Device_Capability_Desp>();
                // Descriptors are copied under the lock so serialization runs without holding it.
                lock (Device_List)
                {
                    foreach (var v in Device_List)
                    {
                        Device_Cap.Add(v.device_Capability);
                    }
                }

                Device_List_Json = Json_Fun.Get_Json_String(Device_Cap, typeof(List<Device_Capability_Desp>));

            }
            catch (Exception ex1)
            {
                Device_List_Json = "";
            }
            return Device_List_Json;
        }

        private async void DL_Device_Watcher_Updated(DeviceWatcher sender, DeviceInformationUpdate args)
        {
            Device_Capability_Desp Temp_Device = new Device_Capability_Desp();
            Temp_Device.Device_Desp_Name = args.Id;
            Temp_Device.Support_Flag = GCC_Protocol_Support_Flag.IXTELIO_Support_Physics_Device;
            Temp_Device.Ext_Desp = new Dictionary<string, string>();
            Temp_Device.Ext_Desp.Add("Device_ID", args.Id);
        }



        private void DL_Device_Watcher_Removed(DeviceWatcher sender, DeviceInformationUpdate args)
        {

        }

        private async void DL_Device_Watcher_Added(DeviceWatcher sender, DeviceInformation args)
        {
            lock (Lock_Obj)
            {
                Device_Capability_Desp Temp_Device = new Device_Capability_Desp();
                Temp_Device.Device_Desp_Name = args.Name;
                Temp_Device.Support_Flag = GCC_Protocol_Support_Flag.IXTELIO_Support_Physics_Device;
                Temp_Device.Ext_Desp = new Dictionary<string, string>();
                Temp_Device.Ext_Desp.Add("Device_ID", args.Id);

                // Only IDs containing one of these four substrings are added; all other devices
                // are ignored.
                if (args.Id.IndexOf("VID_048D&PID_5711") != -1 || args.Id.IndexOf("VID_048D&PID_5701") != -1 || args.Id.IndexOf("VID_048D&PID_5702") != -1 || args.Id.IndexOf("VHF") != -1)
                {
                    Add_To_Device_List(Temp_Device);
                }
            }
        }

    }
}
