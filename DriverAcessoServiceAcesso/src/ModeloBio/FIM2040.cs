/*
 * Model description for the FIM 2040 module: templates pass through unconverted in both
 * directions, capacity is 5000 and cards are zero-padded to 10 digits. Send buffers are built by
 * TratamentoBIO.MontaTemplateEnvioBIO, and both non-emulated overloads return template1 unchanged.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM2040: ModeloAbstract
    {
        public override void ConverterSenior(ref Byte[] template)
        {
           
        }

        public override void ConverterInner(ref Byte[] template)
        {
           
        }

        public override String Modelo()
        {
            return "FIM 2040";
        }

        public override Int32 QuantidadeMaxima()
        {
            return 5000;
        }
        public override String FormatoCartao(String cartao)
        {

            return cartao.PadLeft(10, '0');
        }

        public override Byte[] MontaTemplateEnvio(String cartao, Byte[] template1, Byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioBIO(cartao, template1, template2);
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1)
        {
            return template1;
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1, Byte[] template2)
        {
            return template1;
        }

        /// <summary>
        /// The two 404-byte templates sit back to back at offsets 28 and 432 (28 + 404), so the
        /// source must be at least 836 bytes.
        /// </summary>
        public override Byte[] MontaTemplate1Emulado(Byte[] template)
        {
            Byte[] Template1 = new Byte[404];
            Array.Copy(template, 28, Template1, 0, Template1.Length);
            return Template1;
        }

        public override Byte[] MontaTemplate2Emulado(Byte[] template)
        {
            Byte[] Template2 = new Byte[404];
            Array.Copy(template, 432, Template2, 0, Template2.Length);
            return Template2;
        }

        public override Int32 TamanhoTemplate()
        {
            return 404;
        }

        /// <summary>
        /// Leading zeros are stripped before counting; e.g. "00001234567890" has 10 significant
        /// digits and passes, while 11 significant digits fail.
        /// </summary>
        public override Boolean ValidarCartao(string cartao)
        {
            cartao = cartao.ToString().TrimStart(new Char[] { '0' });
            return cartao.Length <= 10;
        }
    }
}
