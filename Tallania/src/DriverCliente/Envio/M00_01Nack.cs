/*
 * Builds a negative-acknowledgement control message. Its wire layout is a 9-byte header (4-byte
 * total size, number, type, code, 2-byte header size), then a 2-byte description length, the
 * description encoded with Encoding.Default, and one return byte. The constructor keeps the raw
 * text and calls MontarPacote. GetEnumerator and Escrever also call MontarPacote first, so every
 * output is recomputed from retorno, Numero and the stored text. GetEnumerator yields the
 * multi-byte fields reversed from BitConverter order, while Escrever copies them unchanged through
 * AcrescentarPacote. ValidarMensagem only checks the declared size against the array length.
 */
using System;
using System.Collections;

namespace Tallania.DriverCliente.Envio
{
    public class M00_01Nack : MsgEnvioSenior
    {
        #region Atributos
        /// <summary>
        /// Total packet size in bytes, recomputed by MontarPacote; Escrever sizes its output buffer
        /// from it.
        /// </summary>
        private uint tamanhoPacote;
        /// <summary>
        /// Two bytes from BitConverter of the Int16 description length; replaced on every
        /// MontarPacote call.
        /// </summary>
        private byte[] tamanhoDescricao;
        private byte[] descricao;
        /// <summary>
        /// Final byte of the packet, written after the description.
        /// </summary>
        private byte retorno;
        #endregion

        #region Getters e Setters
        public byte[] TamanhoDescricao
        {
            get { return tamanhoDescricao; }
            set { tamanhoDescricao = value; }
        }
        public byte[] Descricao
        {
            get { return descricao; }
            set { descricao = value; }
        }
        public byte Retorno
        {
            get { return retorno; }
            set { retorno = value; }
        }

        #endregion


        //construtor utilizado para transmissão del dados
        private string strDescricao = "";
        /// <summary>
        /// Stores the text so later rebuilds can re-encode it, then builds every field at once, so
        /// a new instance is ready for Escrever or enumeration.
        /// </summary>
        public M00_01Nack(byte retorno, byte numero, string descricao)
        {
            strDescricao = descricao;
            this.Numero = numero;
            this.retorno = retorno;
            MontarPacote(this.retorno, this.Numero, this.strDescricao);
        }



        #region Metodos Proprios

        /// <summary>
        /// Creates new arrays on each call, which is what lets GetEnumerator reverse them in place
        /// without the reversal piling up across calls.
        /// </summary>
        private void MontarPacote(byte retorno, byte numero, string descricao)
        {
            this.Numero = numero;
            this.Tipo = (byte)Utils.TipoMensagem.SeniorControle;
            this.Codigo = (byte)Utils.CodigoMensagem.Nack;
            // 9 covers the header: 4 size bytes, one byte each for number, type and code, and 2
            // bytes for this field.
            this.TamanhoCabecalho = System.BitConverter.GetBytes((short)9);
            this.retorno = retorno;
            this.descricao = System.Text.Encoding.Default.GetBytes(descricao);
            // The length field is the byte count of the encoded text.
            this.tamanhoDescricao = System.BitConverter.GetBytes(System.Convert.ToInt16(this.descricao.Length));
            // Header plus description plus 2 length bytes and 1 return byte; for a 4-byte
            // description, 9 + 4 + (2 + 1) = 16.
            this.tamanhoPacote = System.Convert.ToUInt32(9 + this.descricao.Length + (this.tamanhoDescricao.Length + 1));
            this.Tamanho = System.BitConverter.GetBytes(tamanhoPacote);
        }
        #endregion

        #region Metodos Implementados
        public override IEnumerator GetEnumerator()
        {
            MontarPacote(retorno, Numero, strDescricao);
            // Reverses the freshly built array, turning BitConverter's host order (little-endian
            // on most hosts) into the opposite order on the wire.
            Array.Reverse(Tamanho);
            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
            {
                yield return Tamanho[posicao];
            }
            yield return Numero;
            yield return Tipo;
            yield return Codigo;
            Array.Reverse(TamanhoCabecalho);
            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
            {
                yield return TamanhoCabecalho[posicao];
            }

            Array.Reverse(tamanhoDescricao);
            for (int posicao = 0; posicao < tamanhoDescricao.Length; posicao++)
            {
                yield return tamanhoDescricao[posicao];
            }

            // The description bytes go out as encoded, without reversal.
            for (int posicao = 0; posicao < descricao.Length; posicao++)
            {
                yield return descricao[posicao];
            }

            yield return retorno;


        }

        public override byte[] Escrever()
        {
            try
            {
                // Rebuilds the fields so the arrays are back in BitConverter order even if an
                // earlier enumeration reversed them.
                MontarPacote(retorno, Numero, strDescricao);
                int posicao = 0;
                byte[] pacote = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                AcrescentarPacote(ref posicao, ref pacote, Numero);
                AcrescentarPacote(ref posicao, ref pacote, Tipo);
                AcrescentarPacote(ref posicao, ref pacote, Codigo);
                AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref pacote, tamanhoDescricao);
                AcrescentarPacoteString(ref posicao, ref pacote, descricao);
                AcrescentarPacote(ref posicao, ref pacote, retorno);

                return pacote;
            }
            catch (Exception e)
            {
                // Wraps any failure in a new Exception whose message starts with the class name;
                // only the original message text is kept.
                throw new Exception("M00_01Nack -> " + e.Message);
            }
            finally
            {

            }
        }

        public override bool ValidarMensagem(byte[] array)
        {

            // Valid only when the number LerArrayBytesNumeros returns for offset 0, length 4
            // equals the whole array length, e.g. 16 for a packet with a 4-byte description.
            int tam = LerArrayBytesNumeros(array, 0, 4);

            if (tam == array.Length)
                return true;
            else return false;

        }
        #endregion
    }
}
