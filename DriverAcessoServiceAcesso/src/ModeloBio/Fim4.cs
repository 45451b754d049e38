/*
 * Implements the biometric model contract for the FIM 04 module: templates pass through
 * unconverted, each template is 404 bytes, capacity is 5000 and cards are padded to 10 digits.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM4 : ModeloAbstract
    {
        public override void ConverterSenior(ref byte[] template)
        {
        }

        public override void ConverterInner(ref byte[] template)
        {
        }

        public override string Modelo()
        {
            return "FIM 04";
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
            // PadLeft only widens: "123" becomes "0000000123", while a card already longer than 10
            // characters is returned as it is.
            return cartao.PadLeft(10, '0');
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return template1;
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return template1;
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            var retorno = new byte[404];
            Array.Copy(template, 28, retorno, 0, retorno.Length);
            return retorno;
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            var retorno = new byte[404];
            // The second template begins right after the first, at 28 + 404 = 432. The source
            // therefore needs at least 836 bytes, or Array.Copy throws.
            Array.Copy(template, 432, retorno, 0, retorno.Length);
            return retorno;
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            // Leading zeros don't count: "00001234567890" trims to 10 digits and passes. An
            // all-zero card trims to an empty string and also passes.
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 10;
        }
    }
}
