/*
 * Thin controller over SignageQuery. Each method forwards its arguments to the matching query,
 * lets the query fill the out parameter and returns the query's status code unchanged.
 */
using System.Collections.Generic;

using ZalviVia;
using ZalviVia.DB;
using ZalviVia.Model;

namespace ZalviVia.Controller
{
    public class SignageController
    {
        private SignageQuery m_Query;

        public SignageController()
        {
            this.Query = new SignageQuery();
        }

        public SignageQuery Query
        {
            get { return m_Query; }
            set { m_Query = value; }
        }


        public int SelectYkihoAndDeviceGroupIdx(string macAddress, out YkihoAndDeviceGroupIdxInfo ykihoAndDeviceGroupIdxInfo)
        {
            int nRetVal = 0;

            // Both branches return the same value: a nonzero code from the query is passed back as
            // is, and 0 means success.
            if ((nRetVal = this.Query.SelectYkihoAndDeviceGroupIdx(macAddress, out ykihoAndDeviceGroupIdxInfo)) != 0)
                return nRetVal;

            return nRetVal;
        }

        public int SelectContent(string ykiho,  string deviceGroup, out List<ContentInfo> contentInfos)
        {
            int nRetVal = 0;   
            if ((nRetVal = this.Query.SelectContentInfos(ykiho, deviceGroup, out contentInfos)) != 0)
                return nRetVal;


            return nRetVal;
        }
    }
}
