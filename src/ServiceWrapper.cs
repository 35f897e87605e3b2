using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: net.tcp without security, at
    /// net.tcp://{servidor}:{puerto}/{name of the contract}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region Variables globales
        private readonly ChannelFactory<T> factory;
        #endregion

        #region Metodos
        /// <summary>
        /// servidor is the application server's host name and puerto its port.
        /// </summary>
        public ServiceWrapper(string servidor, string puerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);

            factory = new ChannelFactory<T>(binding, address);
        }

        /// <summary>
        /// A new channel to the endpoint; it is also an IClientChannel. The factory is closed with
        /// it.
        /// </summary>
        public T Channel
        {
            get
            {
                T channel = factory.CreateChannel();
                ((ICommunicationObject)channel).Closed += delegate { factory.Abort(); };
                return channel;
            }
        }
        #endregion
    }
}
