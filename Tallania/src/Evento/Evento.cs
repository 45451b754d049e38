/*
 * Base for the event argument classes, holding the message number each subclass constructor sets.
 */
using System;

namespace Tallania.Evento
{
    public abstract class Evento : EventArgs
    {
        private byte numeroMensagem;

        public byte NumeroMensagem
        {
            get { return numeroMensagem; }
            set { numeroMensagem = value; }
        }

    }



}
