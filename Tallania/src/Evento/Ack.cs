/*
 * Event carrying only the message number given to its constructor.
 */
namespace Tallania.Evento
{

    public class Ack : Evento
    {
        public Ack(byte numero)
        {
            this.NumeroMensagem = numero;
        }
    }

}
