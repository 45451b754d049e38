/*
 * Event carrying the holidays registered for a device, together with a message number.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class ListaFeriados : Evento
    {
        #region ATRIBUTOS
        List<Feriados> feriado;
        int dispositivo;
        #endregion

        #region PROPRIEDADES

        /// <summary>
        /// Quais feriados estao cadastrados
        /// </summary>
        public List<Feriados> Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }

        /// <summary>
        /// Qual o dispositivo de feriados
        /// </summary>
        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// The feriados list is stored by reference, so Feriado shares it with the caller.
        /// </summary>
        public ListaFeriados(Byte numero, List<Feriados> feriados, int dispositivo)
            : base()
        {
            NumeroMensagem = numero;
            feriado = feriados;
            this.dispositivo = dispositivo;
        }
        #endregion
    }
}
