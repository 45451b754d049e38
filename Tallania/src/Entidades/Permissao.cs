/*
 * Reads a permission code and its time bands: a 2-byte Int16 code, a 1-byte band count (0–255),
 * then that many 4-byte FaixaHoraria entries. Three bands take 2 + 1 + 12 = 15 bytes.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class Permissao : TratamentoEntidade
    {

		private int codigo;
		private List<FaixaHoraria> faixa;

		public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }

		public List<FaixaHoraria> Faixa
        {
            get { return faixa; }
            set { faixa = value; }
        }

		public Permissao(ref byte[] array)
		{
			// The list is created before reading, so a count of zero leaves an empty list rather
			// than null.
			faixa = new List<FaixaHoraria>();

            this.codigo                 = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
			
			int qtdPermissao            = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0].ToString());
			for (int i = 0; i < qtdPermissao; i++)
			{
				faixa.Add(new FaixaHoraria(ref array));
			}
            
		}
    }
}
