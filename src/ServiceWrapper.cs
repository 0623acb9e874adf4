using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel to the application server on the given host name and TCP port. The
    /// contract requires a session, so the binding is net.tcp without security, built here
    /// because the desktop program that loads the library has no configuration for it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public readonly T Channel;

        public ServiceWrapper(String servidor, String puerto)
        {
            // The service is named after its contract without the leading I.
            String direccion = "net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(direccion));
            Channel = fabrica.CreateChannel();
        }
    }
}
