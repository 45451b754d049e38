/*
 * Sends presentation messages to a device and then hands over to ConfigurarMudancaOnlineOffline.
 * Processar sets AguardarComando as the current state before sending command 0x86. The message
 * block comes from EnviarMensagensApresentacaoMudancaOnOff, with VerificaMensagemPadrao filling
 * both lines. A failure is logged and leads to Reconectar.
 */
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class MensagemApresentacaoOffline : AbstractEstados
    {
        private static MensagemApresentacaoOffline mensagem;

        public static MensagemApresentacaoOffline getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemApresentacaoOffline();
            }
            return mensagem;
        }
        private byte comando;

        public MensagemApresentacaoOffline()
        {
            comando = 0x86;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                DefinirMsgAcessoPadrao(innerAtual);
                innerAtual.ProximoEstado = ConfigurarMudancaOnlineOffline.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                this.ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, comando, innerAtual.EnviarMensagensApresentacaoMudancaOnOff(VerificaMensagemPadrao(innerAtual, false), (VerificaMensagemPadrao(innerAtual, false)), 0, true), 0), innerAtual, this);
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Picks a line from ConfigAutomaticas: BLOQUEADO gives "Acesso Bloqueado" and EMERGENCIA
        /// gives "Acesso Liberado". Any other value gives the default " Acesso Liberado.", with its
        /// leading space and final period.
        /// </summary>
        private String DefinirMsgAcessoPadrao(AbstractInner innerAtual)
        {
            String l1 = " Acesso Liberado.";
            if (innerAtual.ConfigAutomaticas == Enumeradores.ConfigAutomaticas.BLOQUEADO)
            {
                l1 = "Acesso Bloqueado";
            }
            else if (innerAtual.ConfigAutomaticas == Enumeradores.ConfigAutomaticas.EMERGENCIA)
            {
                l1 = "Acesso Liberado";
            }
            return l1;
        }
    }
}
