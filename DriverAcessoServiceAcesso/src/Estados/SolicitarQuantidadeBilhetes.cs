/*
 * State that asks the device for its ticket count with a 2-byte Condensada3 read. It then waits in
 * AguardarComando with TratarQuantidadeBilhetes as the next state. The send result goes to
 * ValidarRetorno.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class SolicitarQuantidadeBilhetes : AbstractEstados
    {
        static SolicitarQuantidadeBilhetes solicita;

        public static SolicitarQuantidadeBilhetes getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitarQuantidadeBilhetes();
            }
            return solicita;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.ProximoEstado = TratarQuantidadeBilhetes.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                bool retorno = comunicacao.ReceberDados(innerAtual.IP, (byte)HttpInner.Comando.Condensada3, 2);
                ValidarRetorno(retorno, innerAtual, this);
            }
            catch (System.Exception ex)
            {
                // Reconectar is set before logging, so the device has already left AguardarComando
                // even if logging throws.
                innerAtual.EstadoAtual = Reconectar.getInstance();
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
            }
        }
    }
}
