/*
 * Describes the FIM 5260 biometric model: no template conversion, at most 5000 templates, 404-byte
 * templates and 10-digit cards, with packet building delegated to TratamentoBIO.
 */
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM5260 : ModeloAbstract
    {
        /// <summary>
        /// Both conversions leave the template untouched.
        /// </summary>
        public override void ConverterSenior(ref byte[] template)
        {
        }

        public override void ConverterInner(ref byte[] template)
        {
        }

        public override String Modelo()
        {
            return "FIM 5260";
        }

        public override int QuantidadeMaxima()
        {
            return 5000;
        }

        public override Byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioBIO(cartao, template1, template2);
        }

        public override String FormatoCartao(String cartao)
        {
            // Shorter cards get leading zeros up to 10 characters; longer ones are returned as
            // they are.
            return cartao.PadLeft(10, '0');
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1);
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1, template2);
        }

        public override Byte[] MontaTemplate1Emulado(byte[] template)
        {
            byte[] retorno = new byte[404];
            // An emulated package holds two 404-byte templates back to back, the first at bytes 28
            // to 431 and the second at 432 to 835. The input therefore needs at least 836 bytes,
            // or Array.Copy throws.
            Array.Copy(template, 28, retorno, 0, retorno.Length);
            return retorno;
        }

        public override Byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] retorno = new byte[404];
            Array.Copy(template, 432, retorno, 0, retorno.Length);
            return retorno;
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override Boolean ValidarCartao(String cartao)
        {
            // Leading zeros do not count toward the 10-character limit, so "00001234567890" passes
            // and "12345678901" does not; the characters are not checked to be digits.
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 10;
        }
    }
}
