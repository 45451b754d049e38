/*
 * Event carrying one text message set in the constructor; it sets no message number.
 */
using System;

namespace Tallania.Evento
{
    public class SocketDesconectado : Evento
    {
        /// <summary>
        /// Mensagem 
        /// </summary>
        public String Mensagem { get; set; }

        public SocketDesconectado(String mensagem)
        {
            this.Mensagem = mensagem;
        }
    }
}
