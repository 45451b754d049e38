/*
 * State that polls the turnstile's rotation data through a 3-byte Condensada2 read. A request is
 * made only when VerificaTempoEnvioPingOnline returns false and more than 100 ms have passed since
 * AguardaGiro. It then waits in AguardarComando with TratarMonitoraTorniquete as the next state.
 * On any other pass it returns and leaves the states unchanged.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class MonitoraTorniquete : AbstractEstados
    {
        static MonitoraTorniquete monitora;

        public static MonitoraTorniquete getInstance()
        {
            if (monitora == null)
            {
                monitora = new MonitoraTorniquete();
            }
            return monitora;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    // Math.Abs makes a clock moved back by more than 100 ms count as elapsed as
                    // well.
                    if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaGiro).TotalMilliseconds) > 100)
                    {
                        innerAtual.ProximoEstado = TratarMonitoraTorniquete.getInstance();
                        innerAtual.EstadoAtual = AguardarComando.getInstance();
                        bool retorno = comunicacao.ReceberDados(innerAtual.IP, (byte)HttpInner.Comando.Condensada2, 3);
                        ValidarRetorno(retorno, innerAtual, this);
                        // The timer restarts after each request, whatever the send result, so
                        // requests stay at least 100 ms apart.
                        innerAtual.AguardaGiro = DateTime.Now;
                    }
                }
            }
            catch (System.Exception ex)
            {
                innerAtual.EstadoAtual = Reconectar.getInstance();
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
            }

        }
    }
}
