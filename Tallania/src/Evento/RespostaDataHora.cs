/*
 * Event pairing a message number with a date and time; both are set by the constructor, and Data
 * can be reassigned.
 */
using System;





namespace Tallania.Evento

{
    public class RespostaDataHora : Evento

    {

        private DateTime data;



        public DateTime Data

        {

            get { return data; }

            set { data = value; }

        }



        public RespostaDataHora(byte numero, DateTime data)

        {

            this.data = data;

            this.NumeroMensagem = numero;

        }

    }

}
