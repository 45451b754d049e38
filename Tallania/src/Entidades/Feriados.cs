/*
 * Holds a single date; Data stays DateTime.MinValue until it is set.
 */
using System;

namespace Tallania.Entidades
{
    public class Feriados
    {
        public DateTime Data { get; set; }

        public Feriados()
        {
        }
    }
}
