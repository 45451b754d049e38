/*
 * Sends the display message for a granted access as command 104. A PermitidoComRevistaAleatoria
 * result replaces AcessoAtual.Mensagem with a fixed text. A null or empty message falls back to a
 * default text, which differs for PermitidoAcompanhadoAutorizador, and any other message is sent
 * as given. Each text goes through Utils.StringDisplay32 and MontarMensagemPadrao, and the send
 * result goes to ValidarRetorno. An exception is logged and leads to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class MensagemAcessoLiberado : AbstractEstados
    {
        private static MensagemAcessoLiberado mensagem;
        private byte cmd = 104;
        /// <summary>
        /// Rebuilt on every call. It lives on the one shared instance, so it only ever holds the
        /// last message built.
        /// </summary>
        private byte[] dados = null;

        public static MensagemAcessoLiberado getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemAcessoLiberado();
            }
            return mensagem;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // This overwrites any message already set for the access.
                if (innerAtual.AcessoAtual.RetornoAcesso == SubRetornoSenior.PermitidoComRevistaAleatoria)
                {
                    innerAtual.AcessoAtual.Mensagem = Utils.StringDisplay32("  Selecionado   Para Revista");
                }

                // Called before the send, so the next state is already chosen; a throw during the
                // send still replaces it with Reconectar.
                innerAtual.DefinirEstadoMensagemAcessoLiberado();
                bool resultado = false;
                if(innerAtual.AcessoAtual.Mensagem == null || innerAtual.AcessoAtual.Mensagem.Equals(""))
                {
                    if (innerAtual.AcessoAtual.RetornoAcesso == SubRetornoSenior.PermitidoAcompanhadoAutorizador)
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32("Acesso Liberado por Autorizador!"), false);
                        resultado = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                    }
                    else
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32("Acesso Liberado!"), false);
                        resultado = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                    }
                }
                else
                {
                    dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.AcessoAtual.Mensagem), false);
                    resultado = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                }
                ValidarRetorno(resultado, innerAtual, this);
            }
            catch (System.Exception ex)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

    }
}
