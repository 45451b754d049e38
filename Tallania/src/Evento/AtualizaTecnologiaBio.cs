/*
 * Event carrying a message number in NumeroMensagem and one AtualizacaoTecnologiaBio. The
 * constructor stores both as given, and Tecnologia can be replaced afterwards.
 */
using System;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class AtualizaTecnologiaBio : Evento
    {
        AtualizacaoTecnologiaBio tecnologia;

        public AtualizacaoTecnologiaBio Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }

        public AtualizaTecnologiaBio(Byte numero, AtualizacaoTecnologiaBio tecnologia)
        {
            this.NumeroMensagem = numero;
            this.tecnologia = tecnologia;
        }
    }
}
