// Stand-in: a small application server for KNmPrtpa to talk to, in place of the product's own,
// which can't be had. It hosts ServicioKNmPrtpa over net.tcp on this machine.
using KNmPrtpaBD.ServiceReference;
using System;
using System.ServiceModel;

namespace KNmPrtpaServer
{
    /// <summary>
    /// Starts the stand-in service at net.tcp://localhost:{port}/IKNmPrtpaWCF.
    /// </summary>
    public static class Servidor
    {
        #region Metodos
        /// <summary>
        /// Opens the host on the given port; the tests call it in-process.
        /// </summary>
        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKNmPrtpa));
            host.AddServiceEndpoint(typeof(IKNmPrtpaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/" + typeof(IKNmPrtpaWCF).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("Stand-in server on port " + args[0] + "; press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
        #endregion
    }
}
