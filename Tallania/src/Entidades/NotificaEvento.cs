/*
 * Plain data holder for an event notification: device, date, a short GMT value, a byte online
 * indicator and a byte event type. It does not derive from TratamentoEntidade and has no parsing
 * constructor, so it is filled through its setters.
 */
using System;

namespace Tallania.Entidades
{
    public class NotificaEvento
    {
        private int dispositivo;
        private DateTime data;
        private short gmt;
        private byte online;
        private byte tipoEvento;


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

        public short Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        public byte Online
        {
            get { return online; }
            set { online = value; }
        }

        public byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }

    }
}
