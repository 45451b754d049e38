/*
 * Carries a biometric request: the person text, the card number, a technology byte and the request
 * date. The properties are plain getters and setters with no validation.
 */
using System;

namespace Tallania.Entidades
{
    public class RequisicaoBio
    {

        private String pessoa;
        private Int64 cartao;
        private Byte tecnologiaBio;
        private DateTime data;

        public String Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public Int64 Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public Byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }

        public System.DateTime Data
        {
            get { return data; }
            set { data = value; }
        }
    }
}
