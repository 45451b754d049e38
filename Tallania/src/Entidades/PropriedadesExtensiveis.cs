/*
 * Reads an identifier and value pair. The identifier has a one-byte length prefix, up to 255
 * bytes, and the value a signed two-byte prefix, up to 32767 bytes. Both are decoded with the
 * platform default encoding.
 */
using System;
using System.Text;

namespace Tallania.Entidades
{
    public class PropriedadesExtensiveis : TratamentoEntidade
    {
        private String identificacao;
        private String valor;

        public PropriedadesExtensiveis(ref Byte[] array)
        {
            // Any exception is swallowed. A short or bad record yields an object whose unread
            // fields stay null, and the constructor still returns normally to the caller.
            try
            {
                Int32 qtdIdentificacao = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                this.identificacao = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, qtdIdentificacao));
                Int16 qtdValor = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
                this.valor = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, qtdValor));
            }
            catch (Exception)
            {        
            }
        }

        public String Identificacao
        {
            get { return identificacao; }
            set { identificacao = value; }
        }

        public String Valor
        {
            get { return valor; }
            set { valor = value; }
        }
    }
}
