/*
 * Event carrying the device on which the emergency is activated, together with the message number
 * passed to the constructor.
 */
namespace Tallania.Evento
{
    public class AtivaEmergencia : Evento
    {
        #region ATRIBUTOS
        int dispositivo;
        #endregion

        #region PROPRIEDADES
        /// <summary>
        /// Dispositivo em que se ativa a emergencia
        /// </summary>
        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        #endregion        

        #region CONSTRUTORES
        public AtivaEmergencia(byte numero, int dispositivo)
            : base()
        {
            // Only the field is set here, so the Dispositivo setter is the one way to change the
            // device afterwards.
            this.dispositivo = dispositivo;
            NumeroMensagem = numero;
        }
        #endregion
    }
}
