/*
 * Implements the FIM 2030 bio model. Templates pass through both conversions unchanged, the
 * template size is 404 bytes and the reported capacity is 5000. Cards are zero-padded to ten
 * characters. The emulated methods cut two consecutive 404-byte blocks from a larger buffer.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM2030 : ModeloAbstract
    {
        public override void ConverterSenior(ref byte[] template)
        {
        }

        public override void ConverterInner(ref byte[] template)
        {
        }

        public override string Modelo()
        {
            return "FIM 2030";
        }

        public override int QuantidadeMaxima()
        {
            return 5000;
        }

        public override byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioBIO(cartao, template1, template2);
        }
                
        public override string FormatoCartao(string cartao)
        {
            // PadLeft only adds zeros: "12345" becomes "0000012345", while a card longer than ten
            // characters is returned as is.
            return cartao.PadLeft(10, '0');
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(String cartao, byte[] template1)
        {
            return template1;
        }

        /// <summary>
        /// Both non-emulated overloads return template1 as given, without using the card or a
        /// second template.
        /// </summary>
        public override byte[] MontaTemplateEnvioNaoEmulado(String cartao, byte[] template1, byte[] template2)
        {
            return template1;
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            byte[] templateEmulado = new byte[404];

            // Copies source bytes 28 to 431; a source shorter than 432 bytes makes Array.Copy
            // throw ArgumentException.
            Array.Copy(template, 28, templateEmulado, 0, templateEmulado.Length);
            return templateEmulado;
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] templateEmulado = new byte[404];

            // Copies bytes 432 to 835, directly after the first block, so the source needs at
            // least 836 bytes.
            Array.Copy(template, 432, templateEmulado, 0, templateEmulado.Length);
            return templateEmulado;
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            // Leading zeros are stripped before the length test: "012345678901" becomes
            // "12345678901" with 11 digits and is rejected.
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 10;
        }
    }
}
