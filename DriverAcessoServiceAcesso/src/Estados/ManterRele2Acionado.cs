/*
 * Sends command 0x05 to the inner, then hands control to AguardarComando and resumes the chain
 * stored in EstadoSubsequente.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class ManterRele2Acionado : AbstractEstados
    {
        private static ManterRele2Acionado manter;
        public static ManterRele2Acionado getInstance()
        {
            if (manter == null)
            {
                manter = new ManterRele2Acionado();
            }
            return manter;
        }
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno = false;
                // The state queued by the previous step becomes ProximoEstado, so it runs after
                // the reply arrives.
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                retorno = comunicacao.EnviarDados(innerAtual.IP, 0x05);
                // A failed send retries this state until TentativasEnvioComando passes three, then
                // switches to Reconectar; exceptions also lead to Reconectar.
                ValidarRetorno(retorno, innerAtual, this);
            }
            catch (Exception e)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + e.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
