/*
 * Asks the device for the stored template of the card at the head of Cartoes. A positive answer
 * moves the device to SolicitarTemplate with the expected packet size. A 0 re-polls through the
 * shared retry counter. Code 5 drops the card locally, and other codes go to
 * ValidarRespostaRequisicao. EnviarRequisicao chooses the bilhete path for VersaoAlta 5 or higher
 * and the polling path otherwise, and the two reply handlers derive the packet size differently.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using Brimeno.ComunicacaoBio.Comunicacao;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Requisicao
{
    public class VerificarUsuarioTemplate : AbstractRequisicaoBio
    {
        /// <summary>
        /// On the polling path the expected template packet size is fixed at 844 bytes.
        /// </summary>
        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            int iCnt = innerAtual.Firmware.VersaoAlta > 5 ? 1 : 0;

            //Verifica se é uma resposta de SOLICITAR TEMPLATE
            if (bytes[iCnt] == 0x01)
            {
                innerAtual.EstadoAtual = SolicitarTemplate.getInstance();
                innerAtual.Templates.TamanhoPacoteRecebido = 844;
                innerAtual.TentativasBio = 0;
            }
            else if (bytes[iCnt] == 0)
                ValidarProcessandoComando(innerAtual);
            else
                ValidarFalhaEnvio(innerAtual, bytes[iCnt]);
        }

        /// <summary>
        /// Code 5 is handled here rather than in ValidarRespostaRequisicao, whose case 5 would also
        /// delete exclusion records and change the deletion queue.
        /// </summary>
        private void ValidarFalhaEnvio(AbstractInner innerAtual, byte retorno)
        {
            if (retorno == 0x05)
                RemoverTemplateNaoCadastrado(innerAtual);
            else
                ValidarRespostaRequisicao(innerAtual, retorno);
       
        }

        /// <summary>
        /// This has no guard, so an empty Cartoes list throws. After the card is dropped, an empty
        /// list returns to ConfigurarEntradas and a non-empty one re-requests with the next card.
        /// </summary>
        private static void RemoverTemplateNaoCadastrado(AbstractInner innerAtual)
        {
            innerAtual.Templates.Cartoes.RemoveAt(0);
            if (innerAtual.Templates.Cartoes.Count == 0)
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
            else
                innerAtual.EstadoAtual = RequisicaoBio.getInstance();
        }

        /// <summary>
        /// Cartoes[0] is read without a count check. On VersaoAlta 5 or higher, the card is
        /// left-padded with zeros to 16 characters, so "1234" is sent as "0000000000001234".
        /// </summary>
        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            ItemRequisicaoBio item = new ItemRequisicaoBio();
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            innerAtual.BilhetesBio = new List<BilheteBio>();
            String cartao = innerAtual.Templates.Cartoes[0];
            if (innerAtual.Firmware.VersaoAlta >= 5)
            {
                innerAtual.ProximoEstado = TratarBilheteBio.getInstance();
                cartao = cartao.PadLeft(16, '0');
            }
            else
            {

                innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
                innerAtual.ProximoEstado = SolicitaRespostaRequisicao.getInstance();
            }

            byte BytesTam = 0x00;
            byte[] Bytes = MultBio.MontarSolicitarTemplate(DefinirTecnologia(innerAtual), cartao, ref BytesTam);
            return comunica.EnviarDados(innerAtual.IP, BytesTam, Bytes);
        }

        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
            if (innerAtual.BilhetesBio.Count > 0)
            {
                if (innerAtual.BilhetesBio[0].Resposta == 1)
                {
                    innerAtual.EstadoAtual = SolicitarTemplate.getInstance();
                    // The payload is read with Retorno[0] as the high byte. For example,
                    // Retorno[0]=0x03 and Retorno[1]=0x4C become {0x4C,0x03}, which gives 844 on a
                    // little-endian machine. ToInt16 is signed, so sizes above 32767 turn
                    // negative.
                    byte[] tamanho = new byte[] { innerAtual.BilhetesBio[0].Retorno[1], innerAtual.BilhetesBio[0].Retorno[0] };
                    innerAtual.Templates.TamanhoPacoteRecebido = BitConverter.ToInt16(tamanho, 0);
                    innerAtual.TentativasBio = 0;
                }
                else
                    ValidarFalhaEnvio(innerAtual, innerAtual.BilhetesBio[0].Resposta);

                // The log reads the head reply after the branch but before it is removed.
                Console.WriteLine("{0} -> Recebeu bilhete -> Retorno {1}", DateTime.Now.ToString("HH:mm:ss fff"), innerAtual.BilhetesBio[0].Resposta);
                innerAtual.BilhetesBio.RemoveAt(0);
            }
            else
            {
                // After more than 3 seconds without a reply, the device returns to RequisicaoBio
                // with the same card still at the head.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoBilhete).TotalSeconds) > 3)
                {
                    innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                }
            }
        }

        public override string ToString()
        {
            return "20 (Template de usuário cadastrado)";
        }
    }
}
