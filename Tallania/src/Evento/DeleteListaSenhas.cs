/*
 * Event carrying a message number, a device code and a list of strings named cartoes. The
 * constructor order is number, device, list, unlike DeleteBiometria, and the list reference is
 * stored as given.
 */
using System.Collections.Generic;

namespace Tallania.Evento
{
    public class DeleteListaSenhas : Evento
    {
        private int dispositivo;
        private List<string> cartoes;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public List<string> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        public DeleteListaSenhas(byte numero, int dispositivo, List<string> cartoes)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
            this.cartoes = cartoes;
        }
    }
}
