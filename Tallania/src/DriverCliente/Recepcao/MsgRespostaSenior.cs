/*
 * Base for incoming frames. Tratar strips the 9-byte header from a received frame, keeping the
 * size, the message number and the header size, and leaves the rest in Conteudo for a subclass's
 * FormarRetorno to decode. Both shift helpers take bytes from the front of an array passed by ref
 * by replacing it with a new, shorter array. They differ in whether the bytes they take are
 * reversed and in how they fail.
 */
using System;
using System.Linq;
using Tallania.Entidades;
using Tallania.LOG;

namespace Tallania.DriverCliente.Recepcao
{
    public abstract class MsgRespostaSenior
    {
        public abstract void FormarRetorno();
        private byte[] mensagem;

        public byte[] Mensagem 
        {
            get { return mensagem; }
            set { mensagem = value; }
        }
        private int tamanhoMensagem;

        public int TamanhoMensagem
        {
            get { return tamanhoMensagem; }
            set { tamanhoMensagem = value; }
        }
        private byte numero;

        protected byte Numero
        {
            get { return numero; }
            set { numero = value; }
        }
        private short tamanhoCabecalho;

        public short TamanhoCabecalho
        {
            get { return tamanhoCabecalho; }
            set { tamanhoCabecalho = value; }
        }
        private byte[] conteudo;

        public byte[] Conteudo
        {
            get { return conteudo; }
            set { conteudo = value; }
        }
        private DriverCliente driver;

        public DriverCliente Driver
        {
            get { return driver; }
            set { driver = value; }
        }

        public byte[] BufferOriginal { get; set; }

        public bool RespondeMensagemRecebida { get; set; }

        public void Tratar(byte[] mensagem)
        {
            try
            {
                // Mensagem keeps the whole frame because each shift below rebinds only the local
                // parameter to a new array.
                Mensagem = mensagem;

                // Fields are taken strictly in header order: 4-byte size, number, type, code, then
                // 2-byte header size.
                TamanhoMensagem = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref mensagem, 4), 0);

                Numero = DeslocaArrayBytesNumeros(ref mensagem, 1)[0];

                // Type and code are consumed and discarded.
                DeslocaArrayBytesNumeros(ref mensagem, 1);

                DeslocaArrayBytesNumeros(ref mensagem, 1);

                TamanhoCabecalho = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref mensagem, 2), 0);

                // The body is everything after the 9 fixed header bytes.
                Conteudo = mensagem;
            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(new Exception("MsgRespostaSenior -> "+ex.Message));
                // The error is logged here and may be logged again by the shift helper that
                // failed.
                throw ex;
            }
        }

        public byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
        {
            try
            {
                byte[] arrayRetorno = new byte[deslocamento];

                // Example: for [00 00 03 A0 07] and deslocamento 4, this returns A0 03 00 00,
                // which BitConverter.ToInt32 reads as 928 on a little-endian machine, and leaves
                // array as [07]. If the array is shorter than deslocamento, the copy throws, the
                // array is left as it was, and the error is logged and rethrown.
                Buffer.BlockCopy(array, 0, arrayRetorno, 0, arrayRetorno.Length);

                Array.Reverse(arrayRetorno);


                byte[] auxiliar = new byte[array.Length - deslocamento];

                Buffer.BlockCopy(array, deslocamento, auxiliar, 0, array.Length - deslocamento);

                array = auxiliar;

                return arrayRetorno;
            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(ex);

                throw ex;

            }

        }


        /// <summary>
        /// Metodo que desloca em um array de bytes (este array foi recebido por parametro por referencia, ou seja esse array será alterado) em questão e retorna 
        /// um array sem interpretação.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="deslocamento"></param>
        /// <returns></returns>

        public byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
        {
            try
            {
                // Unlike the numeric version, a failure here is logged and null is returned rather
                // than rethrown, so a caller that indexes the result gets a
                // NullReferenceException.
                byte[] arrayRetorno = new byte[deslocamento];

                Buffer.BlockCopy(array, 0, arrayRetorno, 0, arrayRetorno.Length);

                byte[] auxiliar = new byte[array.Length - deslocamento];

                Buffer.BlockCopy(array, deslocamento, auxiliar, 0, array.Length - deslocamento);

                array = auxiliar;

                return arrayRetorno;
            }
            catch (Exception ex)
            {
                LOGManager.GetInstance().GravaLogException(ex);

                return null;

            }

        }

    }
}
