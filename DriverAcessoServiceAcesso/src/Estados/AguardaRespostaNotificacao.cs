/*
 * Runs repeatedly for a device while a notification reply is pending. Once AguardandoNotificacao
 * is false, it logs the card and moves the device to ConfigurarEntradas. Until then it returns
 * whenever VerificaTempoEnvioPingOnline returns true. After Utils.AGUARDA_COMANDO seconds it sends
 * the default prompt with command 0x68, records a Notificacao and clears the flag, so the next
 * pass takes the first branch.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardaRespostaNotificacao : AbstractEstados
    {
        private static AguardaRespostaNotificacao aguardar;

        public static AguardaRespostaNotificacao getInstance()
        {
            if (aguardar == null)
            {
                aguardar = new AguardaRespostaNotificacao();
            }
            return aguardar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {

            if (!innerAtual.AguardandoNotificacao)
            {
                Log.GetInstance().GravarLogInner(innerAtual, "Recebeu resposta da Notificação, cartão "  + innerAtual.AcessoAtual.Cartao, true);
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();
            }
            else
            {
                if (VerificaTempoEnvioPingOnline(innerAtual))
                {
                    return;
                }

                // Math.Abs makes a clock moved backwards count as elapsed time too.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoRespostaNotificacao).TotalSeconds) > Utils.AGUARDA_COMANDO)
                {
                    byte[] buffer = MontarMensagemPadrao("    Aproxime        o Cartao", false);
                    bool temp = comunicacao.EnviarDados(innerAtual.IP, 0x68, buffer, 0);
                    innerAtual.MsgNumber = 0;
                    ValidarRetorno(temp, innerAtual, this);
                    Notificacao notificacao = new Notificacao(innerAtual.Dispositivo, "Não foi possível receber a resposta da concentradora Senior em " + Utils.AGUARDA_COMANDO + " segundos");
                    NotificacaoDAO.getInstance().Adicionar(notificacao);
                    innerAtual.AguardandoNotificacao = false;
                }
            }


        }

    }
}
