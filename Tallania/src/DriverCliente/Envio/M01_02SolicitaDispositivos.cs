using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tallania.DriverCliente.Envio
{
    /// <summary>
    /// Asks for the device list: 9-byte header plus a 4-byte body of zeros, 13 bytes in all.
    /// </summary>
    public class M01_02SolicitaDispositivos : MsgEnvioSenior
    {

        uint tamanhoPacote;
        Byte[] data;
        public M01_02SolicitaDispositivos(byte numero)
        {
            this.Numero = numero;
            this.Tipo = 1;
            this.Codigo = 2;
            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);


            data = new byte[4];


            // 9 + 4 = 13; this value both sizes the buffer and goes into the size field.
            tamanhoPacote = (UInt32)(9 + data.Length);

            this.Tamanho = BitConverter.GetBytes(tamanhoPacote);

        }

        #region MsgEnvioSenior Members




        /// <summary>
        /// Retorna um enumerador para cada valor do frame de mensagem.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator GetEnumerator()
        {

            byte[] tamanho = (byte[])this.Tamanho.Clone();
            Array.Reverse(tamanho);
            for (int posicao = 0; posicao < tamanho.Length; posicao++)
            {
                yield return tamanho[posicao];
            }
            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            byte[] tamanhoCabecalho = (byte[])this.TamanhoCabecalho.Clone();
            Array.Reverse(tamanhoCabecalho);
            for (int posicao = 0; posicao < tamanhoCabecalho.Length; posicao++)
            {
                yield return tamanhoCabecalho[posicao];

            }



            for (int posicao = data.Length - 1; posicao >= 0; posicao--)
            {
                yield return this.data[posicao];

            }
        }


        /// <summary>
        /// Writes the same layout as the enumerator.
        /// </summary>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;


                byte[] montador = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref montador, this.Tamanho);

                AcrescentarPacote(ref posicao, ref montador, this.Numero);

                AcrescentarPacote(ref posicao, ref montador, this.Tipo);

                AcrescentarPacote(ref posicao, ref montador, this.Codigo);

                

                AcrescentarPacote(ref posicao, ref montador, this.TamanhoCabecalho);

                AcrescentarPacote(ref posicao, ref montador, this.data);

                return montador;



            }
            catch (Exception e)
            {
                throw new Exception("M01_02SolicitaDispositivos -> " + e.Message);
            }



        }


        #region MsgEnvioSenior Members




        public override bool ValidarMensagem(byte[] array)
        {
            int valor = LerArrayBytesNumeros(array, 0, 4);

            if (valor == array.Length)
            {

                return true;

            }
            else
                return false;

        }

        #endregion

        #endregion
    }
}
