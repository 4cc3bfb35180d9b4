// Stand-in for System.Management (WMI), whose ManagementObjectSearcher.Get() Mono does not
// implement. It answers only "Win32_NetworkAdapterConfiguration WHERE IPEnabled='TRUE'", from this
// machine's network interfaces: one object per interface that is up and has an address, with
// "IPAddress" (IPv4 addresses first) and "MACAddress" (AA:BB:CC:DD:EE:FF).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>
    /// A property the object lacks gives null here, while the real ManagementBaseObject indexer
    /// throws a ManagementException.
    /// </summary>
    public class ObjectQuery
    {
        public ObjectQuery(string queryString) { QueryString = queryString; }
        public string QueryString { get; }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public object this[string propertyName] => properties.TryGetValue(propertyName, out object value) ? value : null;
        internal ManagementObject Set(string name, object value) { properties[name] = value; return this; }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery query;
        public ManagementObjectSearcher(ObjectQuery query) { this.query = query; }

        public IEnumerable<ManagementObject> Get()
        {
            // Get is an iterator, so this check and its NotSupportedException run only when the
            // result is first enumerated. The real searcher runs the query when Get is called and
            // accepts any WMI class.
            if (query.QueryString.IndexOf("Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase) < 0)
                throw new NotSupportedException(query.QueryString);

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                string[] addresses = nic.GetIPProperties().UnicastAddresses
                    .OrderBy(a => a.Address.AddressFamily == AddressFamily.InterNetwork ? 0 : 1)
                    .Select(a => a.Address.ToString()).ToArray();
                if (addresses.Length == 0)
                    continue;
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
                yield return new ManagementObject()
                    .Set("IPAddress", addresses)
                    .Set("MACAddress", mac.Length == 0 ? null : string.Join(":", mac.Select(b => b.ToString("X2"))));
            }
        }
    }
}
