/*
 * Event pairing a message number with one ItemColetaEventos, which is stored by reference as
 * passed in.
 */
using System;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class ColetaEventos : Evento
    {
        private ItemColetaEventos item;

        public ItemColetaEventos Item
        {
            get { return item; }
            set { item = value; }
        }
        

        public ColetaEventos(Byte numero, ItemColetaEventos item)
        {
            NumeroMensagem = numero;
            this.item = item;
        }


    }
}
