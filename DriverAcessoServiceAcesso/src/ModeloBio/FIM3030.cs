/*
 * Model description for the FIM 3030 Light. ConverterSenior applies
 * TratamentoBIO.Converter400para404 and ConverterInner applies Converter404para400, and
 * TamanhoTemplate reports 404. Capacity is 100, cards are zero-padded to 8 digits and send buffers
 * use the Light layout. Both non-emulated overloads return template1 unchanged.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM3030 : ModeloAbstract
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
            return "FIM 3030 Light";
        }

        public override Int32 QuantidadeMaxima()
        {
            return 100;
        }

        public override Byte[] MontaTemplateEnvio(String cartao, Byte[] template1, Byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioLight(cartao, template1, template2);
        }

        public override String FormatoCartao(String cartao)
        {
            return cartao.PadLeft(8, '0');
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
        /// Takes 400 bytes at offset 27 (and the second template at 427, that is 27 + 400), so the
        /// source must be at least 827 bytes; each block then goes through Converter400para404.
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
        /// Up to 8 significant digits are accepted once leading zeros are removed; e.g.
        /// "000012345678" passes.
        /// </summary>
        public override Boolean ValidarCartao(string cartao)
        {
            cartao = cartao.TrimStart(new Char[] { '0' });
            return cartao.Length <= 8;
        }
    }
}
