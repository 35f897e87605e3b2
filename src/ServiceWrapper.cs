using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: net.tcp without security, at
    /// net.tcp://{valueA}:{valueB}/{name of the contract}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region Variables globales
        private readonly ChannelFactory<T> factory;
        #endregion

        #region Metodos
        /// <summary>
        /// valueA is the application server's host name and valueB its port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);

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
