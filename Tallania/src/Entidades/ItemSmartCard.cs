/*
 * Pairs an integer identifier with a text field, stored without any checks.
 */
using System;

namespace Tallania.Entidades
{
    public class ItemSmartCard
    {
        int identificador;
        String campo;

        public int Identificador
        {
            get { return identificador; }
            set { identificador = value; }
        }

        public String Campo
        {
            get { return campo; }
            set { campo = value; }
        }
    }
}
