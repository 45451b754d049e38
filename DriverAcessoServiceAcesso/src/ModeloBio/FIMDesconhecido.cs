/*
 * Fallback for an unrecognised module: no conversion, capacity 0, and ValidarCartao rejects every
 * card. MontaTemplateEnvio returns null, so callers cannot rely on a send buffer from it.
 * Non-emulated sends return template1, and cards are padded to 10 digits.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class FIMDesconhecido : ModeloAbstract
    {
        public override void ConverterSenior(ref Byte[] template)
        {
        }

        public override void ConverterInner(ref Byte[] template)
        {
        }

        public override String Modelo()
        {
            return "Desconhecido";
        }

        public override Int32 QuantidadeMaxima()
        {
            return 0;
        }
        public override String FormatoCartao(String cartao)
        {
            return cartao.PadLeft(10, '0');
        }

        public override Byte[] MontaTemplateEnvio(String cartao, Byte[] template1, Byte[] template2)
        {
            return null;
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
        /// Uses the same layout as the FIM 2040: 404 bytes at offsets 28 and 432, which needs a
        /// source of at least 836 bytes.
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

        public override Boolean ValidarCartao(string cartao)
        {
            return false;
        }
    }
}
