using System.ServiceModel;
namespace KactusDiscovery
{
    // Crea el canal WCF (net.tcp, con sesión) hacia el servidor de aplicaciones Kactus.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA: servidor de aplicaciones; valueB: puerto TCP.
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmPasoxWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
