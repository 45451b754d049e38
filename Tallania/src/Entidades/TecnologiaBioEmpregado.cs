using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class TecnologiaBioEmpregado : TratamentoEntidade
    {
        private Byte tecnologia;
        private Int16 nivelSeguranca;
        private List<Biometria> biometria = new List<Biometria>();

        public TecnologiaBioEmpregado()
        {

        }
        /// <summary>
        /// Método construtor que recebe um array de bytes recebido pelo SiopData, onde extrai e
        /// popula as variáveis dessa classe de acordo com o array recebido.
        /// Esse método é o utilizado quando se faz uma consulta no banco de dados do SiopData.
        /// </summary>
        /// <param name="array"> Array de bytes com os dados a serem populados</param>
        public TecnologiaBioEmpregado(ref Byte[] array)
        {
            // Each DeslocaArrayBytes call consumes bytes from the front of the array passed by
            // ref, so the field reads must stay in exactly this order.
            tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            // In this layout the security level is a single byte; the other constructor reads it
            // as two bytes.
            nivelSeguranca = Convert.ToInt16(DeslocaArrayBytes(ref array, 1)[0]);
            // A one-byte count, so at most 255 templates are read; each Biometria consumes its own
            // bytes from the array.
            Int32 quantidadeBiometria = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            for (int i = 0; i < quantidadeBiometria; i++)
            {
                biometria.Add(new Biometria(ref array));
                System.Threading.Thread.Sleep(1);
            }
           

        }

        /// <summary>
        /// Método construtor que recebe um array de bytes recebido pelo SiopData, onde extrai e
        /// popula as variáveis dessa classe de acordo com o array recebido.
        /// </summary>
        /// <param name="array"> Array de bytes com os dados a serem populados</param>
        public TecnologiaBioEmpregado(ref Byte[] array, Boolean doisBytesNivelSeguranca)
        {
            tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            // The two-byte security level variant must be chosen to match the sender, otherwise
            // every later offset shifts by one byte.
            nivelSeguranca = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2),0);
            Int32 quantidadeBiometria = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            for (int i = 0; i < quantidadeBiometria; i++)
            {
                biometria.Add(new Biometria(ref array));
            }

        }

        public Byte Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }

        public Int16 NivelSeguranca
        {
            get { return nivelSeguranca; }
            set { nivelSeguranca = value; }
        }

        public List<Biometria> Biometria
        {
            get { return biometria; }
            set { biometria = value; }
        }
    }
}
