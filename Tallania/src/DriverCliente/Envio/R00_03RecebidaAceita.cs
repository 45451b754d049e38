/*
 * Builds the fixed nine-byte frame with type 0x00 and code 0x03, which carries only the header:
 * four length bytes, the message number, type, code and two header-length bytes. The constructor
 * fills the fields once, and GetEnumerator and Escrever read them without changing them.
 * ValidarMensagem compares a buffer's leading length field with its actual size.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Tallania.DriverCliente.Envio
{
    public class R00_03RecebidaAceita : MsgEnvioSenior
    {
        #region CONSTRUTORES
        public R00_03RecebidaAceita(byte numero)
            : base()
        {
            // Total and header length are both 9 because there is no body: 4 + 1 + 1 + 1 + 2
            // bytes.
            Tamanho = BitConverter.GetBytes((UInt32)9);
            Numero = numero;
            Tipo = 0x00;
            Codigo = 0x03;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
        }

        #endregion

        #region FUNCOES
        /// <summary>
        /// The length arrays are read backwards, big-endian, and left as they are.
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
        }
        /// <summary>
        /// Montar Pacote Recebida Aceita
        /// </summary>
        /// <returns>Pacote a Enviar</returns>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // The buffer is sized to match Tamanho. posicao is passed by ref to each call and
                // carries the write offset from one field to the next.
                byte[] array = new byte[9];
                AcrescentarPacote(ref posicao, ref array, Tamanho);
                AcrescentarPacote(ref posicao, ref array, Numero);
                AcrescentarPacote(ref posicao, ref array, Tipo);
                AcrescentarPacote(ref posicao, ref array, Codigo);
                AcrescentarPacote(ref posicao, ref array, TamanhoCabecalho);
                return array;
            }
            catch (Exception ex)
            {
                throw new Exception("R00_03RecebidaAceita -> " + ex.Message);
            }
        }

        /// <summary>
        /// Validar o Pacote Recebido
        /// </summary>
        /// <param name="array">Pacote recebido</param>
        /// <returns>True: Tamanho do Pacote OK / False: Tamanho Inválido</returns>
        public override bool ValidarMensagem(byte[] array)
        {
            // This returns true only when the decoded length equals array.Length, for example 9
            // for a nine-byte frame.
            int tamanho = LerArrayBytesNumeros(array, 0, 4);
            if (tamanho == array.Length)
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
