/*
 * Event data carrying the message number, kept in the base Evento, and a dispositivo number. Both
 * are set by the constructor and can be changed later through the setters.
 */
using Tallania.DriverCliente.Recepcao;

namespace Tallania.Evento
{
    public class DesabilitarSaida:Evento
    {
        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesabilitarSaida(byte numero, int dispositivo) 
        {
            NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

      
      
    }
}
