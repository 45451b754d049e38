/*
 * State that sends TecladoAutorizar to the device with a fixed five-byte keypad configuration.
 * Before sending, it makes AguardarComando the current state and AguardaDefinicaoTeclado the next
 * one. The send result goes to ValidarRetorno together with this state. Any exception is logged
 * and moves the device to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System.Windows.Forms;

namespace DriverAcessoService.Acesso.Estados
{
    public class ConfigurarEntradasTeclado : AbstractEstados
    {
        static ConfigurarEntradasTeclado config;

        public static ConfigurarEntradasTeclado getInstance()
        {
            if (config == null)
            {
                config = new ConfigurarEntradasTeclado();
            }
            return config;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.ProximoEstado = AguardaDefinicaoTeclado.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                //Qtd bytes (1 byte) + byteconf1(1 byte) + byteconf2(1 byte) + byteEntrada1(1 byte) + byteEntrada2(1 byte)
                byte[] bytesEnvio = new byte[] { 0x01, 0x02, 0x01, 0x05, 0x11 };

                // The fixed payload starts with its own length byte, as the comment above lays
                // out, and 0x00 is passed as a separate final argument.
                bool retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)HttpInner.Comando.TecladoAutorizar, bytesEnvio, 0x00);
                ValidarRetorno(retorno, innerAtual, this);
            }
            catch (System.Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
