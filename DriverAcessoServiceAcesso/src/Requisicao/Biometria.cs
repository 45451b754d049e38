using System;
using System.Text;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Template conversions and upload packets of the bio board models (ModeloAbstract).
    /// A server template is 404 bytes: a 4-byte header (0, 0, then the length 400 big-endian) and
    /// the 400 bytes a Light board keeps. The upload packets carry the card in ASCII at the start
    /// of a zero header, then the templates, at the offsets the models read them back from
    /// (emulated 28 and 28 + 404, Light 27 and 27 + 400, not emulated 68 and 68 + 404).
    /// </summary>
    public class Biometria
    {
        private const int TAMANHO_LIGHT = 400;
        private const int TAMANHO_PADRAO = 404;
        private const int CABECALHO_EMULADO = 28;
        private const int CABECALHO_LIGHT = 27;
        private const int CABECALHO_NAO_EMULADO = Enumeradores.TAMANHO_TEMPLATE_NAO_EMULADO_UM_USUARIO - TAMANHO_PADRAO;

        public byte[] Converter400para404(byte[] template)
        {
            byte[] retorno = new byte[TAMANHO_PADRAO];
            retorno[2] = TAMANHO_LIGHT >> 8;
            retorno[3] = TAMANHO_LIGHT & 0xFF;
            Array.Copy(template, 0, retorno, 4, Math.Min(template.Length, TAMANHO_LIGHT));
            return retorno;
        }

        public byte[] Converter404para400(byte[] template)
        {
            byte[] retorno = new byte[TAMANHO_LIGHT];
            Array.Copy(template, 4, retorno, 0, Math.Min(template.Length - 4, TAMANHO_LIGHT));
            return retorno;
        }

        public byte[] MontaTemplateEnvioBIO(string cartao, byte[] template1, byte[] template2)
        {
            return MontarPacote(cartao, CABECALHO_EMULADO, TAMANHO_PADRAO, template1, template2);
        }

        public byte[] MontaTemplateEnvioLight(string cartao, byte[] template1, byte[] template2)
        {
            return MontarPacote(cartao, CABECALHO_LIGHT, TAMANHO_LIGHT, template1, template2);
        }

        public byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return MontarPacote(cartao, CABECALHO_NAO_EMULADO, TAMANHO_PADRAO, template1);
        }

        public byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return MontarPacote(cartao, CABECALHO_NAO_EMULADO, TAMANHO_PADRAO, template1, template2);
        }

        /// <summary>
        /// Header with the card (at most 16 characters, the rest zero), then each template in a
        /// slot of the given size, cut or zero-filled to fit.
        /// </summary>
        private byte[] MontarPacote(string cartao, int cabecalho, int tamanho, params byte[][] templates)
        {
            byte[] pacote = new byte[cabecalho + tamanho * templates.Length];
            byte[] id = Encoding.ASCII.GetBytes(cartao);
            Array.Copy(id, 0, pacote, 0, Math.Min(id.Length, 16));
            for (int i = 0; i < templates.Length; i++)
            {
                Array.Copy(templates[i], 0, pacote, cabecalho + tamanho * i, Math.Min(templates[i].Length, tamanho));
            }
            return pacote;
        }
    }
}
