// Working replacement for GCC_Main_COMM_Fun, a common library of the maker that can't be had
// here, with only the members that the program calls: the string framing on its pipes, and its log.
using System;
using System.IO;
using System.Text;

namespace GCC_Main_COMM_Fun
{
    public class Pipe_Fun_Class
    {
        /// <summary>
        /// One string on a stream as BinaryWriter.Write(string) puts it: its UTF-8 length, 7-bit
        /// encoded, then the UTF-8 bytes. The stream is left open.
        /// </summary>
        public class StreamString
        {
            private Stream ioStream;

            public StreamString(Stream ioStream)
            {
                this.ioStream = ioStream;
            }

            public string ReadString()
            {
                using (BinaryReader Reader = new BinaryReader(ioStream, Encoding.UTF8, true))
                {
                    return Reader.ReadString();
                }
            }

            public void WriteString(string outString)
            {
                using (BinaryWriter Writer = new BinaryWriter(ioStream, Encoding.UTF8, true))
                {
                    Writer.Write(outString);
                    Writer.Flush();
                }
            }
        }
    }

    public static class Log_Fun
    {
        private static Object Lock_Obj = new object();

        /// <summary>
        /// Appends one line, the time, the function's name and the message, to Log.txt in the
        /// program's folder.
        /// </summary>
        public static void Save_to_Log(string Function_Name, string Log_Message)
        {
            lock (Lock_Obj)
            {
                try
                {
                    File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "Log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + Function_Name + ": " + Log_Message + Environment.NewLine);
                }
                catch (Exception)
                {
                    // A log that can't be written is not worth failing the caller for.
                }
            }
        }
    }
}
