/*
 * Sends the long-beep command to one Inner and then hands control to the state queued to follow
 * it. Processar puts the inner in AguardarComando with EstadoSubsequente as the next state, sends
 * BIP3 with no payload and passes the send result to ValidarRetorno. Any exception logs the device
 * number and moves the inner to Reconectar.
 */
using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Sinaliza em longo bip no Inner (Buzzer)
    /// </summary>
    public class BipLongo : AbstractEstados
    {
        #region "Propriedade"
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static BipLongo bipLongo;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static BipLongo getInstance()
        {
            // Created on first use and then reused for every inner; the object keeps no per-inner
            // data, so sharing it is enough.
            if (bipLongo == null)
            {
                bipLongo = new BipLongo();
            }
            return bipLongo;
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
                // The state that follows the beep comes from EstadoSubsequente, so whoever routes
                // an inner here must set that first.
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.BIP3);
                ValidarRetorno(retorno, innerAtual, getInstance());
            }
            catch (Exception erro)
            {
                // Message and stack trace are logged against the device number before the inner is
                // sent to Reconectar.
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
        #endregion
    }
}
