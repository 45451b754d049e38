using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado solicita que uma senha seja informada, pelo display quando o dispositivo estiver no modo comunicacao com teclado
    /// </summary>
    public class SolicitaSenhaTeclado : AbstractEstados
    {

        /// <summary>
        /// Command 104 is the same display-message command used by MensagemAcessoNegado.
        /// </summary>
        private byte cmd = 104;

        private byte[] dados = null;

        private bool retorno = false;

        #region "Propriedade"
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static SolicitaSenhaTeclado solicita;

        #endregion

        #region "Métodos"


        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static SolicitaSenhaTeclado getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitaSenhaTeclado();
            }
            return solicita;
        }

        /// <summary>
        /// Envia ao display a mensagem solicitando a senha
        /// </summary>
        /// <param name="innerAtual">Dispositivo acessado</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // The prompt is skipped while the online ping is due, and is retried on a later
                // cycle.
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    // When the terminal answers, the next step is ConfigurarEntradasSenha, which
                    // sets up the inputs that take the password.
                    innerAtual.ProximoEstado = ConfigurarEntradasSenha.getInstance();
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    // The leading space in the text is part of the 32-character display line built
                    // by StringDisplay32.
                    dados = MontarMensagemPadrao(Utils.StringDisplay32(" FAVOR INFORMAR SENHA:"), false);
                    retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, 0);
                    ValidarRetorno(retorno, innerAtual, this);
                }
            }
            catch (Exception erro)
            {
                // Any exception sends the terminal to Reconectar.
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }


        #endregion
    }
}
