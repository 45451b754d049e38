/*
 * Chooses a message text from the device's automatic configuration and sends it with command 104,
 * then clears the current access and passes the send result to ValidarRetorno. In emergency mode a
 * registered free message takes priority over a built-in text. Blocked mode has its own text, and
 * any other mode uses the device's own default message with the true flag. Before sending, the
 * device is parked in AguardarComando with Polling as the next state; an exception sends it to
 * Reconectar.
 */
using System;
using DriverAcessoService.LOG;
using DriverAcessoService.Acesso.Entidades;
using Tallania.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Classe Singleton referente a mensagem padrao do estado
    /// </summary>
    public class MensagemPadrao : AbstractEstados
    {
        static MensagemPadrao mensagem;

        /// <summary>
        /// metodo de instanciar a classe
        /// </summary>
        public static MensagemPadrao getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemPadrao();
            }

            return mensagem;
        }

        /// <summary>
        /// Metodo de processar o estado atual da mensagem padrao
        /// </summary>
        public override void Processar(AbstractInner innerAtual, ref  ComunicacaoInner comunicacao)
        {
            try
            {
                bool result = false;
                innerAtual.ProximoEstado = Polling.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                if (innerAtual.ConfigAutomaticas == ConfigAutomaticas.EMERGENCIA)
                {
                    // Only the first message with the MENSAGEM_LIVRE event is used; without one,
                    // the built-in released text is sent.
                    MensagemAcesso mescadastrada = innerAtual.Mensagens.Find(a => a.Evento == (byte)EventosContraAcessoEnum.MENSAGEM_LIVRE);
                    if (mescadastrada != null)
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32(mescadastrada.Mensagem), false);
                        result = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, (byte)0);
                    }
                    else
                    {
                        dados = MontarMensagemPadrao(Utils.StringDisplay32("Acesso Liberado"), false);
                        result = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, (byte)0);
                    }
                }
                else if (innerAtual.ConfigAutomaticas == ConfigAutomaticas.BLOQUEADO)
                {

                    dados = MontarMensagemPadrao(Utils.StringDisplay32("Acesso Bloqueado"), false);
                    result = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, (byte)0);
                }
                else
                {
                    dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.StrMensagemPadrao), true);
                    result = comunicacao.EnviarDados(innerAtual.IP, cmd, dados, (byte)0);
                }
                innerAtual.AcessoAtual = new AcessoAtual();//irio zerar o request do acesso atual
                // Runs after AcessoAtual has been reset, so the previous request is gone whatever
                // the send result was.
                ValidarRetorno(result, innerAtual, this);
            }
            catch (Exception e)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message + e.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }


        /// <summary>
        /// cmd and dados are fields of the single shared instance, so every call for every device
        /// overwrites dados. 104 is the same command SolicitarAcesso uses for its entry-or-exit
        /// message.
        /// </summary>
        byte cmd = 104;
        byte[] dados = null;

    }
}
