/*
 * Holds one card's number, technology and type together with the reader codes and biometric
 * technology entries linked to it, as plain get/set properties with no checks.
 */
using System.Collections.Generic;
using Tallania.LOG;

namespace Tallania.Entidades
{
    public class Cartao
    {
        #region Atributos
        private string numeroCartao;
        private int tecnologia;
        private int tipoCartao;

        /// <summary>
        /// Starts as an empty list, so a new card reports zero reader codes rather than null.
        /// </summary>
        private List<int> listaCodigoLeitor = new List<int>();
        /// <summary>
        /// Has no initializer and stays null until TecnologiaBio is set.
        /// </summary>
        List<TecnologiaBioDispositivo> tecnologiaBio;
        #endregion

        #region Propriedades
        /// <summary>
        /// The getter hands out the stored list itself, so callers that add to it change this card.
        /// </summary>
        public List<int> ListaCodigoLeitor
        {
            get
            {
                return listaCodigoLeitor;
            }
            set
            {
                listaCodigoLeitor = value;
            }
        }
        public string NumeroCartao
        {
            get
            {
                return numeroCartao;
            }
            set
            {
                numeroCartao = value;
            }
        }
        public int Tecnologia
        {
            get
            {
                return tecnologia;
            }
            set
            {
                tecnologia = value;
            }
        }
        public int TipoCartao
        {
            get
            {
                return tipoCartao;
            }
            set
            {
                tipoCartao = value;
            }
        }
        public List<TecnologiaBioDispositivo> TecnologiaBio
        {
            get
            {
                return tecnologiaBio;
            }
            set
            {
                tecnologiaBio = value;
            }
        }
        #endregion
    }
}
