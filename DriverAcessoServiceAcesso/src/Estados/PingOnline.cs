/*
 * State that sends BlocoOnline to the device and then waits in AguardarComando. The state after
 * that comes from the device's EstadoSubsequentePingOnLine, so whoever sets that field decides
 * where the flow picks up after the ping. Send results go to ValidarRetorno, and exceptions are
 * logged before the device moves to Reconectar.
 */
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class PingOnline : AbstractEstados
    {
        static PingOnline ping;

        public static PingOnline getInstance()
        {
            if (ping == null)
            {
                ping = new PingOnline();
            }
            return ping;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequentePingOnLine;
                bool retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)HttpInner.Comando.BlocoOnline);
                ValidarRetorno(retorno, innerAtual, this);
            }
            catch (System.Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
