/*
 * Starts a date and time request for a device. It stamps AguardaEnvioComando with the current time
 * and logs it, then switches the device to AguardarComando with EnviaDataHora as the next state.
 * It then waits 100 ms and asks the Senior singleton for the date and time. A failure is logged
 * and leads to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System.Threading;

namespace DriverAcessoService.Acesso.Estados
{
    public class SolicitaDataHora : AbstractEstados
    {
        private static SolicitaDataHora solicita;

        public static SolicitaDataHora getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitaDataHora();
            }
            return solicita;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.AguardaEnvioComando = DateTime.Now;
                Log.GetInstance().GravarLogGeral("SolicitaDataHora -> Data AguardaEnvioComando " + innerAtual.AguardaEnvioComando.ToString("HH:mm:ss"));
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = EnviaDataHora.getInstance();
                // The states are already switched before this pause, so they are in place when
                // Senior.SolicitarDataHora runs.
                Thread.Sleep(100);
                Senior.getInstance().SolicitarDataHora(innerAtual);
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
