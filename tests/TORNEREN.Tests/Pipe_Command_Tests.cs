using GCC_Main_COMM_Fun;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TORNEREN.Tests
{
    /// <summary>
    /// The built program, started once as the README's start command does, with a devices file of
    /// its own. The tests play the Windows side that owns IXTELIO_RGB_Sync_WIN32.
    /// </summary>
    public class Program_Fixture : IDisposable
    {
        // Discovery adds only the enabled devices whose id holds one of its four patterns
        // (case-sensitive), numbered from 1000 in the file's order.
        public static readonly string[] Added_Ids =
        {
            @"HID\VID_048D&PID_5711&MI_00\kbd",
            @"HID\VHF\light",
            @"HID\VID_048D&PID_5702\mouse",
            @"HID\VID_048D&PID_5701\kbd",
        };

        // Device_Category_ID of each, from its kind: Keyboard, Chassis, Mouse, Undefined.
        public static readonly int[] Added_Categories = { 1, 0, 2, 0 };

        private static readonly string[] Devices_Lines =
        {
            Added_Ids[0] + "|Keyboard 5711|Keyboard|true",
            @"HID\VID_1532&PID_0099\mouse|Other vendor|Mouse|true",
            Added_Ids[1] + "|VHF light|Chassis|true",
            @"HID\VID_048D&PID_5701\off|Disabled 5701|Keyboard|false",
            @"HID\vid_048d&pid_5702\lower|Lower case id|Keyboard|true",
            Added_Ids[2] + "|Mouse 5702|Mouse|true",
            Added_Ids[3] + "|Keyboard 5701|Undefined|true",
        };

        /// <summary>
        /// OutputDataReceived fills this on another thread, and TryTake with a timeout lets a test
        /// wait for lines still to come.
        /// </summary>
        private BlockingCollection<string> Output_Lines = new BlockingCollection<string>();

        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor then overwrites with
        /// Devices_Lines.
        /// </summary>
        private string Devices_File = Path.GetTempFileName();
        private Process Program_Process;

        public Program_Fixture()
        {
            File.WriteAllLines(Devices_File, Devices_Lines);
            ProcessStartInfo Start_Info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            // TORNEREN.dll is looked for in the tests' own output folder, so the program's build
            // must be copied there.
            Start_Info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "TORNEREN.dll"));
            Start_Info.Environment["LAMPARRAY_DEVICES"] = Devices_File;
            Program_Process = Process.Start(Start_Info);
            // The handler is attached before BeginOutputReadLine, so no line is missed; a null
            // Data marks the end of the stream and is not queued.
            Program_Process.OutputDataReceived += (sender, e) => { if (e.Data != null) Output_Lines.Add(e.Data); };
            Program_Process.BeginOutputReadLine();

            // The list is served as soon as one device is added: wait until discovery is through.
            Stopwatch Waited = Stopwatch.StartNew();
            // If the program never answers, the asserts inside Device_List throw and the fixture
            // fails instead of looping; if the list stays short, the loop stops after 20 s and the
            // list test fails.
            while (Device_List().Count < Added_Ids.Length && Waited.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sends one command; a program that stopped serving fails the test instead of hanging it.
        /// </summary>
        public string Send(string Message)
        {
            // Task.Run lets Wait put a time limit on a call that could otherwise block for good.
            Task<string> Reply = Task.Run(() => RPC_Fun_Class.Send_To_Pipe_Server(RPC_Fun_Class.UWP_PipeName, Message));
            Assert.True(Reply.Wait(TimeSpan.FromSeconds(20)), "no reply on " + RPC_Fun_Class.UWP_PipeName);
            return Reply.Result;
        }

        /// <summary>
        /// Asks for the device list and reads what the program then writes to
        /// IXTELIO_RGB_Sync_WIN32: (Device_ID, device id, Device_Category_ID) of each device, in
        /// the list's order.
        /// </summary>
        public List<(int, string, int)> Device_List()
        {
            // The server must exist before the command is sent so the program has something to
            // connect to. Disposing it frees the name for the next call.
            using (NamedPipeServerStream Win32_Server = new NamedPipeServerStream(RPC_Fun_Class.WIN32_PipeName, PipeDirection.InOut))
            {
                Task Connected = Win32_Server.WaitForConnectionAsync();
                Assert.Equal("OK", Send("{\"Message_Type\":1}"));
                Assert.True(Connected.Wait(TimeSpan.FromSeconds(20)), "no device list on " + RPC_Fun_Class.WIN32_PipeName);
                // After reading the list, the test answers "OK", as a replying server does; the
                // last test shows that a sender gets "" without one.
                string List_Json = new Pipe_Fun_Class.StreamString(Win32_Server).ReadString();
                new Pipe_Fun_Class.StreamString(Win32_Server).WriteString("OK");
                // Ext_Desp's "Device_ID" key holds the device's id string, unlike the numeric
                // Device_ID on the object itself.
                return JsonDocument.Parse(List_Json).RootElement.EnumerateArray()
                    .Select(v => (v.GetProperty("Device_ID").GetInt32(), v.GetProperty("Ext_Desp").GetProperty("Device_ID").GetString(), v.GetProperty("Device_Category_ID").GetInt32()))
                    .ToList();
            }
        }

        /// <summary>
        /// The next lines that the LampArray stand-in prints, one for each added device.
        /// </summary>
        public List<string> Next_SetColor_Lines()
        {
            List<string> Lines = new List<string>();
            // Stops after four lines, or after 10 s with no new line; a short result then fails
            // the equality check.
            while (Lines.Count < Added_Ids.Length && Output_Lines.TryTake(out string Line, TimeSpan.FromSeconds(10)))
            {
                Lines.Add(Line);
            }
            return Lines;
        }

        public void Dispose()
        {
            // The program never exits on its own, since Application.Start sleeps forever, so the
            // fixture kills it together with any child processes.
            Program_Process.Kill(true);
            Program_Process.WaitForExit();
            File.Delete(Devices_File);
        }
    }

    /// <summary>
    /// xUnit builds one Program_Fixture for this class, so all its tests share a single program
    /// process.
    /// </summary>
    public class Pipe_Command_Tests : IClassFixture<Program_Fixture>
    {
        private Program_Fixture Program_Obj;

        public Pipe_Command_Tests(Program_Fixture Program_Obj)
        {
            this.Program_Obj = Program_Obj;
        }

        private static List<string> SetColor_Lines(string Argb)
        {
            // The test expects one line per added device, in Added_Ids order, each with the same
            // colour.
            return Program_Fixture.Added_Ids.Select(v => "LampArray " + v + ": SetColor #" + Argb).ToList();
        }

        [Fact]
        public void Device_List_Holds_Exactly_The_Discovered_Devices_From_1000_With_Their_Kind()
        {
            List<(int, string, int)> Expected = Program_Fixture.Added_Ids.Select((v, i) => (1000 + i, v, Program_Fixture.Added_Categories[i])).ToList();
            Assert.Equal(Expected, Program_Obj.Device_List());
        }

        [Fact]
        public void Colour_Reaches_Every_Added_Device_Each_Value_Cast_To_Byte()
        {
            // Each value is cast to a byte: 300 becomes 300 − 256 = 44 = 0x2C, 128 is 0x80 and 1
            // is 0x01, with alpha FF, giving FF2C8001.
            Assert.Equal("OK", Program_Obj.Send("{\"Message_Type\":0,\"Color_Value_R\":300,\"Color_Value_G\":128,\"Color_Value_B\":1}"));
            Assert.Equal(SetColor_Lines("FF2C8001"), Program_Obj.Next_SetColor_Lines());
        }

        [Fact]
        public void Bad_Messages_And_A_Client_That_Leaves_Early_Change_Nothing_And_The_Next_Command_Is_Served()
        {
            // This client connects, then disposes without writing anything.
            using (NamedPipeClientStream Leaving_Client = new NamedPipeClientStream(".", RPC_Fun_Class.UWP_PipeName, PipeDirection.InOut))
            {
                Leaving_Client.Connect(20000);
            }
            // Neither the text that isn't JSON nor the unknown Message_Type 7 may print anything.
            // Otherwise their lines would come before the colour's lines and the check below would
            // fail.
            Assert.Equal("OK", Program_Obj.Send("this is not JSON"));
            Assert.Equal("OK", Program_Obj.Send("{\"Message_Type\":7,\"Color_Value_R\":9}"));
            Assert.Equal("OK", Program_Obj.Send("{\"Message_Type\":0,\"Color_Value_R\":1,\"Color_Value_G\":2,\"Color_Value_B\":3}"));
            Assert.Equal(SetColor_Lines("FF010203"), Program_Obj.Next_SetColor_Lines());
        }
    }

    public class Send_To_Pipe_Server_Tests
    {
        [Fact]
        public void A_Server_That_Does_Not_Answer_Gives_Empty_And_Is_Logged()
        {
            string Log_File = Path.Combine(AppContext.BaseDirectory, "Log.txt");
            // Only text added after this length is searched, so older log lines can't satisfy the
            // check.
            long Log_Length = File.Exists(Log_File) ? new FileInfo(Log_File).Length : 0;
            using (NamedPipeServerStream Server = new NamedPipeServerStream("TORNEREN_Tests_No_Reply", PipeDirection.InOut))
            {
                Task Served = Task.Run(() =>
                {
                    Server.WaitForConnection();
                    new Pipe_Fun_Class.StreamString(Server).ReadString();
                    // The server hangs up without writing a reply, and the test expects the sender
                    // to return "" instead.
                    Server.Disconnect();
                });
                Assert.Equal("", RPC_Fun_Class.Send_To_Pipe_Server("TORNEREN_Tests_No_Reply", "hello"));
                Served.Wait();
            }
            Assert.Contains("Send_To_Pipe_Server", File.ReadAllText(Log_File).Substring((int)Log_Length));
        }
    }
}
