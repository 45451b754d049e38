/*
 * Waits until the message on the inner has been shown for more than TempoMensagem seconds, then
 * sends command 0x0F and picks the next states. One shared instance serves every inner, and all
 * per-device state lives on the AbstractInner passed in.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardarTempoMensagem : AbstractEstados
    {
        private static AguardarTempoMensagem aguarda;
        public static AguardarTempoMensagem getInstance()
        {
            if (aguarda == null)
            {
                aguarda = new AguardarTempoMensagem();
            }
            return aguarda;
        }
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // A true return means the ping or firmware state was already chosen, so nothing
                // else happens this cycle.
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    bool retorno;
                    // Math.Abs also counts a clock moved backwards as elapsed time; with
                    // TempoMensagem 3, this fires only after more than 3 seconds.
                    if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaMensagem).TotalSeconds) > innerAtual.TempoMensagem)
                    {
                        // States are set before sending so that, on a failed send, ValidarRetorno
                        // can replace EstadoAtual with this state for a retry, or with Reconectar
                        // on the fourth consecutive failure.
                        innerAtual.EstadoAtual = AguardarComando.getInstance();
                        DefinirEstados(innerAtual);
                        retorno = comunicacao.EnviarDados(innerAtual.IP, 0x0F);
                        if (ValidarRetorno(retorno, innerAtual, this))
                        {
                            // Only a real liberation result is notified; TIMEOUT or Nenhum
                            // reroutes the chain toward ConfigurarEntradas instead.
                            if (innerAtual.AcessoAtual.EstatusLiberacao != Enumeradores.FLiberaAcesso.TIMEOUT && innerAtual.AcessoAtual.EstatusLiberacao != Enumeradores.FLiberaAcesso.Nenhum)
                            {
                                innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                            }
                            else
                            {
                                DefinirEstadosSemNotificacao(innerAtual);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + e.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        private void DefinirEstados(AbstractInner innerAtual)
        {
            // Firmware 4 and above turns the red light off first and parks the following step in
            // EstadoSubsequente.
            if (innerAtual.Firmware.VersaoAlta >= 4)
            {
                innerAtual.ProximoEstado = DesligarLuzVermelha.getInstance();
                innerAtual.EstadoSubsequente = AguardaRespostaNotificacao.getInstance();
            }
            else
            {
                innerAtual.ProximoEstado = AguardaRespostaNotificacao.getInstance();
            }
        }

        private void DefinirEstadosSemNotificacao(AbstractInner innerAtual)
        {
            if (innerAtual.Firmware.VersaoAlta >= 4)
            {
                innerAtual.ProximoEstado = DesligarLuzVermelha.getInstance();
                innerAtual.EstadoSubsequente = ConfigurarEntradas.getInstance();
            }
            else
            {
                innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();
            }
        }
    }
}
