/*
 * Handles the reply to a turnstile monitoring request. Only a 3-byte packet is acted on: the
 * result of MonitorarAcesso goes to ValidarRetorno, with MonitoraTorniquete as the state passed
 * along. Packets of any other length leave the state unchanged, and an exception is logged and
 * moves the device to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarMonitoraTorniquete : AbstractEstados
    {

        #region "Métodos"

        private static TratarMonitoraTorniquete tratar;

        public static TratarMonitoraTorniquete getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarMonitoraTorniquete();
            }

            return tratar;
        }


        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (innerAtual.Pacote.Length == 3)
                {
                    Boolean Sucesso = innerAtual.MonitorarAcesso();

                    ValidarRetorno(Sucesso, innerAtual, MonitoraTorniquete.getInstance());
                    
                }
            }       
            catch (Exception ex)
            {

                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        #endregion
    }
}
