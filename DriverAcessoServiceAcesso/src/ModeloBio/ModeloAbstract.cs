/*
 * Defines what each biometric reader model must provide: template conversion both ways, name,
 * capacity, template size, card formatting and checks, and building of send blocks. Each instance
 * gets its own Biometria in TratamentoBIO, which FIM4 delegates to.
 */
using DriverAcessoService.Acesso.Requisicao;

namespace DriverAcessoService.Acesso.ModeloBio
{
    public abstract class ModeloAbstract
    {
        public Biometria TratamentoBIO { get; set; } = new Biometria();
        /// <summary>
        /// ref lets an implementation replace the caller's array outright; FIM4 leaves it
        /// untouched.
        /// </summary>
        public abstract void ConverterSenior(ref byte[] template);

        public abstract void ConverterInner(ref byte[] template);
        public abstract string Modelo();
        public abstract int QuantidadeMaxima();
        public abstract int TamanhoTemplate();
        public abstract string FormatoCartao(string cartao);

        public abstract byte[] MontaTemplateEnvio(string cartao, byte[] template1, byte[] template2);

        public abstract byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1);

        public abstract byte[] MontaTemplateEnvioNaoEmulado(string cartao, byte[] template1, byte[] template2);

        public abstract byte[] MontaTemplate1Emulado(byte[] template);

        public abstract byte[] MontaTemplate2Emulado(byte[] template);

        public abstract bool ValidarCartao(string cartao);
    }
}
