/*
 * Event data carrying the message number plus three lists, of TecnologiaBioDispositivo,
 * DispositivoGerenciador and Acionamento entries, all handed in through the constructor.
 */
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class InserirDispositivo : Evento
    {
        private List<Acionamento> listaAcionamentos;

        public List<Acionamento> ListaAcionamentos
        {
            get { return listaAcionamentos; }
            set { listaAcionamentos = value; }
        }
        private List<DispositivoGerenciador> listadispositivos;

        public List<DispositivoGerenciador> ListaDispositivos
        {
            get { return listadispositivos; }
            set { listadispositivos = value; }
        }

        private List<TecnologiaBioDispositivo> listaTecnologias;

        public List<TecnologiaBioDispositivo> ListaTecnologias
        {
            get { return listaTecnologias; }
            set { listaTecnologias = value; }
        }

        /// <summary>
        /// The lists are stored by reference and not copied, so later changes by the caller show
        /// through these properties, and a null argument is stored as null.
        /// </summary>
        public InserirDispositivo(byte numero, List<TecnologiaBioDispositivo> tecnologias, List<DispositivoGerenciador> dispositivos, List<Acionamento> listaAcionamento)
        {
            NumeroMensagem = numero;
            this.listadispositivos = dispositivos;
            this.listaTecnologias = tecnologias;
            ListaAcionamentos = listaAcionamento;
        }

    }
}
