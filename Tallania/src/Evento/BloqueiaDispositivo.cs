/*
 * Event carrying a message number and a single device id as an int; Dispositivo can be changed
 * after construction.
 */
using System;

namespace Tallania.Evento
{
    public class BloqueiaDispositivo : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public BloqueiaDispositivo(Byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
