/*
 * Builds an outgoing message with Tipo 5 and Codigo 16 from a RequisicaoBio and serializes it
 * either as a byte enumeration or as one array from Escrever. The constructor turns each request
 * field into a byte array and fixes tamanhoPacote, which sizes the array that Escrever fills.
 * Replacing Pessoa, Cartao or Data through their setters does not recompute tamanhoPacote.
 * GetEnumerator and Escrever walk the fields in the same order: size, Numero, Tipo, Codigo, header
 * size, person, card, technology, date. ValidarMensagem checks a buffer against the length
 * declared in its own first four bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class M05_16RequisicaoBio : MsgEnvioSenior
    {
        /// <summary>
        /// Total packet length in bytes, set once in the constructor; Escrever allocates exactly
        /// this many bytes for the packet.
        /// </summary>
        private UInt32 tamanhoPacote;

        private Byte[] pessoa;

        private Byte[] cartao;

        private Byte tecnologia;

        private Byte[] data;

        #region Propriedades

        public Byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public Byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public Byte Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }

        public Byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion

        public M05_16RequisicaoBio(Byte numero, RequisicaoBio requisicao)
        {
            // Counts the single tecnologia byte in the packet size.
            uint soma = 1;
            this.Numero = numero;
            this.Tipo = 5;
            this.Codigo = 16;
            // The header is 9 bytes: 4 for Tamanho, one each for Numero, Tipo and Codigo, and 2
            // for this value itself.
            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
            // A null or empty person is sent as 23 zero bytes. A given person is encoded with the
            // platform default encoding at its own length, without padding, so the packet size
            // follows that length.
            if (requisicao.Pessoa != "" && requisicao.Pessoa != null)
            {
                this.pessoa = Encoding.Default.GetBytes(requisicao.Pessoa);
            }
            else
            {
                this.pessoa = new Byte[23];
            }
            // The card is widened to 8 bytes and the date is cast to 4 bytes; these fixed widths
            // enter the size below.
            this.cartao = BitConverter.GetBytes((UInt64)requisicao.Cartao);
            this.tecnologia = requisicao.TecnologiaBio;
            this.data = BitConverter.GetBytes((UInt32)Utils.ConverterDataParaNumero(requisicao.Data));
            // Example: an empty person gives 9 + 23 + 8 + 1 + 4 = 45, and the person "1234" gives
            // 9 + 4 + 8 + 1 + 4 = 26.
            this.tamanhoPacote = (UInt32)(9 + (UInt32)pessoa.Length + (UInt32)cartao.Length + soma + (UInt32)data.Length);
            this.Tamanho = BitConverter.GetBytes(this.tamanhoPacote);
        }

        /// <summary>
        /// Yields the fields big-endian by reading the arrays backwards, so every enumeration and
        /// Escrever see the same bytes.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            for (int posicao = this.Tamanho.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.Tamanho[posicao];
            }

            yield return this.Numero;

            yield return this.Tipo;

            yield return this.Codigo;

            for (int posicao = this.TamanhoCabecalho.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.TamanhoCabecalho[posicao];
            }

            // Person bytes are text and are yielded front to back, unlike the numeric arrays
            // around them, which are walked from their last byte.
            for (int posicao = 0; posicao < this.pessoa.Length; posicao++)
            {
                yield return this.pessoa[posicao];
            }

            for (int posicao = this.cartao.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.cartao[posicao];
            }

            yield return this.tecnologia;

            for (int posicao = this.data.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.data[posicao];
            }
        }

        public override Byte[] Escrever()
        {
            try
            {
                Int32 contador = 0;

                // Sized from tamanhoPacote. The person alone goes through AcrescentarPacoteString;
                // every other field uses AcrescentarPacote.
                Byte[] pacote = new Byte[this.tamanhoPacote];

                this.AcrescentarPacote(ref contador, ref pacote, this.Tamanho);

                this.AcrescentarPacote(ref contador, ref pacote, this.Numero);

                this.AcrescentarPacote(ref contador, ref pacote, this.Tipo);

                this.AcrescentarPacote(ref contador, ref pacote, this.Codigo);

                this.AcrescentarPacote(ref contador, ref pacote, this.TamanhoCabecalho);

                this.AcrescentarPacoteString(ref contador, ref pacote, this.pessoa);

                this.AcrescentarPacote(ref contador, ref pacote, this.cartao);

                this.AcrescentarPacote(ref contador, ref pacote, this.tecnologia);

                this.AcrescentarPacote(ref contador, ref pacote, this.data);

                return pacote;
            }
            catch (Exception e)
            {
                // The new exception keeps only the message, prefixed with the class name, so the
                // original exception type and stack trace are not carried along.
                throw new Exception("M05_16RequisicaoBio -> " + e.Message);
            }
        }

        public override Boolean ValidarMensagem(Byte[] array)
        {
            // Reads the first 4 bytes as the declared length. The buffer passes only when that
            // value equals its real length, for example 45 declared and 45 received.
            Int32 mensagem = LerArrayBytesNumeros(array, 0, 4);
            if (mensagem == array.Length)
            {
                return true;
            }
            return false;
        }
    }
}
