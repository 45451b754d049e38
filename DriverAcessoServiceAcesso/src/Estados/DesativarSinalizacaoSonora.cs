/*
 * Sends a sound-signalling configuration whose 16-byte payload is all zeros, then routes the inner
 * to Polling. The next state is fixed here rather than taken from EstadoSubsequente. The send
 * result goes to ValidarRetorno, and any exception logs the device and moves the inner to
 * Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado responsavel por desativar a sinalizacao sonora do Inner
    /// </summary>
    public class DesativarSinalizacaoSonora : AbstractEstados
    {

        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static DesativarSinalizacaoSonora ligar;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static DesativarSinalizacaoSonora getInstance()
        {
            if (ligar == null)
            {
                ligar = new DesativarSinalizacaoSonora();
            }
            return ligar;
        }

        /// <summary>
        /// Processa a resposta
        /// </summary>
        /// <param name="innerAtual">Inner Atual</param>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                // Unlike the relay and beep states, the next state is always Polling, whatever
                // EstadoSubsequente holds.
                innerAtual.ProximoEstado = Polling.getInstance();

                bool retorno = false;
                // New byte arrays start zeroed, so all 16 bytes are 0; the assignment to the first
                // byte only makes that value explicit.
                byte[] dados = new byte[16];
                dados[0] = 0;
                retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.Configura_Sinalizacao_Sonora, dados, 0);
                ValidarRetorno(retorno, innerAtual, this);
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
