/*
 * Data holder linking a card value and a device number to a numeric code.
 */
namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class CartaoAcesso
    {

        public int Codigo { get; set; }
        public string cartao { get; set; }
        public int dispositivo { get; set; }
    }
}
