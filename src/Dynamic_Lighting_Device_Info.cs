/*
 * Pairs a device's capability descriptor with its opened LampArray.
 */
using IXTELIO_Comm_Fun;
using Windows.Devices.Lights;

namespace TORNEREN
{
    public class Dynamic_Lighting_Device_Info
    {
        public Device_Capability_Desp device_Capability;

        public LampArray lampArray;

    }
}
