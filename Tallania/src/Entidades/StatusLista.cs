/*
 * Holds a device list's status: device, record count, bytes used, bytes available and last update
 * time. R05_00RespostaStatusLista sends the four int values as 4 bytes each and converts the date
 * separately.
 */
using System;

namespace Tallania.Entidades
{
    public class StatusLista
    {
        int dispositivo;
        int registros;
        int qtdbytes;
        int bytesDisponivel;
        DateTime atualizado;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public int Registros
        {
            get { return registros; }
            set { registros = value; }
        }

        public int Qtdbytes
        {
            get { return qtdbytes; }
            set { qtdbytes = value; }
        }

        public int BytesDisponivel
        {
            get { return bytesDisponivel; }
            set { bytesDisponivel = value; }
        }

        public DateTime Atualizado
        {
            get { return atualizado; }
            set { atualizado = value; }
        }
    }
}
