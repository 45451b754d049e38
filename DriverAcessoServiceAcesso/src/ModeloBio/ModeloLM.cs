/*
 * Biometric model profile: 256-byte templates, at most 10000 entries, and cards with up to 16
 * significant digits. The template assembly methods return the first template unchanged and ignore
 * the card and the second template. ConverterSenior does nothing, and ConverterInner only fixes
 * the template length.
 */
using DriverAcessoService.Acesso.Entidades;
using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public class ModeloLM : ModeloAbstract
    {
        public override void ConverterSenior(ref byte[] template)
        {
        }

        public override void ConverterInner(ref byte[] template)
        {
            // Array.Resize cuts or zero-pads to exactly 256 bytes; a 200-byte template, for
            // example, gains 56 zero bytes at the end.
            Array.Resize<byte>(ref template, 256); //Ajusta o tamanho do template para 256, caso contrário dá erro de index out of range na verificação
        }

        public override string Modelo()
        {
            return "LM Sagem";
        }

        public override int QuantidadeMaxima()
        {
            return 10000;
        }

        public override string FormatoCartao(string cartao)
        {
            return "";
        }
          
        public override Byte[] MontaTemplateEnvio(string cartao, Byte[] template1, Byte[] template2)
        {
            return template1;
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(string cartao, Byte[] template1)
        {
            return template1;
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(string cartao, Byte[] template1, Byte[] template2)
        {
            return template1;
        }

        public override Byte[] MontaTemplate1Emulado(Byte[] template)
        {
            return template;
        }

        public override Byte[] MontaTemplate2Emulado(Byte[] template)
        {
            return template;
        }

        public override int TamanhoTemplate()
        {
            return 256;
        }


        public override bool ValidarCartao(string cartao)
        {
            // Leading zeros do not count: "00001234" becomes "1234" (length 4) and passes, and a
            // 20-character card with four leading zeros leaves 16 and passes. A null card throws.
            cartao = cartao.TrimStart(new Char[] { '0' });
            return cartao.Length <= 16;
        }
    }
}
