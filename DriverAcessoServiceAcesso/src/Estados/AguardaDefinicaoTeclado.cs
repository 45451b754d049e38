/*
 * Handles the step where an inner waits for a keypad choice after a card read. A first queued
 * ticket with Origem 1 and Complemento 66 or 67 copies that complemento to the current access,
 * drops the ticket, starts the reply timer and raises the access request with AguardaLiberacao as
 * the new state. Any other ticket resends the "Entrada ou Saida" prompt under AguardarComando,
 * with ConfigurarEntradasTeclado as ProximoEstado. With no tickets, the inner falls back to
 * ConfigurarEntradas once five seconds have passed since AguardaEnvioComando.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardaDefinicaoTeclado : AbstractEstados
    {
        private static AguardaDefinicaoTeclado config;

        /// <summary>
        /// Command byte used for every display message sent from this state; dados is rebuilt
        /// before each send.
        /// </summary>
        private byte cmd = 104;
        private byte[] dados = null;
        /// <summary>
        /// A single request helper held by the singleton and reused for every inner that passes
        /// through this state.
        /// </summary>
        SolicitarAcesso requisitar = new SolicitarAcesso();

        public static AguardaDefinicaoTeclado getInstance()
        {
            if (config == null)
            {
                config = new AguardaDefinicaoTeclado();
            }
            return config;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (innerAtual.Bilhetes.Count > 0)
                {

                    if ((innerAtual.Bilhetes[0].Origem == 1)
                        && ((innerAtual.Bilhetes[0].Complemento == 66) 
                        || (innerAtual.Bilhetes[0].Complemento == 67)))
                    {
                        innerAtual.AcessoAtual.Complemento = innerAtual.Bilhetes[0].Complemento;
                        innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                        // AguardaLiberacao compares this timestamp with Registro TempoResposta to
                        // decide when the request has gone unanswered.
                        innerAtual.AguardaRespostaSenior = DateTime.Now;
                        innerAtual.EstadoAtual = AguardaLiberacao.getInstance();
                        requisitar.RequisitarAcesso(innerAtual);

                    }
                    else
                    {
                        innerAtual.ProximoEstado = ConfigurarEntradasTeclado.getInstance();
                        innerAtual.EstadoAtual = AguardarComando.getInstance();
                        dados = MontarMensagemPadrao("Entrada   ou         Saida!", false);
                        if (ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, cmd, dados), innerAtual, this))
                        {
                            // The ticket is removed only when the prompt send validates, so after
                            // a failed send the same ticket is examined again.
                            innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                        }
                    }

                }
                else
                {
                    // Math.Abs makes the test independent of subtraction order:
                    // AguardaEnvioComando 6 seconds ago gives 6 >= 5 and reconfigures inputs, 3
                    // seconds ago only runs the ping check.
                    if (Math.Abs(innerAtual.AguardaEnvioComando.Subtract(DateTime.Now).TotalSeconds) >= 5)
                    {
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                    }
                    else
                    {
                        VerificaTempoEnvioPingOnline(innerAtual);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                //se der erro causar reset no inner innerAtual.EstadoAtual
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
