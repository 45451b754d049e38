/*
 * Holds a person type and a direction as text. ValidaDirecao rebuilds a three-entry table on each
 * call and maps 0, 1 and 2 to entry, exit and both, throwing KeyNotFoundException for any other
 * code. This numbering differs from Constantes.Direcao, where 0 is AmbosSentidos.
 */
using System;
using System.Collections.Generic;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class TipoPessoaAutorizada
    {
        public String Tipo
        {
            get;
            set;
        }

        public String Direção
        {
            get;
            set;
        }

        public String ValidaDirecao(Int32 direcao)
        {
            Dictionary<Int32, String> direcoes = DicionarioDirecao();
            return direcoes[direcao];
        }

        private Dictionary<Int32, String> DicionarioDirecao()
        {
            Dictionary<Int32, String> direcoes = new Dictionary<Int32, String>();
            direcoes.Add(0, "Entrada");
            direcoes.Add(1, "Saída");
            direcoes.Add(2, "Ambos Sentidos");

            return direcoes;
        }
    }
}
