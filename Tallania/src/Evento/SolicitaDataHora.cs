/*
 * Event carrying a message number, set on the inherited NumeroMensagem, and a device code.
 */
namespace Tallania.Evento
{
    public class SolicitaDataHora : Evento
    {
        int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public SolicitaDataHora(byte numero, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

    }
    
    
}
