using System;
using System.Collections;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    /// <summary>
    /// Tipo: 0x00, Subtipo: 0x06
    /// Envia uma mensagem desconhecida pelo sistema
    /// </summary>
    public class R00_06Desconhecido : MsgEnvioSenior
    {
        public R00_06Desconhecido(Byte numero) : base()
        {
            // This message is header only, so the total size equals the 9-byte header size.
            this.Tamanho    = BitConverter.GetBytes((UInt32)9);
            this.Numero     = numero;
            this.Tipo       = 0x00;
            this.Codigo     = 0x06;

            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
        }


        /// <summary>
        /// Visando melhorar o desempenho no processo de geração do pacote de envio ao cliente, utiliza-se o método getEnumerator
        /// contornando assim o problema existente no anterior que reinstanciava a cada nova chamada e gerava o novo pacote.
        /// Foi necessário criar dois métodos GetEnumerator e Esceverr pois como o send do socket, não aceitava o IEnumerator, foi preciso
        /// criar o alternativo que "espreme" os dados guardados em memória em um array de bytes para serem enviados pelo socket. Obviamente
        /// o recomendado e mais pertinente é o IEnumerator pois primeiro já estava contabilizado e segundo o processo iterativo "foreach" é
        /// mais acelerado que a "espreme em array".
        /// </summary>
        /// <returns> Retorna o pacote montado </returns>
        public override IEnumerator GetEnumerator()
        {
            // Tamanho and TamanhoCabecalho are set only in the constructor; copies are reversed
            // here so every enumeration emits them in the same order.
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

        }

        public override byte[] Escrever()
        {
            try
            {
                int posicao     = 0;
                // Fixed at 9 bytes because the message has no body.
                byte[] buffer   = new byte[9];

                AcrescentarPacote(ref posicao, ref buffer, Tamanho);
                AcrescentarPacote(ref posicao, ref buffer, this.Numero);
                AcrescentarPacote(ref posicao, ref buffer, this.Tipo);
                AcrescentarPacote(ref posicao, ref buffer, this.Codigo);
                AcrescentarPacote(ref posicao, ref buffer, this.TamanhoCabecalho);
                
                return buffer;
            }
            catch (Exception ex)
            {
                throw new Exception("R00_06Desconhecido -> " + ex.Message);
            }
        }

        /// <summary>
        /// Only the declared 4-byte size is checked against the array length, since there is no
        /// payload to match.
        /// </summary>
        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoMsg = LerArrayBytesNumeros(array, 0, 4);
            if (tamanhoMsg == array.Length)
            {
                return true;
            }
            return false;
        }
    }
}
