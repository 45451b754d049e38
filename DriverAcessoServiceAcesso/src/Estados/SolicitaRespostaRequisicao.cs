/*
 * Polls the equipment for the reply to a pending biometric request, at most once per 200 ms and
 * only when no online ping is due. Each poll restarts the timer, waits in AguardarComando with
 * RespostaBio queued next, and clears Pacote before asking for the reply.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class SolicitaRespostaRequisicao : AbstractEstados
    {
        private static SolicitaRespostaRequisicao solicita;

        public static SolicitaRespostaRequisicao getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitaRespostaRequisicao();
            }
            return solicita;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    // Math.Abs also counts a timestamp later than now as elapsed. For example, 150
                    // ms after the last poll nothing happens, and 250 ms after it a new poll
                    // starts.
                    if (Math.Abs(innerAtual.TempoSolicitarRespostaBio.Subtract(DateTime.Now).TotalMilliseconds) > 200)
                    {
                        innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
                        innerAtual.EstadoAtual = AguardarComando.getInstance();
                        innerAtual.ProximoEstado = RespostaBio.getInstance();
                        innerAtual.Pacote = new byte[0];
                        if (innerAtual.Firmware.VersaoAlta <= 5)
                        {
                            // Firmware major version 5 or lower asks with 17 as the last argument
                            // and later versions with 18, the two reply lengths
                            // QuantidadeBiometrias tells apart.
                            ValidarRetorno(comunicacao.ReceberDados(innerAtual.IP, 220, 17), innerAtual, this);
                        }
                        else
                        {
                            ValidarRetorno(comunicacao.ReceberDados(innerAtual.IP, 240, 18), innerAtual, this);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is logged for the device and the state machine moves to Reconectar.
                global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
