/*
 * Builds a packet with Tipo 6 and Codigo 8 that carries a count byte followed by a Dispositivo and
 * Status pair for each entry. The constructor copies the given list and computes the size once.
 * GetEnumerator and Escrever then emit the header and the entries in the same order, and
 * ValidarMensagem accepts a reply whose declared length matches its real length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class R06_08_Digital_Input_Status : MsgEnvioSenior
    {
        /// <summary>
        /// The 9-byte header plus the payload; for example, three entries give 9 + 1 + 3 * 2 = 16
        /// bytes.
        /// </summary>
        UInt32 tamanhoPacote;
        byte quantidadeStatus;
        List<StatusSaidaDigital> listaStatus = new List<StatusSaidaDigital>();
        public R06_08_Digital_Input_Status(byte numero, List<StatusSaidaDigital> status)
        {
            // The payload is one count byte plus two bytes for each entry.
            UInt32 tamanho = Convert.ToUInt32(1 + (status.Count * 2));
            Numero = numero;
            Tipo = 6;
            Codigo = 8;
            // Convert.ToByte throws OverflowException for more than 255 entries, so the count
            // always fits its single byte.
            quantidadeStatus = Convert.ToByte(status.Count);
            // Entries are copied into new objects, so later changes to the caller's objects do not
            // alter this packet.
            for (int i = 0; i < status.Count; i++)
            {
                StatusSaidaDigital ss = new StatusSaidaDigital();
                ss.Dispositivo = status[i].Dispositivo;
                ss.Status = status[i].Status;
                listaStatus.Add(ss);
            }
            TamanhoCabecalho = BitConverter.GetBytes(Convert.ToUInt16(9));

            tamanhoPacote = 9 + tamanho;

            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        public override bool ValidarMensagem(Byte[] array)
        {
            int arrayLength = LerArrayBytesNumeros(array, 0, 4);
            if (arrayLength == array.Length)
                return true;

            return false;
        }

        public override IEnumerator GetEnumerator()
        {
            // Cloning before reversing keeps Tamanho in host order, so enumeration can run again
            // and Escrever still sees the original bytes.
            byte[] tamanhoInvertido = (byte[])Tamanho.Clone();
            Array.Reverse(tamanhoInvertido);
            for (int posicao = 0; posicao < tamanhoInvertido.Length; posicao++)
                yield return tamanhoInvertido[posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;
            byte[] cabecalhoInvertido = (byte[])TamanhoCabecalho.Clone();
            Array.Reverse(cabecalhoInvertido);
            for (int posicao = 0; posicao < cabecalhoInvertido.Length; posicao++)
                yield return cabecalhoInvertido[posicao];

            yield return quantidadeStatus;
            for (int posicao = 0; posicao < listaStatus.Count; posicao++)
            {
                yield return listaStatus[posicao].Dispositivo;
                yield return listaStatus[posicao].Status;
            }
         }

        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                // The buffer length comes from the constructor's size, which must match the count
                // byte plus two bytes per entry appended below.
                Byte[] retorno = new Byte[Convert.ToInt32(tamanhoPacote)];
                AcrescentarPacote(ref posicao, ref retorno, Tamanho);
                AcrescentarPacote(ref posicao, ref retorno, Numero);
                AcrescentarPacote(ref posicao, ref retorno, Tipo);
                AcrescentarPacote(ref posicao, ref retorno, Codigo);
                AcrescentarPacote(ref posicao, ref retorno, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref retorno, quantidadeStatus);

                for (int i = 0; i < listaStatus.Count; i++)
                {
                    AcrescentarPacote(ref posicao, ref retorno, listaStatus[i].Dispositivo);
                    AcrescentarPacote(ref posicao, ref retorno, listaStatus[i].Status);
                } 
                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception("R06_08_Digital_Input_Status -> " + ex.Message);
            }
        }
    }
}
