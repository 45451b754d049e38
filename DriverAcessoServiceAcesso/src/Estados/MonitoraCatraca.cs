/*
 * Watches a turnstile after a granted access and reports how that access ended. Each call handles
 * at most one ticket: origin 5 reports a walk-away and origin 6 records the arm turn, and both
 * notify and move to AguardaRespostaNotificacao. With no ticket, the wait since AguardaGiro is
 * compared with TempoBurla. Once it runs out, the access is reported as Permitido_Burla. Nothing
 * happens while VerificaTempoEnvioPingOnline returns true, and any exception logs the device and
 * moves the inner to Reconectar.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.Acesso.Estados;
namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Responsável por Tratar a Mensagem do Monitoramento
    /// </summary>
    public class MonitoraCatraca : AbstractEstados
    {
        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static MonitoraCatraca monitora;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static MonitoraCatraca getInstance()
        {
            if (monitora == null)
            {
                monitora = new MonitoraCatraca();
            }
            return monitora;
        }

        /// <summary>
        /// Processa a mensagem do dispositivo verificando se o giro do braço da catraca foi feito ou foi detectado burla no acesso
        /// </summary>
        /// <param name="innerAtual">Dispositivo acessado</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // When the check returns true the call does nothing and neither tickets nor timers
                // are touched.
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    if (innerAtual.Bilhetes.Count > 0)
                    {

                        // The ticket's time is copied whatever its origin, even for origins other
                        // than 5 or 6.
                        innerAtual.AcessoAtual.DataAcesso = innerAtual.Bilhetes[0].Data;

                        // Only origins 5 and 6 change state; a ticket with any other origin is
                        // dropped without notifying or leaving this state.
                        if (innerAtual.Bilhetes[0].Origem == 5)
                        {
                           LOG.Log.GetInstance().GravarLogInner(innerAtual, "Não girou a catraca " , true);
                           // A walk-away after an access that required a random search gets its
                           // own result, which MensagemAcessoNegado later uses to pick
                           // TempoMSGNegarRevista.
                           if (innerAtual.AcessoAtual.RetornoAcesso == Enumeradores.SubRetornoSenior.PermitidoComRevistaAleatoria)
                           {
                               innerAtual.AcessoAtual.RetornoAcesso = Enumeradores.SubRetornoSenior.DesistenciaAcessoRevista;
                           }
                           else
                           {
                               innerAtual.AcessoAtual.RetornoAcesso = Enumeradores.SubRetornoSenior.DesistenciaAcesso;
                           }
                         innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                         innerAtual.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                        // Written after the state change, so the log line shows
                        // AguardaRespostaNotificacao as the state name, while the line for origin
                        // 6 is written before its change and shows MonitoraCatraca.
                        LOG.Log.GetInstance().GravarLogInner(innerAtual, "Fim do Acionamento do giro da catraca " + innerAtual.AcessoAtual.Cartao, true);
                        }
                        else if (innerAtual.Bilhetes[0].Origem == 6)
                        {
                            // The arm-turn ticket's complement is copied into the access before it
                            // is reported.
                            innerAtual.AcessoAtual.Complemento = innerAtual.Bilhetes[0].Complemento;
                            innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                            LOG.Log.GetInstance().GravarLogInner(innerAtual, "Girou o braço da catraca " + innerAtual.AcessoAtual.Cartao, true);
                            innerAtual.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                        }
                        
                        // Remove deletes the first element equal to Bilhetes[0], which is that
                        // first ticket, so later tickets wait for later calls.
                        innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                    }
                    else
                    {
                        #region "Burla Catraca"
                        // A zero timeout is replaced by 20 seconds and stored on the inner, so it
                        // is applied only once.
                        if (innerAtual.TempoBurla == 0)
                        {
                            innerAtual.TempoBurla = 20;
                        }
                        // With AguardaGiro at 10:00:00 and TempoBurla 20, the check first passes
                        // at 10:00:20; Math.Abs makes a clock set back by 20 seconds or more
                        // trigger it as well.
                        if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaGiro).TotalSeconds) >= innerAtual.TempoBurla)
                        {
                            LOG.Log.GetInstance().GravarLogInner(innerAtual, "Pedestre segurou o braço da catraca no acesso liberado", true);
                            innerAtual.AcessoAtual.RetornoAcesso = Enumeradores.SubRetornoSenior.Permitido_Burla;
                            innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                            innerAtual.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                        }
                        #endregion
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
