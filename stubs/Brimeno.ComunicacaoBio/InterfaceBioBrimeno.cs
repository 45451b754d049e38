// Stand-in for the maker's biometric board library Brimeno.ComunicacaoBio (not available here):
// only the members the driver calls. It builds the bio board frames the driver sends to a
// terminal and reads the ones the terminal sends back.
//
// Requests (terminal command 0x78): 17 bytes as in the driver's ItemRequisicaoBio, [0] request
// code, [1..16] parameters: 10 user list ([1] page), 20 user template and 21 delete user ([1..]
// user id in ASCII).
// User id: the card left-padded with '0' to the board's width (Light 8, FIM 10, others 16), at
// most the last 16 characters.
// Template upload (command 121 emulated or 131 not emulated, as the driver sets it) and the
// template packet the terminal returns share one layout: [0..15] user id (zero-filled), [16]
// template count, then per template a 2-byte big-endian length and its bytes; a received packet
// may carry zero padding after that. LC templates travel with a 4-byte header (0, 0, length
// big-endian), which the driver strips on receipt.
// Replies of terminal firmware above 5 are 18 bytes: [0] request code, [1] status, [2..] data;
// the user count is 16 bits little-endian at [2], as older firmware gives it at [1].
using System;
using System.Text;
using Brimeno.ComunicacaoBio.Enumeradores;

namespace Brimeno.ComunicacaoBio.Comunicacao
{
    public class InterfaceBioBrimeno
    {
        private const byte CMD_REQUISICAO_BIO = 0x78;
        private const byte REQ_LISTA_USUARIOS = 10;
        private const byte REQ_TEMPLATE_USUARIO = 20;
        private const byte REQ_EXCLUIR_USUARIO = 21;
        private const int TAMANHO_REQUISICAO = 17;
        private const int TAMANHO_ID = 16;

        public byte[] MontarExclusaoUsuario(TypeComunicacaoBio tipo, string cartao, ref byte comando)
        {
            return MontarRequisicaoUsuario(REQ_EXCLUIR_USUARIO, tipo, cartao, ref comando);
        }

        public byte[] MontarSolicitarTemplate(TypeComunicacaoBio tipo, string cartao, ref byte comando)
        {
            return MontarRequisicaoUsuario(REQ_TEMPLATE_USUARIO, tipo, cartao, ref comando);
        }

        public byte[] MontarSolicitarListaUsuarios(TypeComunicacaoBio tipo, int pacote, ref byte comando)
        {
            byte[] requisicao = new byte[TAMANHO_REQUISICAO];
            requisicao[0] = REQ_LISTA_USUARIOS;
            requisicao[1] = (byte)pacote;
            comando = CMD_REQUISICAO_BIO;
            return requisicao;
        }

        public byte[] MontarInclusao(TypeComunicacaoBio tipo, string cartao, ref byte[] template1, ref byte[] template2, ref byte comando)
        {
            template1 = AjustarTemplate(tipo, template1);
            template2 = AjustarTemplate(tipo, template2);
            return MontarPacoteTemplates(tipo, cartao, template1, template2);
        }

        public byte[] MontarInclusao1Template(TypeComunicacaoBio tipo, string cartao, ref byte[] template1, ref byte comando)
        {
            template1 = AjustarTemplate(tipo, template1);
            return MontarPacoteTemplates(tipo, cartao, template1);
        }

        public int TrataNumeroUsuarios(TypeComunicacaoBio tipo, ref byte[] resposta)
        {
            int posicao = resposta.Length == TAMANHO_REQUISICAO + 1 ? 2 : 1;
            return resposta[posicao] | (resposta[posicao + 1] << 8);
        }

        /// <summary>
        /// Reads the two templates of a received packet; a second template missing from the packet
        /// comes back empty. A packet too short for what it announces sets erro and leaves the
        /// templates as they were.
        /// </summary>
        public void TratarTemplatesRecebidos(TypeComunicacaoBio tipo, ref byte[] pacote, ref string erro, ref byte[] template1, ref byte[] template2)
        {
            byte[][] templates = new byte[][] { new byte[0], new byte[0] };
            if (pacote.Length <= TAMANHO_ID)
            {
                erro = "Pacote de templates com " + pacote.Length + " bytes";
                return;
            }
            int posicao = TAMANHO_ID + 1;
            for (int i = 0; i < pacote[TAMANHO_ID] && i < 2; i++)
            {
                if (posicao + 2 > pacote.Length || posicao + 2 + ((pacote[posicao] << 8) | pacote[posicao + 1]) > pacote.Length)
                {
                    erro = "Pacote de templates incompleto no template " + (i + 1);
                    return;
                }
                templates[i] = new byte[(pacote[posicao] << 8) | pacote[posicao + 1]];
                Array.Copy(pacote, posicao + 2, templates[i], 0, templates[i].Length);
                posicao += 2 + templates[i].Length;
            }
            template1 = templates[0];
            template2 = templates[1];
        }

        private byte[] MontarRequisicaoUsuario(byte codigo, TypeComunicacaoBio tipo, string cartao, ref byte comando)
        {
            byte[] requisicao = new byte[TAMANHO_REQUISICAO];
            requisicao[0] = codigo;
            byte[] id = Encoding.ASCII.GetBytes(FormatarCartao(tipo, cartao));
            Array.Copy(id, 0, requisicao, 1, id.Length);
            comando = CMD_REQUISICAO_BIO;
            return requisicao;
        }

        private string FormatarCartao(TypeComunicacaoBio tipo, string cartao)
        {
            int largura = tipo == TypeComunicacaoBio.BIO_LIGHT ? 8 : tipo == TypeComunicacaoBio.BIO_NORMAL ? 10 : TAMANHO_ID;
            cartao = cartao.PadLeft(largura, '0');
            return cartao.Substring(Math.Max(0, cartao.Length - TAMANHO_ID));
        }

        /// <summary>
        /// LC templates go to the board with their 4-byte header; the others as they are.
        /// </summary>
        private byte[] AjustarTemplate(TypeComunicacaoBio tipo, byte[] template)
        {
            if (tipo != TypeComunicacaoBio.BIO_30_HZ)
            {
                return template;
            }
            byte[] comCabecalho = new byte[template.Length + 4];
            comCabecalho[2] = (byte)(template.Length >> 8);
            comCabecalho[3] = (byte)template.Length;
            Array.Copy(template, 0, comCabecalho, 4, template.Length);
            return comCabecalho;
        }

        private byte[] MontarPacoteTemplates(TypeComunicacaoBio tipo, string cartao, params byte[][] templates)
        {
            int tamanho = TAMANHO_ID + 1;
            foreach (byte[] template in templates)
            {
                tamanho += 2 + template.Length;
            }
            byte[] pacote = new byte[tamanho];
            byte[] id = Encoding.ASCII.GetBytes(FormatarCartao(tipo, cartao));
            Array.Copy(id, 0, pacote, 0, id.Length);
            pacote[TAMANHO_ID] = (byte)templates.Length;
            int posicao = TAMANHO_ID + 1;
            foreach (byte[] template in templates)
            {
                pacote[posicao] = (byte)(template.Length >> 8);
                pacote[posicao + 1] = (byte)template.Length;
                Array.Copy(template, 0, pacote, posicao + 2, template.Length);
                posicao += 2 + template.Length;
            }
            return pacote;
        }
    }
}
