/*
 * JSON body of one pipe request: type 0 carries the colour, type 1 asks for devices.
 */
namespace TORNEREN
{
    public class Pipe_Message_Class
    {
        public int Message_Type { get; set; }

        public int Color_Value_R { get; set; }
        public int Color_Value_G { get; set; }
        public int Color_Value_B { get; set; }
    }
}
