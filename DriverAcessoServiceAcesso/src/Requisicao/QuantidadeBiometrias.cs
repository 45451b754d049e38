/*
 * Biometric request 3 reads how many biometrics the equipment stores. EnviarRequisicao sends it
 * and queues SolicitaRespostaRequisicao to poll for the reply. TratarResposta then reads the
 * status byte, which is at index 1 in 18-byte replies and at index 0 otherwise, and on success
 * stores the count in qtdBiometrias.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Requisicao
{
    public class QuantidadeBiometrias : AbstractRequisicaoBio
    {
        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            // Status 1 means success, 0 means the command is still being processed, and any other
            // value goes to ValidarRespostaRequisicao; for example, an 18-byte reply with bytes[1]
            // = 1 succeeds.
            if (bytes.Length > 0 && bytes[bytes.Length == 18 ? 1 : 0] == 1)
            {
                innerAtual.TentativasBio = 0;
                // Both states point to ConfigurarEntradas, so after a success the device leaves
                // the biometric request flow and the retry count starts again from zero.
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();
                try
                {
                    if (innerAtual.Firmware.VersaoAlta <= 5)
                    {
                        byte[] byteQtdBio = new byte[2];
                        // Older firmware puts the count in the two bytes right after the status.
                        // BitConverter reads them in machine byte order, so on a little-endian
                        // host 0x2C, 0x01 gives 300.
                        Array.Copy(bytes, 1, byteQtdBio, 0, 2);
                        innerAtual.qtdBiometrias = BitConverter.ToInt16(byteQtdBio, 0);
                    }
                    else
                    {
                        innerAtual.qtdBiometrias = MultBio.TrataNumeroUsuarios((Brimeno.ComunicacaoBio.Enumeradores.TypeComunicacaoBio)4, ref bytes);
                    }
                    global::DriverAcessoService.LOG.Log.GetInstance().GravarLogInner(innerAtual, "O equipamento possuí " + innerAtual.qtdBiometrias + " biometrias cadastradas", false);
                    innerAtual.Pacote = new byte[0];
                }catch(Exception ex)
                {
                    global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(ex);
                }
            }
            else if (bytes[bytes.Length == 18 ? 1 : 0] == 0)
            {
                ValidarProcessandoComando(innerAtual);
            }
            else
            {
                ValidarRespostaRequisicao(innerAtual, bytes[bytes.Length == 18 ? 1 : 0]);
            }
        }

        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            innerAtual.Pacote = new byte[0];
            // This timestamp starts the 200 ms wait that SolicitaRespostaRequisicao checks before
            // its first poll.
            innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
            innerAtual.ProximoEstado = SolicitaRespostaRequisicao.getInstance();
            innerAtual.EstadoAtual = AguardarComando.getInstance();

            byte tamanho = 0;
            // MontarRequisicao fills tamanho through the ref argument, and that value is passed on
            // as the length of the data sent.
            byte[] requisicao = innerAtual.Firmware.MontarRequisicao(3, ref tamanho);

            return comunica.EnviarDados(innerAtual.IP, tamanho, requisicao, (byte)0);
        }

        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
        }

        public override string ToString()
        {
            return "3 Quantidade de biometrias";
        }
    }
}
