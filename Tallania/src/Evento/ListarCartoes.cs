using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    /// <summary>
    /// Evento que será passado para o EnviaQueue, para este gerar a mensagem e enviar ao servidor
    /// </summary>
    public class ListarCartoes : Evento
    {
        /// <summary>
        /// Todos os cartões cadastrados no sistema
        /// </summary>
        List<Cartao> cartoes;

        /// <summary>
        /// Dispositivo
        /// </summary>
        int dispositivo;

        /// <summary>
        /// Tipo
        /// </summary>
        int tipo;

        /// <summary>
        /// 0 = Não sobreescreve , 1 = Sobreescreve 
        /// </summary>
        int sobreescreve;

        #region Propriedades

        public List<Cartao> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public int Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        public int Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }



        #endregion Propriedades
        /// <summary>
        /// Método Construtor.
        /// </summary>
        /// <param name="numero">Número da mensagem</param>
        /// <param name="cartoes">Cartões a serem enviados</param>
        /// <param name="dispositivo">Código do dispositivo</param>
        /// <param name="tipo">Tipo da lista</param>
        /// <param name="sobreescreve">0 = Não sobreescreve , 1 = Sobreescreve</param>
        public ListarCartoes(Byte numero, List<Cartao> cartoes, int dispositivo, int tipo, int sobreescreve)
        {
            // The card list is kept by reference and not copied.
            this.NumeroMensagem = numero;
            this.cartoes = cartoes;
            this.dispositivo = dispositivo;
            this.tipo = tipo;
            // Kept as an int flag: 0 leaves the cards already on the terminal, 1 replaces them.
            this.sobreescreve = sobreescreve;
        }
    }
}
