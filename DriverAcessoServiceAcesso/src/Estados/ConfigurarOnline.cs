/*
 * Sends the online-mode configuration to an Inner and reports the inner as online once the send is
 * accepted. Work happens only when the inner is disconnected or VerificaTempoEnvioPingOnline
 * returns false; otherwise the call leaves the states untouched. The configuration is assembled
 * into innerAtual.Configuracao and its Buffer100 is sent. The inner then waits in AguardarComando
 * with EstadoHabilitarFuncoes queued next, and any exception logs the device and switches it to
 * Reconectar.
 */
using System;
using System.Threading;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado Reponsável por enviar a configuração On-line para o Dispositivo
    /// </summary>
    public class ConfigurarOnline : AbstractEstados
    {
        #region "Propriedade"
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static ConfigurarOnline config;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static ConfigurarOnline getInstance()
        {
            if (config == null)
            {
                config = new ConfigurarOnline();
            }
            return config;
        }

        /// <summary>
        /// Processa a resposta
        /// </summary>
        /// <param name="innerAtual">innerAtual Atual</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (!innerAtual.Conectado || !VerificaTempoEnvioPingOnline(innerAtual))
                {
                    // BeginCriticalRegion tells the runtime host that an abort or unhandled
                    // exception from this point on could affect other tasks in the application
                    // domain.
                    Thread.BeginCriticalRegion();
                    // Must run before the send, because the payload sent below is read from
                    // innerAtual.Configuracao.Buffer100.
                    MontaConfiguracaoInner(innerAtual, Enumeradores.modoComunicacao.MODO_ON_LINE);
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    innerAtual.ProximoEstado = EstadoHabilitarFuncoes.getInstance();
                    bool retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.Configuracao, innerAtual.Configuracao.Buffer100, 0);

                    // NotificarInnerOnLine is called only when ValidarRetorno returns true for
                    // this send.
                    if (ValidarRetorno(retorno, innerAtual, getInstance()))
                    {
                        NotificarInnerOnLine(innerAtual);
                    }
                }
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
