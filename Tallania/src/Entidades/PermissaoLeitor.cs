/*
 * Parses a reader's permission block from a byte array. It reads a 4-byte device id, a 2-byte
 * count, then that many Permissao records. Each step consumes its bytes through the same array
 * passed by ref, so the caller's array is left past the block.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class PermissaoLeitor : TratamentoEntidade
    {
        List<Permissao> listaPermissoes = new List<Permissao>(); 
        public PermissaoLeitor(ref Byte[] array)
        {
            DeviceIdLeitor = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            // The count is signed 16-bit, so a value of zero or below leaves the list empty.
            Int16 qtdPermissoes = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            for (int i = 0; i < qtdPermissoes; i++)
            {
                listaPermissoes.Add(new Permissao(ref array));
            }
            
        }
        /// <summary>
        /// Device Id do Leitor em que as permissões serão verificadas
        /// </summary>
        public int DeviceIdLeitor
        {
            set;
            get;
        }

        public List<Permissao> ListaPermissoes
        {
            get { return listaPermissoes; }
            set { listaPermissoes = value; }
        }
    }
}
