/*
 * Holds one row of database connection settings (address, credentials, port and name) plus two
 * integer use flags, as properties a data-binding list can display.
 */
namespace ZalviVia.QR
{
    public class cMasterItem
    {
        public int ITEM { get; set; }
        public string IP { get; set; }
        public string ID { get; set; }
        public string PASSWORD { get; set; }
        public int PORT { get; set; }
        public string NAME { get; set; }
        public int USE_E { get; set; }
        public int USE_W { get; set; }

        public string ID_DESC
        {
            get
            {
                return ((ID.Length > 0) ? ID : ID);
            }
        }
    }
}
