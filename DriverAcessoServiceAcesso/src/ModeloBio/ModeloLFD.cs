/*
 * Model description for the LFD Nitgen: templates pass through unconverted, capacity is 10000 and
 * TamanhoTemplate reports 404. Every send builder returns template1 as is, ignoring the card and
 * template2, and FormatoCartao returns an empty string for any card.
 */
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class ModeloLFD : ModeloAbstract
    {
        public override void ConverterSenior(ref Byte[] template)
        {            
        }

        public override void ConverterInner(ref Byte[] template)
        {           
        }

        public override String Modelo()
        {
            return "LFD Nitgen";
        }

        public override Int32 QuantidadeMaxima()
        {
            return 10000;
        }
        public override String FormatoCartao(String cartao)
        {
            return "";
        }

        public override Byte[] MontaTemplateEnvio(String cartao, Byte[] template1, Byte[] template2)
        {
            return template1; // retornando o template para atribuir no envio do Inner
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
        /// Both emulated extractors return the input array itself, not a copy, so changes to the
        /// result reach the caller's buffer.
        /// </summary>
        public override Byte[] MontaTemplate1Emulado(Byte[] template)
        {
            return template;
        }

        public override Byte[] MontaTemplate2Emulado(Byte[] template)
        {
            return template;
        }

        public override Int32 TamanhoTemplate()
        {
            return 404;
        }

        /// <summary>
        /// Accepts up to 16 significant digits once leading zeros are removed.
        /// </summary>
        public override Boolean ValidarCartao(string cartao)
        {
            cartao = cartao.TrimStart(new Char[] { '0' });
            return cartao.Length <= 16;
        }
    }
}
