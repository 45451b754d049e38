/*
 * Holds a record code, a device code and a card number string.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class TemplateExclusao
    {
        public Int32 Codigo { get; set; }
        public Int32 Dispositivo { get; set; }
        public String Cartao { get; set; }
    }
}
