/*
 * Event carrying a company to remove from readers, together with the target devices and the
 * message number.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class DeleteEmpresa : Evento
    {
        #region ATRIBUTOS
        Empresa empresa;
        /// <summary>
        /// Unlike the single-device events, this one holds a list of device numbers.
        /// </summary>
        List<int> dispositivo;
        #endregion

        #region PROPRIEDADES
        /// <summary>
        /// Empresa Usada para Excluir do Leitor
        /// </summary>
        public Empresa Empresa
        {
            get { return empresa; }
            set { empresa = value; }
        }

        /// <summary>
        /// Dispositivo em que se aplica o Delete Empresa
        /// </summary>
        public List<int> Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Both the company and the device list are stored by reference and are not copied.
        /// </summary>
        public DeleteEmpresa(Byte numero, Empresa empresa, List<int> dispositivo)
            : base()
        {
            this.empresa = empresa;
            this.NumeroMensagem = numero;
            this.dispositivo = dispositivo;
        }
        #endregion
    }
}
