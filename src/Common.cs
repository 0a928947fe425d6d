using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Common
{
    public static class XmlControl
    {
        /// <summary>
        /// The DataSet as XML: its name is the root, each table's name the row element.
        /// </summary>
        public static string DataSetToXml(DataSet ds)
        {
            return ds.GetXml();
        }
    }

    public static class Tools
    {
        /// <summary>
        /// This machine's first IPv4 address.
        /// </summary>
        public static string getIPAddress()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? IPAddress.Loopback.ToString() : address.ToString();
        }
    }
}
