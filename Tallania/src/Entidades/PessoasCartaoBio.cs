/*
 * Reads one person's card and biometric record from a byte stream. The record holds a 23-byte
 * person code decoded as text, then a 32-bit card count with one 64-bit card number per card, each
 * kept as its decimal string. Only when inserir is true does a one-byte count of
 * TecnologiaBioEmpregado entries follow.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class PessoasCartaoBio : TratamentoEntidade
    {
        private String codigoPessoa;

        private List<string> cartao = new List<string>();
        public List<string> Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        private List<TecnologiaBioEmpregado> listaTecnologiaBioEmpregado = new List<TecnologiaBioEmpregado>();
        public List<TecnologiaBioEmpregado> ListaTecnologiaBioEmpregado
        {
            get { return listaTecnologiaBioEmpregado; }
            set { listaTecnologiaBioEmpregado = value; }
        }

        public PessoasCartaoBio() { }

        public PessoasCartaoBio(ref Byte[] array, bool inserir)
        {
            codigoPessoa = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, 23));

            int qtdCracha = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            // Each card needs eight bytes, so 40 remaining bytes allow at most 5 cards; a negative
            // count is rejected as well.
            if (qtdCracha < 0 || qtdCracha > array.Length / 8)
                throw new ArgumentOutOfRangeException("array", "Quantidade de crachás inválida: " + qtdCracha);
            for (int i = 0; i < qtdCracha; i++)
            {
                cartao.Add(BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref array, 8), 0).ToString());
            }

            // When inserir is false no biometric section is read, and the bytes after the cards
            // are left in the array for the caller.
            if (inserir)
            {
                int qtdTecnologia = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
                for (int i = 0; i < qtdTecnologia; i++)
                {
                    listaTecnologiaBioEmpregado.Add(new TecnologiaBioEmpregado(ref array));
                }
            }
        }
    }
}
