/*
 * Calls the inner's LiberarAcessoEquipamento and validates the result. It sets no state itself and
 * skips the ping check; apart from Reconectar on an exception, any state change comes from those
 * calls.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class LiberarAcesso : AbstractEstados
    {
        private static LiberarAcesso liberar;

        public static LiberarAcesso getInstance()
        {
            if (liberar == null)
            {
                liberar = new LiberarAcesso();
            }
            return liberar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno;
                // comunicacao is passed by ref, so the inner's method can replace the caller's
                // communication object.
                retorno = innerAtual.LiberarAcessoEquipamento(ref comunicacao);
                ValidarRetorno(retorno, innerAtual, getInstance());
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
