/*
 * Gives device entities byte-level parsing over an array passed by ref that shrinks with each
 * read. TratamentoEntidade supplies the shift helpers. Dispositivo copies shared fields from a
 * header object, then reads a count byte followed by that many PropriedadesExtensiveis. Each
 * concrete device's TratarDispositivo reads its own fields from the same array. Because every read
 * consumes bytes from the front, the reads must follow the order of the fields in the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallania.Entidades;
using static Tallania.Utils;
using Tallania.DriverCliente.Recepcao;
using Tallania.LOG;

namespace Tallania.Entidades
{
    public abstract class TratamentoEntidade
    {
         /// <summary>
        /// Metodo que desloca em um array de bytes (este array foi recebido por parametro por referencia, ou seja esse array será alterado) em questão e retorna 
        /// um array interpretado inversamente.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="deslocamento"></param>
        /// <returns></returns>

        public byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
        {
            try
            {
                // Unlike the receiving-message version, a failure is logged and an empty array is
                // returned rather than rethrown, with the array left unshifted. The caller then
                // fails later, since indexing [0] or calling BitConverter.ToInt32 on the result
                // throws there.
                byte[] arrayRetorno = new byte[deslocamento];

                Buffer.BlockCopy(array, 0, arrayRetorno, 0, arrayRetorno.Length);

                Array.Reverse(arrayRetorno);


                byte[] auxiliar = new byte[array.Length - deslocamento];

                Buffer.BlockCopy(array, deslocamento, auxiliar, 0, array.Length - deslocamento);

                array = auxiliar;

                return arrayRetorno;
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);

                return new byte[0];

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
                // On failure this returns null, so a caller that indexes the result throws
                // NullReferenceException.
                byte[] arrayRetorno = new byte[deslocamento];

                Buffer.BlockCopy(array, 0, arrayRetorno, 0, arrayRetorno.Length);

                byte[] auxiliar = new byte[array.Length - deslocamento];

                Buffer.BlockCopy(array, deslocamento, auxiliar, 0, array.Length - deslocamento);

                array = auxiliar;

                return arrayRetorno;
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);

                return null;

            }

        }


    }

    public abstract class Dispositivo : TratamentoEntidade
    {

        /// <summary>
        /// Respecta o contrato ID UNICO DO DEVECI, caso um dispositivo espelho(visualiza dados de outro) o replica aqui.
        /// </summary>
        public int DeveciId { get; set; }
        public int CodigoGerenciador { get; set; }
        public string Descricao { get; set; }
        public CategoriaDispositivo Categoria { get; set; }
        /// <summary>
        /// Starts as an empty list so PreencherCabecalho can add to it directly. The public setter
        /// can replace it, and if null is assigned there, the next Add throws.
        /// </summary>
        private List<PropriedadesExtensiveis> propriedadesExtensiveis =new List<PropriedadesExtensiveis>(); 
        public List<PropriedadesExtensiveis> PropriedadesExtensiveis
        {
            get { return propriedadesExtensiveis; }
            set { propriedadesExtensiveis = value; }
        }

        public abstract void TratarDispositivo(ref byte[] array);

        /// <summary>
        /// Both overloads do the same work and differ only in the header type they copy from.
        /// </summary>
        public void PreencherCabecalho(R00_04ListaDispositivos cabecalho, ref byte[] array) 
        {
            DeveciId = cabecalho.Codigo;
            CodigoGerenciador = cabecalho.CodigoGerenciador;
            Descricao = cabecalho.Descricao;
            Categoria = cabecalho.Categoria;

            // One byte, so at most 255 properties, each built from the same array passed by ref.
            // Entries are appended without clearing, so a second call adds to those already
            // present.
            int qntPropriedades = DeslocaArrayBytesNumeros(ref array, 1)[0];

            for (int i = 0; i < qntPropriedades; i++)
            {
                PropriedadesExtensiveis.Add(new PropriedadesExtensiveis(ref array));
            }
        }

        public void PreencherCabecalho(M05_33AtualizaListaDispositivo cabecalho,ref byte[] array)
        {
            DeveciId = cabecalho.Codigo;
            CodigoGerenciador = cabecalho.CodigoGerenciador;
            Descricao = cabecalho.Descricao;
            Categoria = cabecalho.Categoria;

            // Same count-then-properties read as the other overload.
            int qntPropriedades = DeslocaArrayBytesNumeros(ref array, 1)[0];

            for (int i = 0; i < qntPropriedades; i++)
            {
                PropriedadesExtensiveis.Add(new PropriedadesExtensiveis(ref array));
            }
        }
    }



    public class DispositivoModuloControlador : Dispositivo
    {

        public int IdModulo {get; set; }
       
        public override void TratarDispositivo(ref byte[] array)
        {

            // Consumes exactly 4 bytes, reversed, as the module id.
            IdModulo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);

        }
    }

    public class DispositivoEntrada : Dispositivo
    {
        public int IdEntrada { get; set; }
        public byte ValorDefault { get; set; }
        public int Delay { get; set; }
        public override void TratarDispositivo(ref byte[] array)
        {

            // Consumes 9 bytes in total: a reversed 4-byte id, one raw byte and a reversed 4-byte
            // delay. For 00 00 00 05 01 00 00 03 E8 on a little-endian machine, IdEntrada is 5,
            // ValorDefault is 1 and Delay is 1000.
            IdEntrada = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);

            // A single byte reads the same with or without reversal. The raw shift returns null on
            // failure, so indexing [0] then throws.
            ValorDefault = DeslocaArrayBytes(ref array, 1)[0];

            Delay = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
        }
    }



}
