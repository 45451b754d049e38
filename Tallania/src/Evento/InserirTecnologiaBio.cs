/*
 * Event carrying a message number and a TecnologiaBioDispositivo, which is kept in a private field
 * of this class.
 */
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class InserirTecnologiaBio : Evento
    {
        private TecnologiaBioDispositivo tecnologiaBio;
        
        public InserirTecnologiaBio(byte numero, TecnologiaBioDispositivo tecnologiaBio)
        {
            this.NumeroMensagem = numero;
            this.tecnologiaBio = tecnologiaBio;
        }

    }
    
    
}
