/*
 * Sends the command that deactivates relay 2 on an Inner and then resumes whatever state was
 * queued in EstadoSubsequente. The inner is placed in AguardarComando before RelayDesativa is sent
 * without a payload, and the result goes to ValidarRetorno. An exception logs the device number
 * and switches the inner to Reconectar.
 */
using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado responsavel por Desabilitar o Rele2 no Inner
    /// </summary>
    public class DesabilitarRele2 : AbstractEstados
    {

        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static DesabilitarRele2 desabilita;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static DesabilitarRele2 getInstance()
        {
            // Single shared instance, created lazily; it holds no per-inner fields.
            if (desabilita == null)
            {
                desabilita = new DesabilitarRele2();
            }
            return desabilita;
        }

        /// <summary>
        /// Processa a resposta
        /// </summary>
        /// <param name="innerAtual">Inner Atual</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao )
        {
            try
            {
                bool retorno = false;
                // The follow-up state is whatever the caller stored in EstadoSubsequente before
                // routing the inner here.
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.RelayDesativa);
                ValidarRetorno(retorno, innerAtual, getInstance());
            }
            catch (Exception erro)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
        #endregion
    }
}
