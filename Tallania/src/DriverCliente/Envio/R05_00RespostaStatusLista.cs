/*
 * Answers a list-status request with a frame of type 0x05, code 0x00. The frame is the nine-byte
 * header followed by the device, record count, bytes used, bytes free and last-update fields from
 * a StatusLista. The constructor converts each value to bytes once and fixes the total length used
 * by Tamanho and by the buffer in Escrever. GetEnumerator emits each numeric field reversed on a
 * copy, while Escrever writes the stored arrays through AcrescentarPacote. ValidarMensagem checks
 * a received buffer's leading length.
 */
using System;
using System.Collections;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class R05_00RespostaStatusLista : MsgEnvioSenior
    {
        #region ATRIBUTOS
        /// <summary>
        /// This is the total frame length, fixed at construction and used to size the Escrever
        /// buffer.
        /// </summary>
        private UInt32 tamanhoPacote;
        /// <summary>
        /// These fields hold the StatusLista values in the byte order BitConverter produced, and
        /// the constructor is the only place that writes them.
        /// </summary>
        Byte[] dispositivo;
        Byte[] qtdregistro;
        Byte[] qtdBytesUsados;
        Byte[] qtdBytesLivres;
        Byte[] atualizado;
        #endregion

        #region CONSTRUTORES

        public R05_00RespostaStatusLista(Byte numero, StatusLista status)
        {
            Numero = numero;
            Tipo = 0x05;
            Codigo = 0x00;
            TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
            // The four StatusLista values are int, so each gives 4 bytes and together they
            // contribute 16 bytes.
            dispositivo = BitConverter.GetBytes(status.Dispositivo);
            qtdregistro = BitConverter.GetBytes(status.Registros);
            qtdBytesUsados = BitConverter.GetBytes(status.Qtdbytes);
            qtdBytesLivres = BitConverter.GetBytes(status.BytesDisponivel);
            // The width of this field depends on the return type of
            // Utils.ConverterDataParaNumeroLong, so it is measured through atualizado.Length
            // below.
            atualizado = BitConverter.GetBytes(Utils.ConverterDataParaNumeroLong(status.Atualizado));
                      
            // The total is 9 header bytes, plus 16 bytes of int fields, plus however many bytes
            // the date takes.
            tamanhoPacote = (UInt32)(9 + dispositivo.Length + qtdregistro.Length + qtdBytesUsados.Length +
                qtdBytesLivres.Length + atualizado.Length);

            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        #endregion

        #region FUNCOES
        /// <summary>
        /// Each field is reversed on a copy, so every enumeration yields the same byte order.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            // These locals shadow the fields so that Array.Reverse works on copies, leaving the
            // stored arrays in BitConverter order for Escrever.
            Byte[] Tamanho = (Byte[])this.Tamanho.Clone();
            Byte[] TamanhoCabecalho = (Byte[])this.TamanhoCabecalho.Clone();
            Byte[] dispositivo = (Byte[])this.dispositivo.Clone();
            Byte[] qtdregistro = (Byte[])this.qtdregistro.Clone();
            Byte[] qtdBytesUsados = (Byte[])this.qtdBytesUsados.Clone();
            Byte[] qtdBytesLivres = (Byte[])this.qtdBytesLivres.Clone();
            Byte[] atualizado = (Byte[])this.atualizado.Clone();
            // On a little-endian machine this sends the most significant byte first.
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
            Array.Reverse(dispositivo);
            for (Int32 posicao = 0; posicao < dispositivo.Length; posicao++)
            {
                yield return dispositivo[posicao];
            }
            Array.Reverse(qtdregistro);
            for (Int32 posicao = 0; posicao < qtdregistro.Length; posicao++)
            {
                yield return qtdregistro[posicao];
            }
            Array.Reverse(qtdBytesUsados);
            for (Int32 posicao = 0; posicao < qtdBytesUsados.Length; posicao++)
            {
                yield return qtdBytesUsados[posicao];
            }
            Array.Reverse(qtdBytesLivres);
            for (Int32 posicao = 0; posicao < qtdBytesLivres.Length; posicao++)
            {
                yield return qtdBytesLivres[posicao];
            }
            Array.Reverse(atualizado);
            for (Int32 posicao = 0; posicao < atualizado.Length; posicao++)
            {
                yield return atualizado[posicao];
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // The buffer is sized from tamanhoPacote, so the header and the five body fields
                // fill it exactly.
                byte[] array = new byte[tamanhoPacote];
                AcrescentarPacote(ref posicao, ref array, Tamanho);
                AcrescentarPacote(ref posicao, ref array, Numero);
                AcrescentarPacote(ref posicao, ref array, Tipo);
                AcrescentarPacote(ref posicao, ref array, Codigo);
                AcrescentarPacote(ref posicao, ref array, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref array, dispositivo);
                AcrescentarPacote(ref posicao, ref array, qtdregistro);
                AcrescentarPacote(ref posicao, ref array, qtdBytesUsados);
                AcrescentarPacote(ref posicao, ref array, qtdBytesLivres);
                AcrescentarPacote(ref posicao, ref array, atualizado);

                return array;
            }
            catch (Exception ex)
            {
                throw new Exception("R05_00RespostaStatusLista -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            // A frame whose first four bytes decode to its own length returns true, and a
            // truncated or padded frame returns false.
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
