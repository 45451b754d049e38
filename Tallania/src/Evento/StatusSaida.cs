/*
 * An event that holds only a message number, kept in the inherited NumeroMensagem, and a device
 * code.
 */
namespace Tallania.Evento
{
    public class StatusSaida : Evento
    {
        int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public StatusSaida(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
    }
}
