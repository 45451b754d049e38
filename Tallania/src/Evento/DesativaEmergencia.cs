/*
 * Event carrying a message number, set on the inherited NumeroMensagem, and the device code it
 * applies to.
 */
namespace Tallania.Evento
{
    public class DesativaEmergencia:Evento
    {
        int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DesativaEmergencia(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        
        }
    }
}
