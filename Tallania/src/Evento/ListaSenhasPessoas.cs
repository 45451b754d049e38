/*
 * Event data carrying the message number, a list of Senhas, a dispositivo number and a
 * Sobreescreve flag, all set by the constructor.
 */
using System.Collections.Generic;
using Tallania.DriverCliente.Recepcao;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class ListaSenhasPessoas : Evento
    {
        private List<Senhas> senhas;

        public List<Senhas> Senhas
        {
            get { return senhas; }
            set { senhas = value; }
        }

        private bool sobreescreve;

        public bool Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }

        private int dispositivo;

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        /// <summary>
        /// The list is stored by reference, so changes the caller makes to it afterwards are
        /// visible here, and a null argument stays null.
        /// </summary>
        public ListaSenhasPessoas(byte numero, List<Senhas> senhas, int dispositivo, bool sobreescreve)
        {
            NumeroMensagem = numero;
            this.senhas = senhas;
            this.dispositivo = dispositivo;
            this.sobreescreve = sobreescreve;
        }
    }
}
