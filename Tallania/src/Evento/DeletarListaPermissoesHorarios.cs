/*
 * Event carrying a message number and one Int32 device id; Dispositivo stays settable after
 * construction.
 */
using System;

namespace Tallania.Evento
{
    public class DeletarListaPermissoesHorarios : Evento
    {
        private Int32 dispositivo;

        public DeletarListaPermissoesHorarios(Byte numero, Int32 dispositivo)
        {
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }

        public Int32 Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
    }
}
