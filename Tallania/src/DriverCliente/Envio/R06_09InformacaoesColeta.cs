/*
 * Builds the outgoing message with type 0x06 and code 0x09, carrying a device id and counts of
 * access and alarm events. The constructor turns each int into 4 bytes and fixes the header and
 * total lengths. GetEnumerator yields the packet byte by byte, and Escrever fills one array with
 * the same fields in the same order. ValidarMensagem checks a received array against the length
 * held in its first 4 bytes.
 */
using System;
using System.Collections;

namespace Tallania.DriverCliente.Envio
{

    public class R06_09InformacaoesColeta : MsgEnvioSenior
    {

        /// <summary>
        /// Total packet length in bytes, header plus body; Escrever sizes its buffer from it, so it
        /// must match the fields appended there.
        /// </summary>
        private uint tamanhoPacote;
        private byte[] dispositivo;
        private byte[] quantidadeEventosAcesso;
        private byte[] quantidadeEventosAlarme;

        public R06_09InformacaoesColeta(byte numero, int dispositivo, int quantidadeEventosAcesso, int quantidadeEventosAlarme)
        {
            // BitConverter gives 4 bytes per int in the machine's byte order; GetEnumerator and
            // Escrever take them from here.
            this.dispositivo = BitConverter.GetBytes(dispositivo);
            this.quantidadeEventosAcesso = BitConverter.GetBytes(quantidadeEventosAcesso);
            this.quantidadeEventosAlarme = BitConverter.GetBytes(quantidadeEventosAlarme);

            this.Numero = numero;
            this.Tipo = 0x06;
            this.Codigo = 0x09;
            // 9 = 4 bytes of Tamanho + Numero + Tipo + Codigo + 2 bytes of TamanhoCabecalho.
            this.TamanhoCabecalho = BitConverter.GetBytes((ushort)9);
            // Each int field is 4 bytes, so this is always 9 + 4 + 4 + 4 = 21.
            this.tamanhoPacote = (uint)(9 + this.dispositivo.Length + this.quantidadeEventosAcesso.Length + this.quantidadeEventosAlarme.Length);
            this.Tamanho = BitConverter.GetBytes(this.tamanhoPacote);

        }
        /// <summary>
        /// Reads each field backwards to send it big-endian, leaving the stored arrays as they are.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            for (int posicao = this.Tamanho.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.Tamanho[posicao];
            }
            // Single-byte fields have no byte order, so they are yielded as they are.
            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;
            for (int posicao = this.TamanhoCabecalho.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.TamanhoCabecalho[posicao];
            }
            for (int posicao = this.dispositivo.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.dispositivo[posicao];
            }
            for (int posicao = this.quantidadeEventosAcesso.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.quantidadeEventosAcesso[posicao];
            }
            for (int posicao = this.quantidadeEventosAlarme.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.quantidadeEventosAlarme[posicao];
            }

        }

        /// <summary>
        /// Appends fields in the same order as GetEnumerator; AcrescentarPacote advances posicao
        /// through ref, so reordering these calls reorders the packet.
        /// </summary>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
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

        public override bool ValidarMensagem(byte[] array)
        {
            // Reads the first 4 bytes as the declared length; the message is valid only when this
            // equals the array length, e.g. 21 for a packet built by this class.
            int tamanho = LerArrayBytesNumeros(array, 0, 4);
            if (tamanho == array.Length)
                return true;
            return false;
        }
    }

}
