using System;
using System.Collections;

namespace Tallania.DriverCliente.Envio
{

    /// <summary>
    /// Reply with collection counts: a 9-byte header followed by three 4-byte integers, 21 bytes in
    /// all.
    /// </summary>
    public class R06_09InformacaoesColeta : MsgEnvioSenior
    {

        private uint tamanhoPacote;
        private byte[] dispositivo;
        private byte[] quantidadeEventosAcesso;
        private byte[] quantidadeEventosAlarme;

        public R06_09InformacaoesColeta(byte numero, int dispositivo, int quantidadeEventosAcesso, int quantidadeEventosAlarme)
        {
            this.dispositivo = BitConverter.GetBytes(dispositivo);
            this.quantidadeEventosAcesso = BitConverter.GetBytes(quantidadeEventosAcesso);
            this.quantidadeEventosAlarme = BitConverter.GetBytes(quantidadeEventosAlarme);

            this.Numero = numero;
            this.Tipo = 0;
            this.Codigo = 0;
            this.TamanhoCabecalho = BitConverter.GetBytes((ushort)9);
            // 9 + 4 + 4 + 4 = 21, and this is written as the total length at the start of the
            // packet.
            this.tamanhoPacote = (uint)(9 + this.dispositivo.Length + this.quantidadeEventosAcesso.Length + this.quantidadeEventosAlarme.Length);
            this.Tamanho = BitConverter.GetBytes(this.tamanhoPacote);

        }
        /// <summary>
        /// Reverses each field in place to send it big-endian. Because the reversal changes the
        /// stored arrays, a second pass reverses them again, and calling Escrever after this writes
        /// little-endian bytes.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            Array.Reverse(this.Tamanho);
            for (int posicao = 0; posicao < this.Tamanho.Length; posicao++)
            {
                yield return this.Tamanho[posicao];
            }
            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;
            Array.Reverse(this.TamanhoCabecalho);
            for (int posicao = 0; posicao < this.TamanhoCabecalho.Length; posicao++)
            {
                yield return this.TamanhoCabecalho[posicao];
            }
            Array.Reverse(this.dispositivo);
            for (int posicao = 0; posicao < this.dispositivo.Length; posicao++)
            {
                yield return this.dispositivo[posicao];
            }
            Array.Reverse(this.quantidadeEventosAcesso);
            for (int posicao = 0; posicao < this.quantidadeEventosAcesso.Length; posicao++)
            {
                yield return this.quantidadeEventosAcesso[posicao];
            }
            Array.Reverse(this.quantidadeEventosAlarme);
            for (int posicao = 0; posicao < this.quantidadeEventosAlarme.Length; posicao++)
            {
                yield return this.quantidadeEventosAlarme[posicao];
            }

        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // Sized to tamanhoPacote, so every field added here must also be counted in the
                // constructor.
                byte[] tmp = new byte[this.tamanhoPacote];
                AcrescentarPacote(ref posicao, ref tmp, this.Tamanho);
                AcrescentarPacote(ref posicao, ref tmp, this.Numero);
                AcrescentarPacote(ref posicao, ref tmp, this.Tipo);
                AcrescentarPacote(ref posicao, ref tmp, this.Codigo);
                AcrescentarPacote(ref posicao, ref tmp, this.TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref tmp, this.dispositivo);
                AcrescentarPacote(ref posicao, ref tmp, this.quantidadeEventosAcesso);
                AcrescentarPacote(ref posicao, ref tmp, this.quantidadeEventosAlarme);
                return tmp;

            }
            catch (Exception ex)
            {
                throw new Exception("R06_09InformacaoesColeta -> " + ex.Message);
            }
        }

        /// <summary>
        /// Valid only when the first 4 bytes state exactly the length of the array.
        /// </summary>
        public override bool ValidarMensagem(byte[] array)
        {
            int tamanho = LerArrayBytesNumeros(array, 0, 4);
            if (tamanho == array.Length)
                return true;
            return false;
        }
    }

}
