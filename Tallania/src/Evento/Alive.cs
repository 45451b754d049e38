using Tallania.DriverCliente.Envio;
using Tallania.LOG;

namespace Tallania.Evento
{
    /// <summary>
    /// Classe responsavel pelo envio de mensagem de controle de aplicação (M04.06).
    /// </summary>
    /// <remarks>Esta é a única classe que controla este evento. Ela herda as características da classe EVENTO e controla o evento do sistema ao M04.06.</remarks> 
    public class Alive : Evento
    {

        /// <summary>
        /// Construtor da Classe.
        /// <remarks>
        /// Estabelecesse o numero da mensagem Senior.
        /// </remarks>
        /// </summary>
        /// <param name="numero">Coloca o numero da mensagem Senior, indicando a qual mensagem será direcionado o evento.</param>  
        public Alive(byte numero)
        {
            // This event carries only the message number; it has no payload.
            this.NumeroMensagem = numero;
        }

    }
}
