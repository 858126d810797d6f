using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // servidor: dirección del servidor (host:puerto); servicio: nombre del servicio.
        public ServiceWrapper(string servidor, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
