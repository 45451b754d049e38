/*
 * Sends the relay-1 trigger command to one terminal as a step in its state machine, then leaves
 * the terminal in AguardarComando until the reply is handled. getInstance returns one shared
 * instance, so all per-terminal data lives on the AbstractInner that is passed in.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{

    public class AcionarRele1 : AbstractEstados
    {
        private static AcionarRele1 acionar;

        /// <summary>
        /// Creates the shared instance on the first call and returns it on every later call.
        /// </summary>
        public static AcionarRele1 getInstance()
        {
            if (acionar == null)
            {
                acionar = new AcionarRele1();
            }
            return acionar;
        }
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunica)
        {
            try
            {
                bool ret = false;

                // The queued follow-up state becomes the state that runs after the reply, and
                // AguardarComando waits for that reply.
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                // When relay 2 comes next, its follow-up is taken from ProximoEstadoRele. This
                // continues the chain relay 1, then relay 2, then ProximoEstadoRele.
                if (innerAtual.ProximoEstado is AcionarRele2)
                {
                    innerAtual.EstadoSubsequente = innerAtual.ProximoEstadoRele;
                }

                // Command byte 0x01 with no payload. Its result goes to ValidarRetorno together
                // with this state.
                ret = comunica.EnviarDados(innerAtual.IP, 0x01);

                this.ValidarRetorno(ret, innerAtual, AcionarRele1.getInstance());
            }
            catch (Exception ex)
            {
                // On any failure the error is logged under the device number, and the terminal is
                // sent to Reconectar instead of waiting.
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
