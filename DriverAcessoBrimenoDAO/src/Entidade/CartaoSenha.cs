/*
 * Holds a card number and a password string, together with a record code and a device code.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class CartaoSenha
    {
        public Int32 Codigo { get; set; }
        public Int32 CodigoDispositivo { get; set; }
        public String Cartao { get; set; }
        public String Senha { get; set; }
    }
}
