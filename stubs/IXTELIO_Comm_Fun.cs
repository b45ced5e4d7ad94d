// Working replacement for IXTELIO_Comm_Fun, a common library of the maker that can't be had here,
// with only the members that the program calls: the device descriptor sent to clients, its enums,
// the device change delegate, and JSON reading and writing through System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace IXTELIO_Comm_Fun
{
    public enum GCC_Protocol_Support_Flag
    {
        IXTELIO_Support_Physics_Device,
    }

    public enum IXTELIO_Capability_Category_enum
    {
        IXTELIO_Capability_Category_NULL,
        KeyBoard,
        IXTELIO_Capability_Category_Mouse,
    }

    /// <summary>
    /// One device as the device list JSON describes it.
    /// </summary>
    public class Device_Capability_Desp
    {
        public string Device_Desp_Name { get; set; }
        public GCC_Protocol_Support_Flag Support_Flag { get; set; }
        public Dictionary<string, string> Ext_Desp { get; set; }
        public int Device_ID { get; set; }
        public IXTELIO_Capability_Category_enum Device_Category_ID { get; set; }
    }

    public delegate void IXTELIO_Capability_Event_delegate(List<Device_Capability_Desp> ltEventargs);

    public static class Json_Fun
    {
        public static string Get_Json_String(object Json_Obj, Type Json_Type)
        {
            return JsonSerializer.Serialize(Json_Obj, Json_Type);
        }

        /// <summary>
        /// Throws JsonException where the text isn't JSON of that type.
        /// </summary>
        public static object From_Json_String(string Json_Text, Type Json_Type)
        {
            return JsonSerializer.Deserialize(Json_Text, Json_Type);
        }
    }
}
