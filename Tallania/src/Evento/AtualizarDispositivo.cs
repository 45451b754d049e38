/*
 * Event carrying a message number and a list of DispositivoGerenciador. The constructor keeps the
 * caller's list reference, so later changes to that list show through ListaDispositivos.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class AtualizarDispositivo : Evento
    {
        private List<DispositivoGerenciador> listaDispositivos;

        public List<DispositivoGerenciador> ListaDispositivos
        {
            get { return listaDispositivos; }
            set { listaDispositivos = value; }
        }

        public AtualizarDispositivo(Byte numero, List<DispositivoGerenciador> dispositivos)
        {
            this.NumeroMensagem = numero;
            this.listaDispositivos = dispositivos;
        }
    }
}
