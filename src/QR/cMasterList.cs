/*
 * Bindable list of cMasterItem rows that notifies bound controls when items change.
 */
using System.ComponentModel;

namespace ZalviVia.QR
{
    public class cMasterList : BindingList<cMasterItem>
    {
        public cMasterList() : base()
        {
        }

    }
}
