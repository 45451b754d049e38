/*
 * Describes the FIM 3040 Light biometric model. TratamentoBIO does the conversions:
 * ConverterSenior turns the 400-byte form into the 404-byte form and ConverterInner does the
 * reverse. The model also formats cards to 8 digits and caps the count at 1000. It pulls two
 * templates out of an emulated record.
 */
using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIM3040 : ModeloAbstract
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
            return "FIM 3040 Light";
        }
        public override int QuantidadeMaxima()
        {
            return 1000;
        }

        public override byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioLight(cartao, template1, template2);
        }

        public override string FormatoCartao(string cartao)
        {
            // Left-pads with zeros to 8 characters; longer numbers are left unchanged.
            return cartao.PadLeft(8, '0');
        }

        /// <summary>
        /// The non-emulated form sends the first template unchanged, and the card is not used.
        /// </summary>
        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return template1;
        }

        /// <summary>
        /// The second template and the card are ignored; only the first template is sent.
        /// </summary>
        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return template1;
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
           var novo= new byte[400];
            // The first template is the 400 bytes starting at offset 27; the second starts at 427,
            // right after it. The record must therefore hold at least 827 bytes, or Array.Copy
            // throws.
            Array.Copy(template,27,novo,0,novo.Length);
            return TratamentoBIO.Converter400para404(novo);
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            var novo = new byte[400];
            Array.Copy(template, 427, novo, 0, novo.Length);
            return TratamentoBIO.Converter400para404(novo);
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            // Leading zeros are ignored, so "000012345678" passes with 8 significant digits, while
            // 9 significant digits fail.
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 8;
        }
    }
}
