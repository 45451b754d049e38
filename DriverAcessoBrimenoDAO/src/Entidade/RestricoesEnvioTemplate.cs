/*
 * Plain data holder for a coded time window with Inicio and Final as TimeSpan values. Nothing here
 * enforces that Inicio comes before Final or limits either to a range.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class RestricoesEnvioTemplate
    {
        private int codigo;

        public int Codigo
        {
            get { return codigo; }
            set { codigo = value; }
        }
        #region Propriedades
        private TimeSpan inicio;

        public TimeSpan Inicio
        {
            get { return inicio; }
            set { inicio = value; }
        }

        private TimeSpan final;

        public TimeSpan Final
        {
            get { return final; }
            set { final = value; }
        }
        #endregion
    }
}
