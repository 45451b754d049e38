using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// FIM 6060 reader (model code 96): 404-byte templates, 5000 users and 10-digit cards, like
    /// FIM 5060.
    /// </summary>
    public class FIM6060 : FIM5060
    {
        public override string Modelo()
        {
            return "FIM 6060";
        }
    }
}
