/*
 * Event data pairing the message number, stored in the base Evento, with a dispositivo number,
 * both supplied to the constructor.
 */
using Tallania.DriverCliente.Recepcao;

namespace Tallania.Evento
{
    public class DesbloqueiaDispositivo : Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesbloqueiaDispositivo(byte numero, int dispositivo) 
        {
            NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
