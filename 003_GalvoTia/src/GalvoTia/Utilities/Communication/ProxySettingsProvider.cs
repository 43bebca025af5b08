using System.Net;

namespace GalvoTia.Utilities.Communication
{
    public class ProxySettingsProvider
    {
        /// <summary>
        /// The machine's default proxy, using the default credentials.
        /// </summary>
        public WebProxy GetProxy
        {
            get
            {
                WebProxy proxy = WebProxy.GetDefaultProxy();
                proxy.Credentials = CredentialCache.DefaultCredentials;
                return proxy;
            }
        }
    }
}
