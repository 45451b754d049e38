/*
 * Pairs a socket with a 2048-byte data buffer, which the constructor allocates; both can be
 * replaced through their setters.
 */
using System.Net.Sockets;

namespace Tallania.DriverCliente
{

    public class PacoteTCPCliente
    {

        private byte[] dados;

        public Socket thisSocket { get; set; }

        public byte[] Dados
        {
            get { return dados; }
            set { dados = value; }
        }

        public PacoteTCPCliente()
        {
            Dados = new byte[2048];
        }

    }

}
