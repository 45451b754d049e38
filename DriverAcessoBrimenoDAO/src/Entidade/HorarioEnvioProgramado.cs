/*
 * Data holder for a coded time of day kept as a TimeSpan, plus an Enviado flag that this class
 * never sets itself.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class HorarioEnvioProgramado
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
        public bool Enviado { get; set; }
    }
}
