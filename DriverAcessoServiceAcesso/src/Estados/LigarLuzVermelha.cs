using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado de ligar a luz vermelha
    /// </summary>
    public class LigarLuzVermelha : AbstractEstados
    {
        #region  ATRIBUTOS

        /// <summary>
        /// Single shared instance, created on first request without locking.
        /// </summary>
        private static LigarLuzVermelha ligar;

        #endregion

        #region  MÉTODOS

        /// <summary>
        /// Retorna uma instância da classe.
        /// </summary>
        /// <returns></returns>
        public static LigarLuzVermelha getInstance()
        {
            if (ligar == null)
            {
                ligar = new LigarLuzVermelha();
            }
            return ligar;
        }

        /// <summary>
        /// Envia o comando ligar luz vermelha 
        /// </summary>
        /// <param name="innerAtual">Equipamento referência</param>
        /// <param name="comunicacao">comunicação ex: UDP ou TCP</param>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno = false;
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                // After the red-light command the inner goes on to show the access-denied message.
                innerAtual.ProximoEstado = MensagemAcessoNegado.getInstance();

                byte comando = 27;
                retorno = comunicacao.EnviarDados(innerAtual.IP, comando);

                // This state is passed as the retry target, so a failed send tries turning on the
                // red light again.
                ValidarRetorno(retorno, innerAtual, this);
            }
            catch (System.Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Estados.Reconectar.getInstance();
            }
        }
        #endregion

    }
}
