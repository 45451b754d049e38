/*
 * Data holder pairing a device number with a date.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class Feriado
    {
        public int Dispositivo { get; set; }
        public DateTime Data { get; set; }
    }
}
