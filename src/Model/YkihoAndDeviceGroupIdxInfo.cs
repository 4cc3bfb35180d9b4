/*
 * Carries the YKIHO and DEVICE_GROUP_IDX pair that SignageQuery.SelectYkihoAndDeviceGroupIdx fills
 * from a device lookup; both start as empty strings.
 */
namespace ZalviVia.Model
{
    public class YkihoAndDeviceGroupIdxInfo
    {
        private string m_Ykiho;
        private string m_DeviceGroupIdx;

        public YkihoAndDeviceGroupIdxInfo()
        {
            this.m_Ykiho = "";
            this.m_DeviceGroupIdx = "";
        }

        public string Ykiho { get => m_Ykiho; set => m_Ykiho = value; }
        public string DeviceGroupIdx { get => m_DeviceGroupIdx; set => m_DeviceGroupIdx = value; }
    }
}
