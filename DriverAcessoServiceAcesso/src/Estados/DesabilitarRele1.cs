using System;
using System.Windows.Forms;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class DesabilitarRele1 : AbstractEstados
    {
        private static DesabilitarRele1 desabilita;

        public static DesabilitarRele1 getInstance()
        {
            if (desabilita == null)
            {
                desabilita = new DesabilitarRele1();
            }
            return desabilita;
        }

        /// <summary>
        /// Switches relay 1 off (command 6), then moves to the state stored in EstadoSubsequente.
        /// </summary>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                bool resultado = false;
                // -> Indicando que o relay 2 (Bloqueio) deve ativar apos o relay 1 desligar.
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;

                innerAtual.EstadoAtual = AguardarComando.getInstance();
                //Caso seja para ativar o relay 2, devo colocar este status, pois apos desligar relay 1 ligarei relay 2.
                //Acontece apenas no modo emergencia, que desliga bloqueio e normal e depois ativa bloqueio na ordem.
                if (innerAtual.ProximoEstado is DesabilitarRele2)
                {
                    innerAtual.EstadoSubsequente = innerAtual.ProximoEstadoRele;
                }
                resultado = comunicacao.EnviarDados(innerAtual.IP, (byte)6);

                ValidarRetorno(resultado, innerAtual, DesabilitarRele1.getInstance());
            }
            catch(Exception ex)
            {
                global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
