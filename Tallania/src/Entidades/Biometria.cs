/*
 * Holds a biometric template, which the array constructor reads as a 2-byte Int16 length followed
 * by that many bytes.
 */
namespace Tallania.Entidades
{
    public class Biometria : TratamentoEntidade
    {
        private byte[] template;

        public byte[] Template
        {
            get { return template; }
            set { template = value; }
        }

        public Biometria()
        {
            
        }

        public Biometria(ref byte[] array)
        {
            int tamanho_template = System.Convert.ToInt32(System.BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));

            // A length of 0 or less, including any value above 32767 that reads as a negative
            // Int16, leaves template null.
            if (tamanho_template > 0)
            {
                template = DeslocaArrayBytes(ref array, tamanho_template);
            }

        }

        



    }
}
