/*
 * Event carrying a message number and a list of PropriedadesExtensiveis. The caller's list
 * reference is stored as given, so a null list stays null and later changes remain visible.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class AutenticadoSucesso : Evento
    {
        private List<PropriedadesExtensiveis> propriedades;

        public List<PropriedadesExtensiveis> Propriedades
        {
            get { return propriedades; }
            set { propriedades = value; }
        }
        

        public AutenticadoSucesso(Byte numero, List<PropriedadesExtensiveis> propriedades)
        {
            NumeroMensagem = numero;
            this.propriedades = propriedades;
        }
    }
}
