/*
 * Logs the type name of the inner's current EstadoBio, restarts AguardaTempoBilhete, and sends the
 * request that EstadoBio builds.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.ModeloBio;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class RequisicaoBio : AbstractEstados
    {
        private static RequisicaoBio requisicao;

        public static RequisicaoBio getInstance()
        {
            if (requisicao == null)
            {
                requisicao = new RequisicaoBio();
            }
            return requisicao;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                Log.GetInstance().GravarLogInner(innerAtual, "Envia requisição no estado bio " + innerAtual.EstadoBio.GetType().Name, false);
                innerAtual.AguardaTempoBilhete = DateTime.Now;
                // The bio state builds the command and payload, and this class only validates the
                // result. A different bio request therefore comes from a different EstadoBio, not
                // from a change here.
                ValidarRetorno(innerAtual.EstadoBio.EnviarRequisicao(innerAtual, comunicacao), innerAtual, this);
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
