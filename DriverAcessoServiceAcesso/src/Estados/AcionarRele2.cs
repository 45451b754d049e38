/*
 * Sends command 2 to the device at innerAtual.IP. Before the send it makes AguardarComando the
 * current state and the stored EstadoSubsequente the next one. The send result goes to
 * ValidarRetorno, and any exception is logged and moves the device to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class AcionarRele2 : AbstractEstados
    {
        private static AcionarRele2 acionar;
        /// <summary>
        /// One lazily created instance serves every device, so all per-device data lives on
        /// innerAtual.
        /// </summary>
        public static AcionarRele2 getInstance()
        {
            if (acionar == null)
            {
                acionar = new AcionarRele2();
            }

            return acionar;
        }

        public override void Processar(AbstractInner innerAtual, ref Acesso.ComunicacaoInner comunicacao)
        {
            try
            {
                Boolean resultado = false;
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                resultado = comunicacao.EnviarDados(innerAtual.IP, 2);


                ValidarRetorno(resultado,innerAtual,getInstance());

            }
            catch (Exception ex)
            {

                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
