/*
 * Event carrying a message number and a device id, both set by the constructor; Dispositivo can be
 * reassigned later.
 */
namespace Tallania.Evento
{

    public class HabilitaSaida : Evento
    {

        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public HabilitaSaida(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

    }

}
