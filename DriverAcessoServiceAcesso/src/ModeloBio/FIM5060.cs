using System;
using DriverAcessoService.Acesso.Requisicao;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// Classe responsável em tratar informações específicas do BIO FIM5060 
    /// </summary>
    public class FIM5060 : ModeloAbstract
    {

        /// <summary>
        /// Método responsável por converter os dados de acordo com padrão estabelecido para o Inner
        /// </summary>
        /// <param name="template">Template</param>
        public override void ConverterSenior(ref byte[] template)
        {
        }

        /// <summary>
        /// Método responsável por converter os dados de acordo com padrão estabelecido pela a Senior
        /// </summary>
        /// <param name="template">Template</param>
        public override void ConverterInner(ref byte[] template)
        {

        }

        /// <summary>
        /// Retorna o modelo
        /// </summary>
        /// <returns>Retorna o Modelo</returns>
        public override string Modelo()
        {
            return "FIM 5060";
        }

        /// <summary>
        /// Retorna a quantidade máxima de usuários suportada para cadastrar no Bio
        /// </summary>
        /// <returns></returns>
        public override int QuantidadeMaxima()
        {
            // The reader holds at most 5000 users.
            return 5000;
        }

        /// <summary>
        /// Monta o pacote de envio  de Template
        /// </summary>
        /// <param name="cartao">Cartão a ser cadastrado</param>
        /// <param name="template1">Template 1</param>
        /// <param name="template2">Template 2</param>
        /// <returns>Retorna o Template Bio</returns>
        public override byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioBIO(cartao, template1, template2);
        }

        /// <summary>
        /// Formata o cartão conforme 
        /// </summary>
        /// <param name="cartao">Cartão</param>
        /// <returns>Retorna o cartão formatado</returns>
        public override String FormatoCartao(String cartao)
        {
            // Cards are padded to 10 digits. For example, "123" becomes "0000000123".
            return cartao.PadLeft(10, '0');
        }

        /// <summary>
        /// Monta o pacote de envio  de Template Não emulado
        /// </summary>
        /// <param name="cartao">Cartão a ser cadastrado</param>
        /// <param name="template1">Template 1</param>
        /// <returns>Retorna o Template Bio</returns>
        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1);
        }

        /// <summary>
        /// Monta o pacote de envio  de Template Não emulado
        /// </summary>
        /// <param name="cartao">Cartão a ser cadastrado</param>
        /// <param name="template1">Template 1</param>
        /// <param name="template2">Template 2</param>
        /// <returns>Retorna o Template Bio</returns>
        public override byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2)
        {
            return TratamentoBIO.MontaTemplateEnvioNaoEmulado(cartao, template1, template2);
        }

        /// <summary>
        /// Monta o pacote para templates emulados de acordo com o número do cartão do leitor
        /// </summary>
        /// <param name="template">Pacote do  template</param>
        /// <returns>Template 1</returns>
        public override byte[] MontaTemplate1Emulado(byte[] template)
        {
            // The template packet holds two 404-byte templates. The first starts at offset 28,
            // after the header.
            byte[] template1 = new byte[404];
            System.Array.Copy(template, 28, template1, 0, template1.Length);
            return template1;
        }

        /// <summary>
        /// Monta o pacote para templates emulados de acordo com o número do cartão do leitor
        /// </summary>
        /// <param name="template">Pacote do  template</param>
        /// <returns>Template 2</returns>
        public override byte[] MontaTemplate2Emulado(byte[] template)
        {
            byte[] template2 = new byte[404];
            // The second template starts at 432, which is 28 + 404, right after the first.
            System.Array.Copy(template, 432, template2, 0, template2.Length);
            return template2;
        }

        public override int TamanhoTemplate()
        {
            return 404;
        }

        /// <summary>
        /// Leading zeros are ignored. For example, "000012345678" is 12 characters but counts as 8
        /// digits, so it is accepted.
        /// </summary>
        public override bool ValidarCartao(string cartao)
        {
            //Remover os zeros a esquerda para validar o tamanho
            cartao = cartao.TrimStart('0');
            return cartao.Length <= 10;

        }

    }
}
