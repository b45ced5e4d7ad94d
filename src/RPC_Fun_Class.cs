using System;
using System.Security.Principal;
using GCC_Main_COMM_Fun;
using System.IO.Pipes;

namespace TORNEREN
{
    /// <summary>
    /// Type of RPC_Fun_Class.RGB_Sync_Event: the request string read on UWP_PipeName.
    /// </summary>
    public delegate void RGB_Sync_Event_Handler(string RGB_Sync_Text);

    /// <summary>
    /// Receives one message per pipe connection on UWP_PipeName. Replies are sent by connecting as
    /// a client to another pipe.
    /// </summary>
    public class RPC_Fun_Class
    {
        /// <summary>
        /// 开启管道服务
        /// </summary>
        public bool Run_Flag = true;

        /// <summary>
        /// 管道兼容消息
        /// </summary>
        public event RGB_Sync_Event_Handler RGB_Sync_Event;

        //RGB 管道服务器名
        public static string WIN32_PipeName = "IXTELIO_RGB_Sync_WIN32";
        public static string UWP_PipeName = "IXTELIO_RGB_Sync_UWP";


        /// <summary>
        /// 开启管道通信服务信息
        /// </summary>
        public void Start_RPC_Server()
        {
            try
            {
                string RGB_Sync_Text = "";
                // One server instance serves every connection: closing it between connections
                // would reset a client that connects meanwhile (as on Linux) instead of keeping it
                // waiting. Each connection carries one request and one "OK", then is disconnected.
                // The instance is released when the loop ends.
                using NamedPipeServerStream HIB_WIN32pipeServer = Create_PipeServer(UWP_PipeName);
                // Run_Flag is checked only between connections. Clearing it does not interrupt a
                // pending WaitForConnection.
                while (Run_Flag)
                {

           
                    if (HIB_WIN32pipeServer != null)
                    {
                        // A client that leaves early or sends a broken frame ends only its own
                        // connection: it is logged, and the next client is served.
                        try
                        {
                            // Wait for a Sceene to connect
                            if (!HIB_WIN32pipeServer.IsConnected)
                            {
                                HIB_WIN32pipeServer.WaitForConnection();
                            }
                            // Pipe Sever Get Connection
                            RGB_Sync_Text = new Pipe_Fun_Class.StreamString(HIB_WIN32pipeServer).ReadString();

                            // "OK" is written before the event runs, so the client gets it whether or
                            // not the command succeeds.
                            new Pipe_Fun_Class.StreamString(HIB_WIN32pipeServer).WriteString("OK");

                            //触发事件回调
                            RGB_Sync_Event?.Invoke(RGB_Sync_Text);
                        }
                        catch (Exception ex2)
                        {
                            Log_Fun.Save_to_Log("Start_RPC_Server", ex2.Message);
                        }
                    }
                    HIB_WIN32pipeServer.Disconnect();

                }
            }
            catch (Exception ex1)
            {
                // An exception outside a connection, as where the pipe could not be created, is
                // logged and the server stops accepting connections.
                Log_Fun.Save_to_Log("Start_RPC_Server", ex1.Message);
            }

        }

        /// <summary>
        /// 创建管道服务器
        /// </summary>
        /// <param name="Pipe_Server_name"></param>
        /// <returns></returns>
        private NamedPipeServerStream Create_PipeServer(string Pipe_Server_name)
        {
           
            NamedPipeServerStream WIN32_pipeServer = null;
            try
            {
                // Pipe Sever create, For RGB_HIB WIN32 Sever

                WIN32_pipeServer = new NamedPipeServerStream(Pipe_Server_name, PipeDirection.InOut);


            }
            catch (Exception ex1)
            {
                Log_Fun.Save_to_Log("Create_PipeServer", ex1.Message);
                WIN32_pipeServer = null;
            }
            return WIN32_pipeServer;

        }


        /// <summary>
        /// 发送管道消息
        /// </summary>
        /// <param name="Pipe_Server_name"></param>
        /// <param name="Pipe_Message"></param>
        /// <returns></returns>
        public static string Send_To_Pipe_Server(string Pipe_Server_name, string Pipe_Message)
        {
            string HIB_back = "";
            try
            {
                // "." is the local machine. Impersonation lets the server act with this process's
                // identity.
                using var client = new NamedPipeClientStream(".", Pipe_Server_name, PipeDirection.InOut, PipeOptions.None, TokenImpersonationLevel.Impersonation);
                // Waits up to 60000 ms (60 s). On a timeout, the exception is logged and "" is
                // returned; the client is released either way.
                client.Connect(60000);
                //写入管道消息
                new Pipe_Fun_Class.StreamString(client).WriteString(Pipe_Message);

                //获取管道消息反馈
                HIB_back = new Pipe_Fun_Class.StreamString(client).ReadString();
                client.Close();

            }
            catch (Exception ex1)
            {
                Log_Fun.Save_to_Log("Send_To_Pipe_Server", ex1.Message);

            }
            // An empty string means no reply was received or the send failed.
            return HIB_back;
        }



    }
}
