using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// LC reader (technology 8, model "SM25"): 498-byte templates go through unchanged and the
    /// card field is empty, like LFD. TratarTemplate strips the 4-byte header of received
    /// templates.
    /// </summary>
    public class ModeloLC : ModeloAbstract
    {
        public override void ConverterSenior(ref Byte[] template)
        {
        }

        public override void ConverterInner(ref Byte[] template)
        {
        }

        public override String Modelo()
        {
            return "LC SM25";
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
            return template1;
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1)
        {
            return template1;
        }

        public override Byte[] MontaTemplateEnvioNaoEmulado(String cartao, Byte[] template1, Byte[] template2)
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

        public override Int32 TamanhoTemplate()
        {
            return 498;
        }

        public override Boolean ValidarCartao(string cartao)
        {
            cartao = cartao.TrimStart(new Char[] { '0' });
            return cartao.Length <= 16;
        }
    }
}
