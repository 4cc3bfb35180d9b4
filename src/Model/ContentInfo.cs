/*
 * Holds one content row as read by SignageQuery.SelectContentInfos. Every text column is kept as a
 * string, PlayTime and SortOrder included, and only UseYn is typed, as a bool. The constructor
 * sets all strings to empty and UseYn to false, so a getter never returns null unless a caller
 * assigns null.
 */
namespace ZalviVia.Model
{
    public class ContentInfo
    {
        private string m_Ykiho;
        private string m_DeviceGroupIdx;
        private string m_ContentIdx;
        private string m_ContentName;
        private string m_FileName;
        private string m_PlayTime;
        private string m_Memo;
        private string m_SortOrder;
        private bool m_UseYn;

        public ContentInfo()
        {
            this.m_Ykiho = "";
            this.m_DeviceGroupIdx = "";
            this.m_ContentIdx = "";
            this.m_ContentName = "";
            this.m_FileName = "";
            this.m_PlayTime = "";
            this.m_Memo = "";
            this.m_SortOrder = "";
            this.m_UseYn = false;
        }

        public string Ykiho { get => m_Ykiho; set => m_Ykiho = value; }
        public string DeviceGroupIdx { get => m_DeviceGroupIdx; set => m_DeviceGroupIdx = value; }
        public string ContentIdx { get => m_ContentIdx; set => m_ContentIdx = value; }
        public string ContentName { get => m_ContentName; set => m_ContentName = value; }
        public string FileName { get => m_FileName; set => m_FileName = value; }
        public string PlayTime { get => m_PlayTime; set => m_PlayTime = value; }
        public string Memo { get => m_Memo; set => m_Memo = value; }
        public string SortOrder { get => m_SortOrder; set => m_SortOrder= value; }
        public bool UseYn { get => m_UseYn; set => m_UseYn = value; }
    }
}
