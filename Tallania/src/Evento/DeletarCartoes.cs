/*
 * Event carrying a list of cards to delete on a device, tagged with a message number.
 */
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class DeletarCartoes : Evento
    {
        #region ATRIBUTOS
        private int dispositivo;
        private List<Cartao> cartoes;
        #endregion

        #region PROPRIEDADES

        /// <summary>
        /// Tipo do dispositivo que foi atualizado a lista
        /// </summary>
        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public List<Cartao> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }
        #endregion

        #region CONSTRUTORES

        /// <summary>
        /// Here cartoes comes before dispositivo. Both are stored as passed, so the caller's list
        /// is shared rather than copied.
        /// </summary>
        public DeletarCartoes(byte numero, List<Cartao> cartoes, int dispositivo)
            : base()
        {
            NumeroMensagem = numero;
            this.cartoes = cartoes;
            this.dispositivo = dispositivo;
        }
        #endregion
    }
}
