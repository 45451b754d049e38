/*
 * Event carrying one text message set in the constructor; it sets no message number.
 */
namespace Tallania.Evento
{
    public class DesconectadoTentandoConectar : Evento
    {
        /// <summary>
        /// Mensagem 
        /// </summary>
        public string Mensagem { get; set; }

        public DesconectadoTentandoConectar(string mensagem)
        {
            this.Mensagem = mensagem;
        }
    }
}
