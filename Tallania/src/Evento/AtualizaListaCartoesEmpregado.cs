/*
 * Event reporting an updated employee card list. It carries the device, whether earlier cards are
 * overwritten, the affected employees, and the originating message number.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class AtualizaListaCartoesEmpregado : Evento
    {
        #region ATRIBUTOS
        int dispositivo;
        bool sobreescreve;
        List<Empregado> listaEmpregado;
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

        /// <summary>
        /// Se deve sobreescrever o cartao anterior
        /// </summary>
        public bool Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }

        /// <summary>
        /// Lista de Empregados que foram atualizados
        /// </summary>
        public List<Empregado> ListaEmpregado
        {
            get { return listaEmpregado; }
            set { listaEmpregado = value; }
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// The atualiza argument is stored as Sobreescreve. The list is kept by reference, so later
        /// changes the caller makes to it show through ListaEmpregado.
        /// </summary>
        public AtualizaListaCartoesEmpregado(Byte numero, Boolean atualiza, int dispositivo, List<Empregado> empregado)
            : base()
        {
            this.NumeroMensagem = numero;
            this.sobreescreve = atualiza;
            this.dispositivo = dispositivo;
            this.listaEmpregado = empregado;
        }
        #endregion
    }
}
