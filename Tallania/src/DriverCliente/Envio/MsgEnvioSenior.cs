/*
 * Base for outgoing frames. It holds the common header fields (size, number, type, code and header
 * size) and declares the three operations each message implements. GetArrayBytes turns a
 * subclass's GetEnumerator into a byte array sized from Tamanho. The AcrescentarPacote helpers let
 * a subclass's Escrever fill a preallocated buffer field by field, moving a shared position
 * forward after each field. LerArrayBytesNumeros reads a numeric field back, undoing the reversal
 * those helpers apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Tallania.LOG;

namespace Tallania.DriverCliente.Envio
{
    public abstract class MsgEnvioSenior : IDisposable
    {
        private Byte[] tamanho;

        public Byte[] Tamanho
        {
            get { return tamanho; }
            set { tamanho = value; }
        }
        private Byte numero;

        public Byte Numero
        {
            get { return numero; }
            set { numero = value; }
        }

        private Byte tipo;

        public Byte Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        private Byte codigo;

        public Byte Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

        private byte[] tamanhoCabecalho;

        public byte[] TamanhoCabecalho
        {
            get { return tamanhoCabecalho; }
            set { tamanhoCabecalho = value; }
        }

        public abstract Boolean ValidarMensagem(Byte[] array);

        public abstract IEnumerator GetEnumerator();

        public abstract byte[] Escrever();

        #region Montar Objeto no Cliente


        /* ******************************************************* * 
         *                Para todos os pacotes:                   *
         *                                                         * 
         * Tamanho do pacote  - 4 bytes (Inteiro)                  *
         * Id da Mensagem     - 1 byte                             *
         * Tipo da Mensagem   - 1 byte                             *
         * Código da mensagem - 1 byte                             *
         * Tamanho Cabeçalho  - 2 bytes (Inteiro)                  *
         * * ******************************************************/


        #endregion



        public Byte[] GetArrayBytes()
        {
            int posicao = 0;

            Int32 tamanhoMensagem = 0;

            // Tamanho is decoded in machine order because it is kept as BitConverter.GetBytes
            // produced it. A length other than 2, 4 or 8 leaves the size at 0, and then the first
            // enumerated byte falls outside the empty array.
            if (this.Tamanho.Length == 4)
            {
                tamanhoMensagem += BitConverter.ToInt32(this.Tamanho, 0);
            }
            else if(this.Tamanho.Length==2)
            {
                tamanhoMensagem += BitConverter.ToInt16(tamanho, 0);
            }
            else if (tamanho.Length == 8)
            {
                tamanhoMensagem += (int)BitConverter.ToInt64(tamanho, 0);
            }

             


            Byte[] arrayMensagem = new Byte[tamanhoMensagem];

            try
            {
                // foreach works through the GetEnumerator pattern even though the class does not
                // implement IEnumerable. Each yielded object is unboxed to byte, so a subclass
                // must yield only bytes. Yielding more bytes than the size throws
                // IndexOutOfRangeException, and yielding fewer leaves trailing zeros.
                foreach (byte value in this)
                {
                    //O indice posicao indica a posição do array que deve ser preenchida;
                    arrayMensagem[posicao] = value;
                    posicao++;

                }
            }
            catch 
            {
                throw;
            }

            return arrayMensagem;
        }

        /// <summary>
        /// Acrescenta um pacote ao formador da mensagem TALLANIA SENIOR, atenção, os dados deste pacote serão em formato reverso!
        /// </summary>
        /// <param name="posicao"></param>
        /// <param name="montador"></param>
        /// <param name="dados"></param>

        public void AcrescentarPacote(ref int posicao, ref byte[] montador, byte[] dados)
        {
            // Reverse().ToArray() makes a new array, so the caller's field keeps its original byte
            // order.
            dados = dados.Reverse().ToArray();

            // Throws if montador lacks room for the data at posicao. On success, posicao moves
            // past the bytes written, ready for the next field.
            Array.Copy(dados, 0, montador, posicao, dados.Length);
            posicao = posicao + dados.Length;

        }

        /// <summary>
        /// Copies without reversing. Used for text and raw byte blocks that must keep their order.
        /// </summary>
        public void AcrescentarPacoteString(ref int posicao, ref byte[] montador, byte[] dados)
        {
            Array.Copy(dados, 0, montador, posicao, dados.Length);
            posicao = posicao + dados.Length;

        }



        /// <summary>
        /// Acrescenta um pacote ao formador de mensagem do TALLANIA SENIOR
        /// </summary>
        /// <param name="posicao"></param>
        /// <param name="montador"></param>
        /// <param name="dados"></param>

        public void AcrescentarPacote(ref int posicao, ref byte[] montador, Byte dados)
        {


            // Writes one byte at posicao; a single byte has no order to reverse.
            montador[posicao] = dados;
            posicao = posicao + 1;

        }

        public int LerArrayBytesNumeros(byte[] array, int posInicial, int tamanho)
        {
            try
            {
                // Copies tamanho bytes starting at posInicial and reverses them before decoding,
                // which undoes the reversal in AcrescentarPacote. BitConverter.ToInt32 needs at
                // least 4 bytes, so a tamanho below 4, or a range past the array end, ends in the
                // catch, which logs and returns 0.
                byte[] arrayRetorno = new byte[tamanho];

                Buffer.BlockCopy(array, posInicial, arrayRetorno, 0, arrayRetorno.Length);

                Array.Reverse(arrayRetorno);

                return BitConverter.ToInt32(arrayRetorno, 0);

            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);

                return 0;

            }

        }


        #region IDisposable Members

        public void Dispose()
        {
            try
            {

                // Only size, type and number are reset; code and header size keep their values.
                // After this, Tamanho has length 0, so GetArrayBytes would size its array as 0.
                tamanho = new byte[0];
                tipo = 0;
                numero = 0;

            }
            catch (Exception ex)
            {
                
            }
        }

        #endregion
    }
}
