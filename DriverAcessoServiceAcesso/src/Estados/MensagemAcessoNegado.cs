/*
 * Shows the access-denied text on an Inner's display and then waits for the message time to pass.
 * The wait length is picked from the access result, and the text is built from
 * AcessoAtual.Mensagem, falling back to a default. The inner goes to AguardarComando with
 * AguardarTempoMensagem queued next. On an accepted send the wait start is stamped, the event is
 * logged and the authorizer's waiting flag is cleared. Exceptions log the device and switch it to
 * Reconectar.
 */
using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Classe Esponsavel por concluir o processo de Acesso Negado do Inner
    /// </summary>
    public class MensagemAcessoNegado : AbstractEstados
    {
        #region Objetos

        /// <summary>
        /// Objeto Comando
        /// </summary>
        private byte cmd = 104;

        /// <summary>
        /// Objeto Dados
        /// </summary>
        private byte[] dados = null;

        #endregion Objetos

        #region "Propriedade"
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static MensagemAcessoNegado mensagem;

        #endregion

        #region "Metodo"

           /// <summary>
        /// Retorna instancia
        /// </summary>
        /// <returns></returns>
        public static MensagemAcessoNegado getInstance()
        {
            // One instance serves every inner, so the cmd and dados fields are shared and dados is
            // overwritten on each call.
            if (mensagem == null)
            {
                mensagem = new MensagemAcessoNegado();
            }
            return mensagem;
        }

        /// <summary>
        /// Envia a mensagem de acesso negado para o display do Inner
        /// </summary>
        /// <param name="innerAtual">Innver Atual</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = AguardarTempoMensagem.getInstance();
                // A walk-away from an access that required a search uses TempoMSGNegarRevista;
                // every other result uses Utils.AGUARDA_MENSAGEM.
                if (innerAtual.AcessoAtual.RetornoAcesso == Enumeradores.SubRetornoSenior.DesistenciaAcessoRevista)
                    innerAtual.TempoMensagem = innerAtual.TempoMSGNegarRevista;
                else
                    innerAtual.TempoMensagem = Utils.AGUARDA_MENSAGEM;
                bool retorno = false;

                // A null or empty message falls back to the default text; a message of only spaces
                // is not empty here, so it trims to nothing and a blank line is sent.
                if (innerAtual.AcessoAtual.Mensagem == null || innerAtual.AcessoAtual.Mensagem == "")
                {
                    dados = MontarMensagemPadrao(Utils.StringDisplay32("Acesso Negado!"), false);
                    retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, 0);
                }
                else
                {
                    // The display text is capped at 32 characters after trimming: a 40-character
                    // message sends its first 32.
                    if (innerAtual.AcessoAtual.Mensagem.Trim().Length> 32)
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.AcessoAtual.Mensagem.Trim().Substring(0,32)), false);
                        retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, 0);
                    }
                    else
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.AcessoAtual.Mensagem.Trim()), false);
                        retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, 0);
                    }
                }
                
                if (ValidarRetorno(retorno, innerAtual, this))
                {
                    // AguardaMensagem is the start point from which the log measures elapsed time;
                    // this log call passes false, so no elapsed time is printed.
                    innerAtual.AguardaMensagem = DateTime.Now;
                    DriverAcessoService.LOG.Log.GetInstance().GravarLogInner(innerAtual, "Acesso Negado.. " , false);
                    // Cleared only after a validated send; if the send fails, the authorizer stays
                    // marked as waiting.
                    innerAtual.DependenteAutorizador.Aguardando = false;
                }
            }
            catch (Exception erro)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        #endregion
    }
}
