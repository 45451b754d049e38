/*
 * Builds the offline message table and sends it with command 106, then waits in AguardarComando.
 * ListaUsuarioSemDigital follows when Verificacao is set, otherwise MensagemApresentacaoOffline.
 * The table has 13 slots of 32 bytes: entry, exit and default messages in slots 0 to 2, then one
 * slot for each function 0 to 9. Nothing is sent while the device is connected and
 * VerificaTempoEnvioPingOnline returns true.
 */
using System;
using System.Linq;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    public class MensagemPadraoOffline:AbstractEstados
    {

        Byte cmd = 106;
        /// <summary>
        /// Fields of the shared instance; dados is overwritten on every call.
        /// </summary>
        Byte[] dados = null;
        private static MensagemPadraoOffline mensagem;

        public static MensagemPadraoOffline getInstance()
        {
            if (mensagem == null)
            {
                mensagem = new MensagemPadraoOffline();
            }

            return mensagem;
        }

        public override void Processar(AbstractInner innerAtual, ref Acesso.ComunicacaoInner comunicacao)
        {
            try
            {
                if (!innerAtual.Conectado || !VerificaTempoEnvioPingOnline(innerAtual))
                {
                    if (innerAtual.Verificacao)
                    {
                        innerAtual.ProximoEstado = ListaUsuarioSemDigital.getInstance();
                    }
                    else
                    {
                        innerAtual.ProximoEstado = MensagemApresentacaoOffline.getInstance();
                    }

                    innerAtual.EstadoAtual = AguardarComando.getInstance();

                    dados = MontarMensagensOffLine("Acesso liberado.", "Acesso liberado.", VerificaMensagemPadrao(innerAtual, false), true, innerAtual);


                    ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, cmd, dados, 0),innerAtual,this);
                }
            }
            catch (Exception ex)
            {

                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        public Byte[] MontarMensagensOffLine(String msgEntrada, String msgSaida, String msgPadrao, Boolean exibeDataHora, AbstractInner innerAtual)
        {
            // 13 × 32 = 416 bytes. The ranges passed below are inclusive, e.g. slot 2 is bytes 64
            // to 95.
            Byte[] buffer = new Byte[13 * 32];

            MontarMensagemUtilizada(msgEntrada, ref buffer, 0, 31, exibeDataHora);
            MontarMensagemUtilizada(msgSaida, ref buffer, 32, 63, exibeDataHora);
            MontarMensagemUtilizada(msgPadrao, ref buffer, 64, 95, exibeDataHora);


            if ((innerAtual.Funcao ?? "") != "")
            {
                // Funcao is a comma list of function numbers, matched exactly as text. E.g. "0,3"
                // fills slot 3 with "Utilizou Funcao 0" and slot 6 (bytes 192 to 223) with
                // "Utilizou Funcao 3", and marks the rest unused. Entries with spaces, or above 9,
                // match no slot.
                string[] funcoesSeparadas = innerAtual.Funcao.Split(',');
                byte[] funcoesUsadas = new Byte[10];
                for (int i = 0; i < funcoesUsadas.Length; i++)
                {
                    var funcao = funcoesSeparadas.ToList().Find(a => a == i.ToString());
                    if (funcao != null && funcao == i.ToString())
                    {
                        MontarMensagemUtilizada("Utilizou Funcao " + i.ToString(), ref buffer, 32 * (3 + i), (32 * (3 + i)) + 31, false);
                    }
                    else
                    {
                        MontarMensagemNaoUtilizada(ref buffer, 32 * (3 + i), (32 * (3 + i)) + 31);
                    }
                }
            }
            else
            {
                // Without Funcao, all ten function slots, bytes 96 to 415, are marked unused.
                MontarMensagemNaoUtilizada(ref buffer, 96, 127);
                MontarMensagemNaoUtilizada(ref buffer, 128, 159);
                MontarMensagemNaoUtilizada(ref buffer, 160, 191);
                MontarMensagemNaoUtilizada(ref buffer, 192, 223);
                MontarMensagemNaoUtilizada(ref buffer, 224, 255);
                MontarMensagemNaoUtilizada(ref buffer, 256, 287);
                MontarMensagemNaoUtilizada(ref buffer, 288, 319);
                MontarMensagemNaoUtilizada(ref buffer, 320, 351);
                MontarMensagemNaoUtilizada(ref buffer, 352, 383);
                MontarMensagemNaoUtilizada(ref buffer, 384, 415);
            }
            return buffer;
        }
    }
}
