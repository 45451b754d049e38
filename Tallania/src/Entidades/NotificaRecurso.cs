/*
 * Plain data holder for a resource notification: device id, date, a signed 16-bit GMT value, and
 * one-byte online, percentage and resource type values. Each has a get/set property with no
 * checks.
 */
using System;





namespace Tallania.Entidades

{
    public class NotificaRecurso

    {

        private int dispositivo;

        private DateTime data;

        private Int16 gmt;

        private byte online;

        /// <summary>
        /// A byte allows 0 to 255; nothing here limits it to 100.
        /// </summary>
        private byte porcentagem;

        private byte tipoRecurso;



        public int Dispositivo

        {

            get { return dispositivo; }

            set { dispositivo = value; }

        }



        public DateTime Data

        {

            get { return data; }

            set { data = value; }

        }



        public Int16 Gmt

        {

            get { return gmt; }

            set { gmt = value; }

        }



        public byte Online

        {

            get { return online; }

            set { online = value; }

        }



        public byte Porcentagem

        {

            get { return porcentagem; }

            set { porcentagem = value; }

        }



        public byte TipoRecurso

        {

            get { return tipoRecurso; }

            set { tipoRecurso = value; }

        }



    }

}
