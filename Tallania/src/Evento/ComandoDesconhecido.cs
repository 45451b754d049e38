/*
 * Event raised for a command that was not recognised, keeping its raw bytes and the message
 * number.
 */
using System;

namespace Tallania.Evento
{
    public class ComandoDesconhecido : Evento
    {
        #region ATRIBUTOS
        Byte[] comando;
        #endregion

        #region PROPRIEDADES
        /// <summary>
        /// Comando Desconhecido Recebido
        /// </summary>
        public Byte[] Comando
        {
            get { return comando; }
            set { comando = value; }
        }
        #endregion

        #region CONSTRUTORES
        public ComandoDesconhecido(Byte numero, Byte[] comando)
            : base()
        {
            // The array reference is stored as passed, without copying.
            this.comando = comando;
            this.NumeroMensagem = numero;
        }

        #endregion
    }

}
