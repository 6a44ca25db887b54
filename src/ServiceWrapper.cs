namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens the client channel to a service of the application server: valueA is the server's
    /// host:port and valueB the service's name, reached at net.tcp://valueA/valueB.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            this.channel = factory.CreateChannel();
        }

        /// <summary>
        /// The factory's own channel, so callers can cast it to IClientChannel to close it.
        /// </summary>
        public T Channel
        {
            get { return this.channel; }
        }
    }
}
