/*
 * Parses one person with their biometric technology entries. It reads a fixed 23-byte code, a
 * one-byte count, and then that many TecnologiaBioEmpregado records, each reading its own bytes
 * from the same array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tallania.Entidades
{
    public class PessoasBio : TratamentoEntidade
    {
        private String codigoPessoa;

        private List<TecnologiaBioEmpregado> listaTecnologiaBioEmpregado = new List<TecnologiaBioEmpregado>();

        public PessoasBio(ref Byte[] array)
        {
            // Always exactly 23 bytes. A shorter code keeps its padding bytes as characters in the
            // string; zero bytes, for example, become '\0'.
            this.codigoPessoa = Encoding.Default.GetString(DeslocaArrayBytes(ref array, 23));

            // The count is a single byte, so a person holds 0 to 255 entries.
            Int32 quantidadeBioPessoa = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            for (int i = 0; i < quantidadeBioPessoa; i++)
            {
                listaTecnologiaBioEmpregado.Add(new TecnologiaBioEmpregado(ref array, true));
            }
        }

        public List<TecnologiaBioEmpregado> ListaTecnologiaBioEmpregado
        {
            get { return listaTecnologiaBioEmpregado; }
            set { listaTecnologiaBioEmpregado = value; }
        }
    }
}
