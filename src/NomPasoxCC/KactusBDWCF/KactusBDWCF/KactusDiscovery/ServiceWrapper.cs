using System.ServiceModel;
namespace KactusDiscovery
{
    // Crea el canal WCF (net.tcp, con sesión, cifrado y con el servidor autenticado por Windows) hacia el servidor de aplicaciones Kactus.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            // The server endpoint must use the same NetTcpBinding security mode and the path
            // /KNmPasoxWCF.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KNmPasoxWCF"));
            // No connection is made yet; WCF opens the channel on its first call.
            Channel = factory.CreateChannel();
        }
    }
}
