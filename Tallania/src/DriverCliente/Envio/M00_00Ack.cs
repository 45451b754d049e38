/*
 * Builds the fixed nine-byte acknowledgement frame: four length bytes, the message number, type
 * and code bytes, then two header-length bytes. MontarPacote rebuilds every header field before
 * each GetEnumerator or Escrever run, so the in-place reversal done while enumerating does not
 * carry over into later calls. ValidarMensagem accepts a buffer only when its leading length field
 * equals the buffer's real size.
 */
using System;
using System.Collections;

namespace Tallania.DriverCliente.Envio
{
    public class M00_00Ack : MsgEnvioSenior
    {
        #region CONSTRUTORES
        public M00_00Ack(byte numero)
            : base()
        {
            Numero = numero;
            MontarPacote(numero);
        }

        /// <summary>
        /// Both lengths are 9 because the frame has no body: 4 + 1 + 1 + 1 + 2 bytes.
        /// </summary>
        private void MontarPacote(byte numero)
        {
            Tamanho = BitConverter.GetBytes((UInt32)9);
            Numero = numero;
            Tipo = 0x00;
            Codigo = 0x00;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
        }    
        #endregion

        #region FUNCOES
        public override IEnumerator GetEnumerator()
        {
            // Rebuilding first matters because Array.Reverse below flips the stored arrays in
            // place; without it a second enumeration would yield them in the opposite order.
            MontarPacote(Numero);
            // On a little-endian machine this puts the most significant byte first, so the length
            // 9 goes out as 00 00 00 09.
            Array.Reverse(Tamanho);
            for (Int32 posicao = 0; posicao < Tamanho.Length; posicao++)
            {
                yield return Tamanho[posicao];
            }

            yield return Numero;
            yield return Tipo;
            yield return Codigo;

            Array.Reverse(TamanhoCabecalho);
            for (Int32 posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
            {
                yield return TamanhoCabecalho[posicao];
            }
        }
        /// <summary>
        /// Montar Pacote Ack Padrão Senior
        /// </summary>
        /// <returns>Pacote a Enviar</returns>
        public override byte[] Escrever()
        {
            try
            {
                // This returns the arrays to BitConverter order in case an enumeration left them
                // reversed.
                MontarPacote(Numero);
                int posicao = 0;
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
                throw new Exception("M00_00Ack -> " + ex.Message);
            }
        }

        /// <summary>
        /// Validar o Pacote Recebido
        /// </summary>
        /// <param name="array">Pacote recebido</param>
        /// <returns>True: Tamanho do Pacote OK / False: Tamanho Inválido</returns>
        public override bool ValidarMensagem(byte[] array)
        {
            int tamanho = LerArrayBytesNumeros(array,0, 4);
            if (tamanho == array.Length)
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
