/*
 * Builds an outgoing message of type 0x06, code 0x01 that reports a list of device status entries,
 * each a property name and a value sent as length-prefixed text. The constructor encodes each
 * entry and computes the total length once; GetEnumerator and Escrever then emit the header, the
 * entry count and each entry in the same order. ValidarMensagem only compares the declared total
 * length with the array length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class R06_01StatusDispositivo : MsgEnvioSenior
    {
        uint tamanhoPacote;     
        byte quantidadeStatus;
        List<BytesStatusDispositivo> listaStatus = new List<BytesStatusDispositivo>();

        public R06_01StatusDispositivo(byte numero, List<StatusDispositivo> status){

            // Starts at 1 for the quantidadeStatus byte.
            uint tamanhoStatus = 1;

            Numero = numero;     
            Tipo = 0x06;     
            Codigo = 0x01;

            // Convert.ToByte throws OverflowException above 255, so at most 255 entries fit; the
            // same limit applies to each encoded name and value below.
            quantidadeStatus = Convert.ToByte(status.Count);  

            for (int k = 0; k < status.Count; k++)
            {
                BytesStatusDispositivo bytesStatus = new BytesStatusDispositivo();

                // Lengths are counted in encoded bytes, not characters, after Encoding.Default,
                // reached via ASCIIEncoding, converts the text; a null string throws here.
                bytesStatus.Propriedade = ASCIIEncoding.Default.GetBytes(status[k].Propriedade);
                bytesStatus.TamanhoPropriedade = Convert.ToByte(bytesStatus.Propriedade.Length);

                bytesStatus.Valor = ASCIIEncoding.Default.GetBytes(status[k].Valor);
                bytesStatus.TamanhoValor = Convert.ToByte(bytesStatus.Valor.Length);

                // Each entry adds its two texts plus 2 length bytes; for example, one entry "bat"
                // with value "87" gives 1 + 3 + 2 + 2 = 8, so tamanhoPacote is 9 + 8 = 17.
                tamanhoStatus += Convert.ToUInt32(
                                   bytesStatus.Propriedade.Length + bytesStatus.Valor.Length + 2);

                listaStatus.Add(bytesStatus);
            }

            TamanhoCabecalho = BitConverter.GetBytes((ushort)0x09); 
            // The 9 covers the 4-byte Tamanho, Numero, Tipo, Codigo and the 2-byte header length.
            tamanhoPacote = 9 + tamanhoStatus;
            Tamanho = BitConverter.GetBytes(tamanhoPacote);     
        }

        public override IEnumerator GetEnumerator()
        {
            // Reads the little-endian BitConverter bytes backwards, big-endian, without changing
            // them.
            for (int posicao = Tamanho.Length - 1; posicao >= 0; posicao--)
            {
                yield return Tamanho[posicao];
            }

            yield return Numero;     
            yield return Tipo;     
            yield return Codigo;

            for (int posicao = TamanhoCabecalho.Length - 1; posicao >= 0; posicao--)
            {
                yield return TamanhoCabecalho[posicao];
            }

            yield return quantidadeStatus;  
           
            for (int posicao = 0; posicao < listaStatus.Count; posicao++)
            {
                // Each entry goes out as name length, name bytes, value length, value bytes.
                yield return listaStatus[posicao].TamanhoPropriedade;

                for (int posicaok = 0; posicaok < listaStatus[posicao].Propriedade.Length; posicaok++)
                {
                    yield return listaStatus[posicao].Propriedade[posicaok]; 
                }


                yield return  listaStatus[posicao].TamanhoValor;
                for (int posicaok = 0; posicaok < listaStatus[posicao].Valor.Length; posicaok++)
                {
                    yield return listaStatus[posicao].Valor[posicaok];
                }
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                int posicaoArray = 0;
                // The buffer length comes from the constructor, so the appended parts must total
                // exactly tamanhoPacote bytes.
                byte[] envio = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicaoArray, ref envio, Tamanho);
                AcrescentarPacote(ref posicaoArray, ref envio, Numero);
                AcrescentarPacote(ref posicaoArray, ref envio, Tipo);
                AcrescentarPacote(ref posicaoArray, ref envio, Codigo);
                AcrescentarPacote(ref posicaoArray, ref envio, TamanhoCabecalho);

                AcrescentarPacote(ref posicaoArray, ref envio, quantidadeStatus);

                for (int m = 0; m < listaStatus.Count; m++)
                {
                    AcrescentarPacote(ref posicaoArray, ref envio, listaStatus[m].TamanhoPropriedade);
                    AcrescentarPacoteString(ref posicaoArray, ref envio, listaStatus[m].Propriedade); 
                    AcrescentarPacote(ref posicaoArray, ref envio, listaStatus[m].TamanhoValor);
                    AcrescentarPacoteString(ref posicaoArray, ref envio,  listaStatus[m].Valor);
                }

                return envio;
            }
            catch (Exception e)
            {
                // Failures are rethrown as a plain Exception prefixed with the class name.
                throw new Exception("R06_01StatusDispositivo -> " + e.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanho = LerArrayBytesNumeros(array, 0, 4);

            if (tamanho == array.Length)
                return true;
            else
                return false;
        }
    }
}
