using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// FIM10 Light reader (model code 1): 400-byte templates on the board, 404 on the server side,
    /// 100 users and 8-digit cards, like FIM2.
    /// </summary>
    public class FIM10 : FIM2
    {
        public override string Modelo()
        {
            return "FIM10 Light";
        }
    }
}
