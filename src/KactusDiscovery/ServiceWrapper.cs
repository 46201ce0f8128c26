/*
 * Wraps an unsecured net.tcp WCF channel factory for host:port/KNmPlsieWCF; every read of Channel
 * creates a fresh channel from that single factory.
 */
namespace KactusDiscovery
{
    using System.ServiceModel;

    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            this.factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/KNmPlsieWCF"));
        }

        public T Channel
        {
            get { return this.factory.CreateChannel(); }
        }
    }
}
