/*
 * Event carrying a message number, a device code and an int list type. The constructor takes them
 * in the order number, device, type, which differs from the field order, so positional calls must
 * follow the constructor.
 */
namespace Tallania.Evento
{
    public class StatusListaCartao:Evento
    {
        int tipo;
        int dispositivo;

        public int Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        /// <summary>
        /// The message number, device and list type are stored here.
        /// </summary>
        public StatusListaCartao(byte numero, int dispositivo, int tipo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
            this.tipo = tipo;
            
        }
    }
}
