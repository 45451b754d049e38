using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// FIM10 Light reader (model code 1): 400-byte templates on the board, 404 on the server side,
    /// 100 users and 8-digit cards, like FIM2.
    /// </summary>
    public class FIM10 : ModeloAbstract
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
            return "FIM10 Light";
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

        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return template1;
        }

        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            byte[] dedo = new byte[400];
            Array.Copy(template, 27, dedo, 0, dedo.Length);
            return TratamentoBIO.Converter400para404(dedo);
        }

        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] dedo = new byte[400];
            Array.Copy(template, 427, dedo, 0, dedo.Length);
            return TratamentoBIO.Converter400para404(dedo);
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        public override bool ValidarCartao(string cartao)
        {
            cartao = cartao.TrimStart(new char[] { '0' });
            return cartao.Length <= 8;
        }
    }
}
