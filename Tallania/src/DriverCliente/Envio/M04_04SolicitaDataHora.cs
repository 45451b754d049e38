/*
 * Builds a fixed 9-byte date-and-time request that is only a header, with no body: 4-byte size,
 * number, type, code and 2-byte header size. GetEnumerator yields the multi-byte fields reversed
 * from BitConverter order, while Escrever copies them unchanged into a 9-byte buffer.
 * ValidarMensagem checks the declared size against the array length.
 */
using System.Collections;
using System;
namespace Tallania.DriverCliente.Envio
{
    public class M04_04SolicitaDataHora : MsgEnvioSenior
    {


        public M04_04SolicitaDataHora(byte numero)
        {
            // Both size fields are 9 because the whole message is the header: 4 + 1 + 1 + 1 + 2
            // bytes.
            this.Tamanho = System.BitConverter.GetBytes((uint)9);
            this.Numero = numero;
            this.Tipo = (byte)Utils.TipoMensagem.Acionamentos;
            this.Codigo = (byte)Utils.CodigoMensagem.SolicitaDataHora;
            this.TamanhoCabecalho = System.BitConverter.GetBytes((ushort)9);

        }


        /// <summary>
        /// Yields the same 9 bytes as Escrever, except that the two size fields come out reversed.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {

            // Array.Reverse works on a copy of Tamanho, so every enumeration yields the same byte
            // order.
            byte[] tamanho = (byte[])Tamanho.Clone();
            Array.Reverse(tamanho);
            for (int posicao = 0; posicao < tamanho.Length; posicao++)
            {
                yield return tamanho[posicao];
            }
            yield return Numero;
            yield return Tipo;
            yield return Codigo;
            byte[] tamanhoCabecalho = (byte[])TamanhoCabecalho.Clone();
            Array.Reverse(tamanhoCabecalho);

            for (int posicao = 0; posicao < tamanhoCabecalho.Length; posicao++)
            {
                yield return tamanhoCabecalho[posicao];
            }


        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // Fixed at 9 to match the header; the five appends fill it exactly.
                byte[] pacote = new byte[9];

                AcrescentarPacote(ref posicao, ref pacote, Tamanho);
                AcrescentarPacote(ref posicao, ref pacote, Numero);
                AcrescentarPacote(ref posicao, ref pacote, Tipo);
                AcrescentarPacote(ref posicao, ref pacote, Codigo);
                AcrescentarPacote(ref posicao, ref pacote, TamanhoCabecalho);

                return pacote;
            }
            catch (Exception e)
            {
                throw new Exception("M04_04SolicitaDataHora -> " + e.Message);
            }
            finally
            {

            }
        }

        public override bool ValidarMensagem(byte[] array)
        {

            // A 9-byte request passes only if its leading 4-byte count also reads as 9.
            int tam = LerArrayBytesNumeros(array, 0, 4);

            if (tam == array.Length)
                return true;
            else return false;

        }



    }
}
