using System;
using System.IO;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Sends the TLM file (setting INNER_TLM, the .cfg chosen in the monitor) that sets up the
    /// smart-card reader, then the card key (EstadoEnviarChave). Without a file the key goes at once.
    /// </summary>
    public class EnviarTLM : AbstractEstados
    {
        private static EnviarTLM enviar;

        public static EnviarTLM getInstance()
        {
            if (enviar == null)
            {
                enviar = new EnviarTLM();
            }
            return enviar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                string caminho = Registro.getInstance().CaminhoTLM;
                if (caminho != null && caminho != "" && File.Exists(caminho))
                {
                    innerAtual.ProximoEstado = EstadoEnviarChave.getInstance();
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, Enumeradores.CMD_ENVIAR_Arquivo_TLM, File.ReadAllBytes(caminho), 0), innerAtual, this);
                }
                else
                {
                    Log.GetInstance().GravarLogInner(innerAtual, "Arquivo TLM não encontrado: " + caminho, false);
                    innerAtual.EstadoAtual = EstadoEnviarChave.getInstance();
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
