/*
 * One state of a per-device state machine, shared through the single instance getInstance returns.
 * Processar sets the device to AguardarComando with MensagemAcessoLiberado queued next. It then
 * sends a command chosen by firmware line and hands the send result to ValidarRetorno. Any
 * exception moves the device to Reconectar instead.
 */
using DriverAcessoService.Acesso.Entidades;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class LigarLuzVerde : AbstractEstados
    {
        private static LigarLuzVerde ligar;
        public LigarLuzVerde()
        { }
        public static LigarLuzVerde getInstance()
        {
            if (ligar == null)
            {
                ligar = new LigarLuzVerde();
            }
            return ligar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // Both states are assigned before sending, so they are already in place whatever
                // EnviarDados returns.
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = MensagemAcessoLiberado.getInstance();
                bool retornoComando = false;
                if (innerAtual.Firmware.Linha == 18)
                {
                    byte[] msg = new byte[16];
                    msg[0] = 1;
                    retornoComando = comunicacao.EnviarDados(innerAtual.IP, 108, msg, 0);
                }
                else
                {
                    retornoComando = comunicacao.EnviarDados(innerAtual.IP, 14);
                }
                ValidarRetorno(retornoComando, innerAtual, this);
            }
            catch (Exception e)
            {
                // The failure is logged for this device, and Reconectar replaces the
                // AguardarComando state set above.
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + e.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
