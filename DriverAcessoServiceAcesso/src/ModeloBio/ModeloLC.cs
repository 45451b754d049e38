using System;

namespace DriverAcessoService.Acesso.ModeloBio
{
    /// <summary>
    /// LC reader (technology 8, model "SM25"): 498-byte templates go through unchanged and the
    /// card field is empty, like LFD. TratarTemplate strips the 4-byte header of received
    /// templates.
    /// </summary>
    public class ModeloLC : ModeloLFD
    {
        public override String Modelo()
        {
            return "LC SM25";
        }

        public override Int32 TamanhoTemplate()
        {
            return 498;
        }
    }
}
