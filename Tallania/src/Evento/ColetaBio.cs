using Tallania.DriverCliente.Envio;
using Tallania.LOG;

namespace Tallania.Evento
{
    /// <summary>
    /// Classe responsavel pela coleta de biometria (M06.17).
    /// </summary>
    /// <remarks>Esta é a única classe que controla este evento. Ela herda as características da classe EVENTO e controla o evento do sistema a M06.17</remarks> 
    public class ColetaBio : Evento
    {
        #region Atributos
        /// <summary>
        /// This field is the code of the single device that biometric collection is requested on.
        /// </summary>
        private int dispositivo;

        #endregion

        #region Propriedades
        public int Dispositivo
        {
            get
            {
                return dispositivo;
            }
            set
            {
                dispositivo = value;
            }
        }

        #endregion

        /// <summary>
        /// Construtor da Classe.
        /// <remarks>
        /// Estabelecesse os valores do numero da mensagem e o dispositivo.
        /// </remarks>
        /// </summary>
        /// <param name="numero">Coloca o numero da mensagem Senior, indicando a qual mensagem será direcionado o evento.</param>  
        /// <param name="dispositivo">Coloca o codigo do dispositivo.</param>
        public ColetaBio(byte numero,int dispositivo)
        {

            // The message number routes the event to message M06.17.
            this.NumeroMensagem = numero;
            
            this.dispositivo = dispositivo;
        }
    }
}
