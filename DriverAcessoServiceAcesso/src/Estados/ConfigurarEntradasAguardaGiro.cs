/*
 * Stamps AguardaGiro, parks the device in AguardarComando with MonitoraCatraca queued as the next
 * state, and sends command 107 with a fixed five-byte payload. The states are set before sending,
 * so ValidarRetorno already sees them. Any exception is logged and moves the device to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class ConfigurarEntradasAguardaGiro : AbstractEstados
    {
        static ConfigurarEntradasAguardaGiro config;

        public static ConfigurarEntradasAguardaGiro getInstance()
        {

            if (config == null)
            {
                config = new ConfigurarEntradasAguardaGiro();
            }

            return config;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.ProximoEstado = MonitoraCatraca.getInstance();
                innerAtual.AguardaGiro = DateTime.Now;
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                byte[] dados = { 0, 0, 9, 0, 0 };
                bool result = comunicacao.EnviarDados(innerAtual.IP, (byte)107, dados, (byte)0);

                ValidarRetorno(result, innerAtual, this);
            }
            catch (Exception e)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + e.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
