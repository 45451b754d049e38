using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// FIM 6060 reader (model code 96): 404-byte templates, 5000 users and 10-digit cards, like
    /// FIM 5060.
    /// </summary>
    public class FIM6060 : ModeloAbstract
    {
        public override void ConverterSenior(ref byte[] template)
        {
        }

        public override void ConverterInner(ref byte[] template)
        {
        }

        public override string Modelo()
        {
            return "FIM 6060";
        }

        public override int QuantidadeMaxima()
        {
            return 5000;
        }

        public override byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioBIO(cartao, template1, template2);
        }

        public override String FormatoCartao(String cartao)
        {
            return cartao.PadLeft(10, '0');
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1);
        }

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1, template2);
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            byte[] template1 = new byte[404];
            Array.Copy(template, 28, template1, 0, template1.Length);
            return template1;
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] template2 = new byte[404];
            Array.Copy(template, 432, template2, 0, template2.Length);
            return template2;
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 10;
        }
    }
}
