// Stand-in for the maker's general library Rendazo.Utils (web part), which cannot be had: opens web pages in the
// system browser and checks the system proxy.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;

namespace Rendazo.Utils.Classes
{
    public static class WebInfo
    {
        private const string CheckUrl = "http://www.vendor.example/";

        /// <summary>True when the system proxy asks for credentials (HTTP 407).</summary>
        public static bool ProxyAuthenticationRequired
        {
            get
            {
                IWebProxy proxy = WebRequest.DefaultWebProxy;
                var uri = new Uri(CheckUrl);
                if (proxy == null || proxy.IsBypassed(uri))
                {
                    return false;
                }
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "HEAD";
                    request.Proxy = proxy;
                    request.Timeout = 10000;
                    using (request.GetResponse())
                    {
                        return false;
                    }
                }
                catch (WebException ex)
                {
                    return (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ProxyAuthenticationRequired;
                }
            }
        }

        /// <summary>Opens the page in the system browser; throws ConnectionException without a network.</summary>
        public static void OpenWebPage(string url)
        {
            var uri = new Uri(url, UriKind.Absolute);
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new ConnectionException("Keine Netzwerkverbindung für " + uri);
            }
            Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
        }
    }

    /// <summary>No connection to the internet could be made.</summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
