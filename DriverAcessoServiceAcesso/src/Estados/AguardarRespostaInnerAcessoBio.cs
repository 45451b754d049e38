/*
 * On each pass this state hands the biometric response to the device's EstadoBio through
 * TratarRespostaBilhete, unless VerificaTempoEnvioPingOnline returns true, in which case the pass
 * does nothing more.
 */
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardarRespostaInnerAcessoBio : AbstractEstados
    {
        private static AguardarRespostaInnerAcessoBio aguardar;

        /// <summary>
        /// One shared instance is created on the first call and returned to every device.
        /// </summary>
        public static AguardarRespostaInnerAcessoBio getInstance()
        {
            if (aguardar == null)
            {
                aguardar = new AguardarRespostaInnerAcessoBio();
            }
            return aguardar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            if (!VerificaTempoEnvioPingOnline(innerAtual))
            {
                innerAtual.EstadoBio.TratarRespostaBilhete(innerAtual);
            }
        }
    }
}
