/*
 * Sends opcode 114 with a 72-byte block that sets how a terminal switches between online and
 * offline operation, and starts ticket collection. Before sending, it picks the follow-up state
 * and leaves the terminal in AguardarComando. AguardaColeta is stamped, a notification is stored
 * and the start is logged only when ValidarRetorno accepts the send. ConfiguracaoMudancaOnOff
 * builds the byte block that the send carries.
 */
using System;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class ConfigurarMudancaOnlineOffline : AbstractEstados
    {

        /// <summary>
        /// After a successful send, this text is both stored as a notification and written to the
        /// terminal's log.
        /// </summary>
        private const string DESCRICAO_NOTIFICACAO = "Início da coleta de bilhetes";

        private static ConfigurarMudancaOnlineOffline configurar;

        public static ConfigurarMudancaOnlineOffline getInstance()
        {
            if (configurar == null)
            {
                configurar = new ConfigurarMudancaOnlineOffline();
            }
            return configurar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                byte opcodeConfigMudanca = 114;

                // Terminals flagged for a special card, or using the SmartCardSerialCFG format, go
                // through EnviarTLM first. All others go straight to the collect state that their
                // firmware object provides.
                if (innerAtual.Cartao_Especial == 1 || innerAtual.FormatoCartao == Enumeradores.FormatoCartao.SmartCardSerialCFG)
                {
                    innerAtual.ProximoEstado = EnviarTLM.getInstance();
                }
                else
                {
                    innerAtual.ProximoEstado = innerAtual.Firmware.EstadoColetarBilhetes();
                }

                innerAtual.EstadoAtual = AguardarComando.getInstance();

                byte formaEntradaLeitora = 0;
                // When automatic configuration is blocked, the reader entry mode stays 0.
                // Otherwise ConfiguraFormaEntrada supplies it, and Convert.ToByte throws for
                // values outside 0–255, which lands in the catch and sends the terminal to
                // Reconectar.
                if (innerAtual.ConfigAutomaticas == Enumeradores.ConfigAutomaticas.BLOQUEADO)
                {
                    formaEntradaLeitora = 0;
                }
                else
                {
                    formaEntradaLeitora = Convert.ToByte(this.ConfiguraFormaEntrada(innerAtual,true));
                }

                // The true call supplies the offline text (msgPadraoOff) and the false call the
                // online text (msgPadraoOn).
                string mensagem = this.VerificaMensagemPadrao(innerAtual,true);
                string mensagem2 = this.VerificaMensagemPadrao(innerAtual,false);


                // Mode 0x02, no keyboard echo, cursor at position 0x11 and keyboard entry time
                // 0x0F. Date and time are shown with both messages.
                var dadosConfigMudanca = ConfiguracaoMudancaOnOff(
                    0x02,
                    Utils.TEMPO_MUDANCA_ON_OFF,
                    formaEntradaLeitora,
                    innerAtual.Configuracao.QtdDigitosCartao,
                    0,
                    0x11, //Posicao 17
                    0x0F,
                    mensagem2,
                    mensagem,
                    true  //exibe data e hora
                    );

                // The follow-up steps below run only when ValidarRetorno accepts the result of the
                // send.
                if (ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, opcodeConfigMudanca, dadosConfigMudanca, 0), innerAtual, this))
                {
                    // Marks the moment ticket collection starts for this terminal.
                    innerAtual.AguardaColeta = DateTime.Now;

                    var notificacao = new Notificacao(innerAtual.Dispositivo, DESCRICAO_NOTIFICACAO);
                    NotificacaoDAO.getInstance().Adicionar(notificacao);

                    Log.GetInstance().GravarLogInner(innerAtual, DESCRICAO_NOTIFICACAO,false);
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Builds the 72-byte (0x48) payload: eight header bytes, then two 32-byte message fields.
        /// </summary>
        public byte[] ConfiguracaoMudancaOnOff(byte modo, byte tempoMudanca, byte formaEntrada,
            byte qtdDigitosTeclado, byte ecoaTeclado, byte posicaoCursorTeclado, byte tempoEntradaTeclado,
            string msgPadraoOn, string msgPadraoOff, bool exibeDataHora)
        {
            byte[] ret = new byte[0x48];

            ret[0x00] = modo;
            ret[0x01] = tempoMudanca;
            ret[0x02] = formaEntrada;
            ret[0x03] = qtdDigitosTeclado;
            ret[0x04] = ecoaTeclado;
            // Byte 5 repeats the entry mode from byte 2. Bytes 6 and 7 hold the entry time and
            // then the cursor position, the reverse of the parameter order.
            ret[0x05] = formaEntrada;
            ret[0x06] = tempoEntradaTeclado;
            ret[0x07] = posicaoCursorTeclado;

            // Offsets 0x08 and 0x27 bound the offline text, and 0x28 and 0x47 bound the online
            // text: 32 bytes each, ending at the last index of the array.
            MontarMensagemUtilizada(msgPadraoOff, ref ret, 0x08, 0x27, exibeDataHora);

            MontarMensagemUtilizada(msgPadraoOn, ref ret, 0x28, 0x47, exibeDataHora);

            return ret;
        }
    }
}
