/*
 * Holds a card and password pair as strings. The ref constructor reads 24 bytes: an 8-byte card
 * number and a 16-byte password.
 */
using System;

namespace Tallania.Entidades
{
    public class Senhas : TratamentoEntidade
    {
        private String cartao;
        private String senha;

        public Senhas()
        {
        }

        public Senhas(ref Byte[] array)
        {
            // The card is an Int64 written as a decimal string, for example 123456 gives "123456",
            // and a negative value keeps its minus sign.
            this.cartao = BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0).ToString();
            // The 16 raw bytes become uppercase hex with the dashes removed, always 32 characters.
            this.senha = BitConverter.ToString(this.DeslocaArrayBytes(ref array, 16)).Replace("-", "");
        }

        public String Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public String Senha
        {
            get { return senha; }
            set { senha = value; }
        }
    }
}
