/*
 * Shows "RECOLHA O CARTAO" on the inner with command 104. AguardarComando becomes EstadoAtual,
 * AcionarRele2 is ProximoEstado and MonitoraUrna is EstadoSubsequente. The ping check is not run
 * here, and any exception sends the inner to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    public class MensagemAcessoUrna : AbstractEstados
    {
        private static MensagemAcessoUrna mensagem;

        public static MensagemAcessoUrna getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemAcessoUrna();
            }
            return mensagem;
        }

        /// <summary>
        /// The singleton shares cmd, dados and retorno across all inners; each call overwrites them
        /// before use.
        /// </summary>
        private byte cmd = 104;
        private byte[] dados = null;
        private bool retorno = false;
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.ProximoEstado = AcionarRele2.getInstance();
                innerAtual.EstadoSubsequente = MonitoraUrna.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                // Unlike the other message states shown, this one passes true as the second
                // argument of MontarMensagemPadrao; the text goes through StringDisplay32 first.
                dados = MontarMensagemPadrao(Utils.StringDisplay32("RECOLHA O CARTAO "), true);
                retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                ValidarRetorno(retorno, innerAtual, this);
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
