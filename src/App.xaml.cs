/*
 * On launch, starts watching lamp-array lighting devices and starts a background named-pipe server
 * thread. Each pipe request is JSON read into a Pipe_Message_Class. Type 0 paints one colour on
 * every device. Type 1 sends the cached device-capability JSON to WIN32_PipeName. That cache is
 * rebuilt whenever the device class reports a newly added device.
 */
using IXTELIO_Comm_Fun;
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.UI.Xaml;
using static TORNEREN.RPC_Fun_Class;

namespace TORNEREN
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>

        private Dynamic_Lighting_Device_Class Dynamic_Device_Obj = new Dynamic_Lighting_Device_Class();

        /// <summary>
        /// The pipe server raises RGB_Sync_Event synchronously on its own thread, so
        /// RPC_Fun_obj_RGB_Sync_Event runs on that thread, not the UI thread.
        /// </summary>
        private RPC_Fun_Class RPC_Fun_obj = new RPC_Fun_Class();
        /// <summary>
        /// Overwritten by each request; holds only the latest message.
        /// </summary>
        private Pipe_Message_Class R_Message = new Pipe_Message_Class();

        /// <summary>
        /// Stays empty until the first matching device is stored, and type-1 requests wait while it
        /// is empty.
        /// </summary>
        private string DL_Device_List_String = "";
        /// <summary>
        /// Taken while the device-change handler rebuilds the cached JSON.
        /// </summary>
        private Object Lock_Obj = new object();

        private Thread Pipe_Thread;

        public App()
        {
            InitializeComponent();
        }

        private Window m_window;

        /// <summary>
        /// Creates no window; it only starts device discovery and the pipe server.
        /// </summary>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // Runs on the UI thread; both steps return quickly because the watcher and pipe loop
            // run elsewhere.
            DL_Thread();

        }


        private void DL_Thread()
        {
            //获取 Device 相关信息
            get_DL();

            //初始化管道消息
            Ini_Pipe_Server();


        }



        private void Ini_Pipe_Server()
        {
            // Subscribed before the thread starts, so the first request already has a handler.
            RPC_Fun_obj.RGB_Sync_Event += RPC_Fun_obj_RGB_Sync_Event;
            Pipe_Thread = new Thread(RPC_Fun_obj.Start_RPC_Server);
            // A background thread does not keep the process alive once the app exits.
            Pipe_Thread.IsBackground = true;
            Pipe_Thread.Start();

        }

        private void RPC_Fun_obj_RGB_Sync_Event(string RGB_Sync_Text)
        {
            // Bad JSON, or a null result from the as-cast, throws here and is swallowed, so the
            // request is dropped.
            try
            {
                R_Message = Json_Fun.From_Json_String(RGB_Sync_Text, typeof(Pipe_Message_Class)) as Pipe_Message_Class;
                // Any Message_Type other than 0 or 1 is ignored.
                switch (R_Message.Message_Type)
                {
                    case 0:
                        Dynamic_Device_Obj.Set_To_All_Device(R_Message.Color_Value_R, R_Message.Color_Value_G, R_Message.Color_Value_B);
                        break;
                    case 1:
                        // Polls every 100 ms. Because the pipe thread invokes this handler
                        // directly, no other pipe request is served while it waits, and with no
                        // matching device it waits forever.
                        while (DL_Device_List_String.Length == 0)
                        {
                            Thread.Sleep(100);
                        }
                        // The reply returned by Send_To_Pipe_Server is discarded.
                        Send_To_Pipe_Server(WIN32_PipeName, DL_Device_List_String);
                        break;

                }
            }
            catch (Exception ex1)
            {

            }
        }


        private void get_DL()
        {
            try
            {
                // Subscribed before the watcher starts, so every added device refreshes the cached
                // list.
                Dynamic_Device_Obj.Device_Change_Event += Dynamic_Device_Obj_Device_Change_Event;
                Dynamic_Device_Obj.Get_Device_List();

            }
            catch (Exception ex1)
            {

            }

        }

        private void Dynamic_Device_Obj_Device_Change_Event(List<Device_Capability_Desp> ltEventargs)
        {
            lock (Lock_Obj)
            {
                // A null list leaves the cached string unchanged. Otherwise the whole list is
                // serialized, not just the one new device.
                if (ltEventargs != null)
                {

                    DL_Device_List_String = Dynamic_Device_Obj.Get_All_Device_Cap_Json();
                }

            }

        }
    }
}
