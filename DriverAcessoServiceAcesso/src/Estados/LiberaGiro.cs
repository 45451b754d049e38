/*
 * Calls the inner's LiberarGiroEquipamento and validates the result, with AguardarComando as
 * EstadoAtual and MensagemAcessoLiberado as ProximoEstado.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class LiberaGiro : AbstractEstados
    {
        private static LiberaGiro libera;

        public static LiberaGiro getInstance()
        {
            if (libera == null)
            {
                libera = new LiberaGiro();
            }
            return libera;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // When a ping cycle ran, the release is not attempted in this call and the state
                // stays LiberaGiro.
                if (VerificaTempoEnvioPingOnline(innerAtual) == false)
                {
                    innerAtual.ProximoEstado = MensagemAcessoLiberado.getInstance();
                    // Both state fields are set before LiberarGiroEquipamento and ValidarRetorno
                    // run, so they already hold the new values when those calls execute.
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    bool retorno;
                    retorno = innerAtual.LiberarGiroEquipamento(ref comunicacao);
                    ValidarRetorno(retorno, innerAtual, getInstance());
                }
            }

            catch (Exception ex)
            {
                global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                //se der erro causar reset no inner innerAtual.EstadoAtual
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
