/*
 * Event carrying a message number and a device code, set through the constructor or the
 * Dispositivo property.
 */
using Tallania;

namespace Tallania.Evento
{
    public class TimeoutAutorizador : Evento
    {
        int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public TimeoutAutorizador(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

    }
}
