/*
 * Event carrying a message number, a one-byte return code and a text description; nothing here
 * interprets the code.
 */
using System;

namespace Tallania.Evento
{
    public class Nack : Evento
    {
        private Byte retorno;
        private String descricao;

        public Byte Retorno
        {
            get { return retorno; }
            set { retorno = value; }
        }

        public String Descricao
        {
            get { return descricao; }
            set { descricao = value; }
        }

        public Nack(Byte numero, Byte retorno, String descricao)
        {
            NumeroMensagem = numero;
            this.retorno = retorno;
            this.descricao = descricao;
        }
    }
}
