/*
 * Adapts one biometric reader model to the shared ModeloAbstract contract by delegating template
 * conversion and packet building to TratamentoBIO helpers and padding card numbers to eight
 * digits. It also splits emulated packets into two fixed 400-byte finger blocks.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM2 : ModeloAbstract
    {
        public override void ConverterSenior(ref byte[] template)
        {
            template = TratamentoBIO.Converter400para404(template);
        }

        public override void ConverterInner(ref byte[] template)
        {
            template = TratamentoBIO.Converter404para400(template);
        }

        public override string Modelo()
        {
            return "FIM02 Light";
        }

        public override int QuantidadeMaxima()
        {
            return 100;
        }

        public override byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioLight(cartao, template1, template2);
        }

        public override string FormatoCartao(string cartao)
        {
            return cartao.PadLeft(8, '0');
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return template1;
        }

        /// <summary>
        /// Both non-emulated variants ignore the card and any second template and return template1
        /// unchanged.
        /// </summary>
        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return template1;
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            byte[] dedo = new byte[400];
            // The first finger occupies bytes 27 to 426 of the packet, so Array.Copy throws
            // ArgumentException if the input has fewer than 427 bytes.
            Array.Copy(template, 27, dedo, 0, dedo.Length);
            return TratamentoBIO.Converter400para404(dedo);
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] dedo = new byte[400];
            // The second finger directly follows the first, in bytes 427 to 826, so the packet
            // needs at least 827 bytes.
            Array.Copy(template, 427, dedo, 0, dedo.Length);
            return TratamentoBIO.Converter400para404(dedo);
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            // Leading zeros don't count toward the limit: "0012345678" passes with 8 digits, while
            // "123456789" fails with 9.
            cartao = cartao.TrimStart(new char[] { '0' });
            return cartao.Length <= 8;
        }
    }
}
