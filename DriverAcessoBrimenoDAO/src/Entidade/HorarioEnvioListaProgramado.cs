/*
 * Pairs an int code with a TimeSpan; both properties pass values straight to their fields, so
 * nothing limits the TimeSpan's range.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class HorarioEnvioListaProgramado
    {
        private int codigo;

        public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }
        private TimeSpan horario;

        public TimeSpan Horario
        {
            get { return horario; }
            set { horario = value; }
        }
    }
}
