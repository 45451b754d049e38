/*
 * Plain data holder for an access request: reader, date, a short GMT value, a byte holiday
 * indicator, a long card number and a person string. It does not derive from TratamentoEntidade
 * and its only constructor takes no arguments. Every value comes through the setters, and pessoa
 * stays null until set.
 */
using System;

namespace Tallania.Entidades
{
    public class RequisicaoAcesso
    {
        private int leitor;
        private DateTime data;
        private short gmt;
        private byte feriado;
        private long cartao;
        private string pessoa;

        public int Leitor
        {
            get { return leitor; }
            set { leitor = value; }
        }
        
        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }

        public short Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public byte Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }

        public long Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public string Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }


        public RequisicaoAcesso()
        {

        }

        
    }
}
