/*
 * Event carrying a message number and a list of Int32 device ids. The caller's list is stored as
 * given rather than copied.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Evento
{
    public class ExcluirDispositivo : Evento
    {
        private List<Int32> dispositivos;

        public List<Int32> Dispositivos
        {
            get { return dispositivos; }
            set { dispositivos = value; }
        }

        public ExcluirDispositivo(Byte numero, List<Int32> dispositivos)
        {
            this.dispositivos = dispositivos;
            this.NumeroMensagem = numero;
        }
    }
}
