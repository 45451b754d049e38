/*
 * Serializes an access request as a frame of type 0x02, code 0x05. The frame is the nine-byte
 * header followed by the reader, date, GMT, holiday byte, card and person fields taken from a
 * RequisicaoAcesso. The constructor converts each field to bytes once and computes the total
 * length, which both Tamanho and the buffer in Escrever depend on. GetEnumerator and Escrever emit
 * the same fields in the same order, and ValidarMensagem compares a buffer's leading length with
 * its actual size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class M02_05RequisicaoNaoValidaCartao : MsgEnvioSenior
    {
        /// <summary>
        /// This is the total frame length, set once in the constructor. Escrever allocates exactly
        /// this many bytes, so any field whose size changes after construction must be counted here
        /// too.
        /// </summary>
        private UInt32 tamanhoPacote;
        private Byte[] leitor;
        private Byte[] data;
        private Byte[] gmt;
        private Byte feriado;
        private Byte[] cartao;
        private Byte[] pessoa;

        public Byte[] Leitor
        {
            get { return leitor; }
            set { leitor = value; }
        }

        public Byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public Byte[] Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public Byte Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }

        public Byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public Byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public M02_05RequisicaoNaoValidaCartao(Byte numero, RequisicaoAcesso requisicao)
        {
            // This counts the single feriado byte in the length sum below.
            UInt32 tempPessoa = 1;
            Numero = numero;
            Tipo = 0x02;
            Codigo = 0x05;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
            leitor = BitConverter.GetBytes(requisicao.Leitor);
            data = BitConverter.GetBytes(Utils.ConverterDataParaNumero(requisicao.Data));
            gmt = BitConverter.GetBytes(requisicao.Gmt);
            feriado = requisicao.Feriado;
            cartao = BitConverter.GetBytes(requisicao.Cartao);
            // A null or empty person is sent as 23 zero bytes. Otherwise its length is whatever
            // the string takes in the platform's default encoding.
            if (requisicao.Pessoa != "" && requisicao.Pessoa != null)
            {
                pessoa = Encoding.Default.GetBytes(requisicao.Pessoa);
            }
            else
            {
                pessoa = new Byte[23];
            }
            // The sum is 9 header bytes, the byte length of each converted field, 1 for feriado,
            // and the person bytes. With an empty person that last term is 23.
            tamanhoPacote = (UInt32)(9 + leitor.Length + data.Length + gmt.Length + tempPessoa + cartao.Length + pessoa.Length);

            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }
        /// <summary>
        /// Each numeric field is yielded from its last byte to its first, so the stored arrays
        /// keep their order between enumerations and calls to Escrever.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            for (Int32 posicao = Tamanho.Length - 1; posicao >= 0; posicao--)
            {
                yield return Tamanho[posicao];
            }

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            for (Int32 posicao = TamanhoCabecalho.Length - 1; posicao >= 0; posicao--)
            {
                yield return TamanhoCabecalho[posicao];
            }

            for (Int32 posicao = Leitor.Length - 1; posicao >= 0; posicao--)
            {
                yield return Leitor[posicao];
            }
            for (Int32 posicao = data.Length - 1; posicao >= 0; posicao--)
            {
                yield return data[posicao];
            }
            for (Int32 posicao = gmt.Length - 1; posicao >= 0; posicao--)
            {
                yield return gmt[posicao];
            }
            yield return feriado;
            for (Int32 posicao = cartao.Length - 1; posicao >= 0; posicao--)
            {
                yield return cartao[posicao];
            }
            // The person is text, so its bytes go out in string order with no reversal.
            for (Int32 posicao = 0; posicao < pessoa.Length; posicao++)
            {
                yield return pessoa[posicao];
            }
        }

        /// <summary>
        /// Escrever Pacote M02.05
        /// </summary>
        /// <returns>Retorna o pacote pronto</returns>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                Byte[] array = new Byte[tamanhoPacote];
                AcrescentarPacote(ref posicao, ref array, Tamanho);
                AcrescentarPacote(ref posicao, ref array, Numero);
                AcrescentarPacote(ref posicao, ref array, Tipo);
                AcrescentarPacote(ref posicao, ref array, Codigo);
                AcrescentarPacote(ref posicao, ref array, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref array, leitor);
                AcrescentarPacote(ref posicao, ref array, data);
                AcrescentarPacote(ref posicao, ref array, gmt);
                AcrescentarPacote(ref posicao, ref array, feriado);
                AcrescentarPacote(ref posicao, ref array, cartao);
                // The person is the only field here written through AcrescentarPacoteString rather
                // than AcrescentarPacote.
                AcrescentarPacoteString(ref posicao, ref array, pessoa);

                return array;
            }
            catch (Exception ex)
            {
                throw new Exception("M02_05RequisicaoNaoValidaCartao -> " + ex.Message);
            }
        }

        /// <summary>
        /// Valida Pacote M02.05
        /// </summary>
        /// <param name="array">Array Packet</param>
        /// <returns>Se for um pacote M02.05 correto, retorna true</returns>
        public override bool ValidarMensagem(byte[] array)
        {
            // For example, a 40-byte buffer whose first four bytes decode to 40 returns true, and
            // any other decoded value returns false.
            Int32 tamanho = LerArrayBytesNumeros(array, 0, 4);
            if (tamanho == array.Length)
            {
                return true;
            }
            return false;
        }
    }
}
