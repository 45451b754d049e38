/*
 * Event carrying a message number and one Int32 device id; Dispositivo can be changed after
 * construction.
 */
using System;

namespace Tallania.Evento
{
    public class SolicitaStatus : Evento
    {
        private Int32 dispositivo;

        public Int32 Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public SolicitaStatus(Byte numero, Int32 dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
