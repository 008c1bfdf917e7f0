using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the app server at net.tcp://{valueA}/{valueB}, where
    /// valueA is the server's "host:port" and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel every call goes through; it also implements IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesOperationBehavior.AgregaTiposConocidos(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }
}
