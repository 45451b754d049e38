/*
 * Holds a company's identification strings. Each parsing constructor reads strings from a byte
 * array, each as a 1-byte length followed by that many bytes decoded with Encoding.Default. The
 * order is cnpj, cpf, cei, razaoSocial and local. The two-argument overload reads only the first
 * four and sets local to an empty string.
 */
using System.Text;

namespace Tallania.Entidades
{
    public class Empresa : TratamentoEntidade
    {
        private string cnpj;
        private string cpf;
        private string cei;
        private string razaoSocial;
        private string local;

        /// <summary>
        /// Empty instance, to be filled through the setters.
        /// </summary>
        public Empresa()
        {
        }

        public Empresa(ref byte[] array)
        {
            // The length prefix is one byte, so each string holds at most 255 bytes; "ABC" takes 1
            // + 3 = 4 bytes.
            int tamString = DeslocaArrayBytes(ref array, 1)[0];
            cnpj = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

            tamString = DeslocaArrayBytes(ref array, 1)[0];
            cpf = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

            tamString = DeslocaArrayBytes(ref array, 1)[0];
            cei = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

            tamString = DeslocaArrayBytes(ref array, 1)[0];
            razaoSocial = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

            tamString = DeslocaArrayBytes(ref array, 1)[0];
            local = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));


        }

         /// <summary>
         /// Used where the array carries no location: it consumes four length-prefixed strings and
         /// leaves the bytes after razaoSocial for the caller's next read.
         /// </summary>
         public Empresa(ref byte[] array, bool atualiza)
         {
             int tamString = DeslocaArrayBytes(ref array, 1)[0];            
             cnpj = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

             tamString = DeslocaArrayBytes(ref array, 1)[0];
             cpf = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

             tamString = DeslocaArrayBytes(ref array, 1)[0];
             cei = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));

             tamString = DeslocaArrayBytes(ref array, 1)[0];
             razaoSocial = System.Text.Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamString));            
             
             // Set to "" rather than left null, so Local is never null after this constructor.
             local = "";             
         }

        public string Cnpj
        {
            get { return cnpj; }
            set { cnpj = value; }
        }

        public string Cpf
        {
            get { return cpf; }
            set { cpf = value; }
        }

        public string Cei
        {
            get { return cei; }
            set { cei = value; }
        }

        public string RazaoSocial
        {
            get { return razaoSocial; }
            set { razaoSocial = value; }
        }

        public string Local
        {
            get { return local; }
            set { local = value; }
        }
    }
}
