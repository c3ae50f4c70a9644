using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF client channel for T at net.tcp://{address}/{service}: address is the server's
    /// host:port and service the service's name. The contract requires a session, which net.tcp
    /// carries.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + address + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
