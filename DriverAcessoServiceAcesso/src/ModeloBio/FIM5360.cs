/*
 * Model description for the FIM 5360 Light. It handles templates like the FIM 3030 except for a
 * capacity of 1000 and for non-emulated sends, where both overloads build their buffer through
 * TratamentoBIO.MontaTemplateEnvioNaoEmulado instead of returning template1. Templates go through
 * Converter400para404 toward Senior and Converter404para400 toward the device, and cards are
 * zero-padded to 8 digits.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM5360 : ModeloAbstract
    {      
        public override void ConverterSenior(ref Byte[] template)
        {
            template = TratamentoBIO.Converter400para404(template);
        }

        public override void ConverterInner(ref Byte[] template)
        {
            template = TratamentoBIO.Converter404para400(template);
        }

        public override String Modelo()
        {
            return "FIM 5360 Light";
        }

        public override Int32 QuantidadeMaxima()
        {
            return 1000;
        }
        public override String FormatoCartao(String cartao)
        {
            return cartao.PadLeft(8, '0');
        }

        public override Byte[] MontaTemplateEnvio(String cartao, Byte[] template1, Byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioLight(cartao, template1, template2);
        }
        
        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1)
        {
             return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1);
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1, Byte[] template2)
        {
             return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1, template2);
        }

        /// <summary>
        /// Takes 400 bytes at offset 27, and the second block at 427, so the source must hold at
        /// least 827 bytes; each block is converted before it is returned.
        /// </summary>
        public override Byte[] MontaTemplate1Emulado(Byte[] template)
        {
            Byte[] Template1 = new Byte[400];
            Array.Copy(template, 27, Template1, 0, Template1.Length);
            return TratamentoBIO.Converter400para404(Template1);
        }

        public override Byte[] MontaTemplate2Emulado(Byte[] template)
        {
            Byte[] Template2 = new Byte[400];
            Array.Copy(template, 427, Template2, 0, Template2.Length);
            return TratamentoBIO.Converter400para404(Template2);
        }

        public override Int32 TamanhoTemplate()
        {
            return 404;
        }

        /// <summary>
        /// E.g. "00000000123" strips to "123" and passes, while a nine-digit number fails.
        /// </summary>
        public override Boolean ValidarCartao(String cartao)
        {
            cartao = cartao.TrimStart(new Char[] { '0' });
            return cartao.Length <= 8;
        }
    }
}
