/*
 * State of a device's state machine that sends the short beep. For the random-search outcomes
 * (allowed with random search, or denied with search), each pass must come more than 400 ms after
 * the previous one. The first two passes come back to this state, and the third sends the flow to
 * AcionarRele2, or to EstadoSubsequente for a Catraca with Urna set. Any other outcome goes
 * straight on to EstadoSubsequente. Every pass that is not waiting sets AguardarComando, sends
 * OnkeySolicitar and hands the send result to ValidarRetorno. Exceptions are logged and move the
 * device to Reconectar.
 */
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class BipCurto : AbstractEstados
    {
        static BipCurto bip;

        /// <summary>
        /// A single shared instance serves every device, so all per-device progress, such as the
        /// beep count and timer, is kept on innerAtual.
        /// </summary>
        public static BipCurto getInstance()
        {
            if (bip == null)
            {
                bip = new BipCurto();
            }
            return bip;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool retorno = false;
                if (innerAtual.AcessoAtual.RetornoAcesso == global::DriverAcessoService.Acesso.Estados.Enumeradores.SubRetornoSenior.PermitidoComRevistaAleatoria ||
                    innerAtual.AcessoAtual.EstatusLiberacao == global::DriverAcessoService.Acesso.Estados.Enumeradores.FLiberaAcesso.ACESSO_NEGADO_Com_Revista)
                {
                    //Antes de continuar aguarda 400 ms para liberar o bip
                    if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaBip).TotalMilliseconds) > 400)
                    {
                        EnviarTresBipsRevistaAleatoria(innerAtual);
                    }
                    else
                    {
                        // Within the 400 ms window nothing is sent and EstadoAtual is left as is,
                        // so this state runs again on the next pass.
                        return;
                    }
                }
                else
                {
                    innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                }

                innerAtual.EstadoAtual = AguardarComando.getInstance();
                retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)HttpInner.Comando.OnkeySolicitar);
                ValidarRetorno(retorno, innerAtual, BipCurto.getInstance());
            }
            catch (System.Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// The post-increment compares the old count. Values 0 and 1 come back here and restart the
        /// timer; value 2 picks the final step. The counter is not reset in this class.
        /// </summary>
        private void EnviarTresBipsRevistaAleatoria(AbstractInner innerAtual)
        {
            //Envia 3, faz dois e na 3 aciona relé 2
            if (innerAtual.CountBipsRevista++ < 2)
            {
                innerAtual.ProximoEstado = this;
                innerAtual.AguardaBip = DateTime.Now;
            }
            else
            {
                // Relay 2 is chosen unless the device is a Catraca whose Urna flag is true.
                if (!(innerAtual is DriverAcessoService.Acesso.Entidades.Catraca) || !((DriverAcessoService.Acesso.Entidades.Catraca)innerAtual).Urna)
                {
                    innerAtual.ProximoEstado = global::DriverAcessoService.Acesso.Estados.AcionarRele2.getInstance();
                }
                else
                {
                    innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                }
            }
        }
    }
}
