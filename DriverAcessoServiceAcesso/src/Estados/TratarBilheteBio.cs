/*
 * Handles a ticket reply from a biometric terminal by passing it to the terminal's EstadoBio,
 * which does the model-specific handling. Any exception is logged under the device number and
 * moves the terminal to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.Acesso.ModeloBio;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarBilheteBio : AbstractEstados
    {
        private static TratarBilheteBio tratar;
        public static TratarBilheteBio getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarBilheteBio();
            }
            return tratar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // When the ping-time check returns true, ticket handling is skipped for this pass.
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    innerAtual.EstadoBio.TratarRespostaBilhete(innerAtual);
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
