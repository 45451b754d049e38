/*
 * Sends command 107 with a five-byte input configuration and chooses the ProximoEstado that
 * follows it under AguardarComando. The payload depends on EstatusLiberacao. A fixed block is sent
 * while waiting for a function, and the normal entry setup while waiting for a function access.
 * Otherwise the normal setup is sent, or a reduced block when automatic or template configuration
 * is pending. ProximoEstado starts as Polling, DesativarSinalizacaoSonora for Firmware.Linha 18,
 * or MensagemPadrao; function access and template work then override it.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class ConfigurarEntradas : AbstractEstados
    {
        private static ConfigurarEntradas config;

        /// <summary>
        /// The singleton shares this five-byte payload across all inners; each branch assigns a new
        /// array before sending.
        /// </summary>
        private byte[] dados = new byte[5];

        public static ConfigurarEntradas getInstance()
        {
            if (config == null)
            {
                config = new ConfigurarEntradas();
            }
            return config;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                //CONFIGURAR MEU ESTADO ATUAL E PROXIMO ESTADO ATUAL
                if (innerAtual.AcessoAtual.EstatusLiberacao == Estados.Enumeradores.FLiberaAcesso.TIMEOUT
                    || innerAtual.AcessoAtual.EstatusLiberacao == Estados.Enumeradores.FLiberaAcesso.AGUARDANDO_FUNCAO)
                {
                    // After a timeout or while waiting for a function, the inner returns to
                    // Polling instead of the standard message path.
                    innerAtual.ProximoEstado = Polling.getInstance();
                }
                else
                {
                    if (innerAtual.Firmware.Linha == 18)
                    {
                        innerAtual.ProximoEstado = DesativarSinalizacaoSonora.getInstance();
                    }
                    else
                    {
                        innerAtual.ProximoEstado = MensagemPadrao.getInstance();
                    }
                }
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                bool retorno = false;

                if (innerAtual.AcessoAtual.EstatusLiberacao == Estados.Enumeradores.FLiberaAcesso.AGUARDANDO_FUNCAO)
                {
                    dados = new byte[5] { 1, 0, 1, 10, 17 };

                    retorno = comunicacao.EnviarDados(innerAtual.IP, 107, dados);
                }
                else if (innerAtual.AcessoAtual.EstatusLiberacao == Estados.Enumeradores.FLiberaAcesso.AGUARDANDO_ACESSO_FUNCAO)
                {
                    // Overrides the ProximoEstado chosen above for this case.
                    innerAtual.ProximoEstado = AguardandoAcessoFuncao.getInstance();

                    retorno = FormasDeEntradaNormal(innerAtual, comunicacao);
                }
                else
                {
                    // The full setup goes out only when the mode is NORMAL or EMERGENCIA_NORMAL
                    // and no template task is pending; every other combination sends the reduced
                    // block.
                    if ((innerAtual.ConfigAutomaticas == Estados.Enumeradores.ConfigAutomaticas.NORMAL || innerAtual.ConfigAutomaticas == Estados.Enumeradores.ConfigAutomaticas.EMERGENCIA_NORMAL)
                         && innerAtual.ConfigAutomaticasTemplates == Estados.Enumeradores.ConfigRecebidas.NENHUM)
                    {
                        byte colector = Convert.ToByte(ConfiguraFormaEntrada(innerAtual, false));

                        // Byte order: card digit count, keypad flag as 1 or 0, colector, then 15
                        // and 17 when the keypad is on or 0 and 0 when it is off. For example, a
                        // keypad-on inner gets {QtdDigitosCartao, 1, colector, 15, 17}.
                        dados = new Byte[5] { innerAtual.Configuracao.QtdDigitosCartao, Convert.ToByte(innerAtual.tecladoHabilitado),
                                    colector, innerAtual.tecladoHabilitado == true ? (byte)15 : (byte)0, innerAtual.tecladoHabilitado == true ? (byte)17 : (byte)0 };

                        retorno = comunicacao.EnviarDados(innerAtual.IP, 107, dados);
                    }
                    else
                    {
                        dados = new Byte[5] { innerAtual.Configuracao.QtdDigitosCartao, (byte)0, (byte)0,
                                    (byte)0, (byte)1 };

                        retorno = comunicacao.EnviarDados(innerAtual.IP, 107, dados);
                        // Template routing runs after the send because it uses the send result to
                        // decide whether the pending template flag is cleared.
                        EstadoManutencaoTemplates(innerAtual, retorno);
                    }
                }

                ValidarRetorno(retorno, innerAtual, getInstance());
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Builds the same payload as the normal branch of Processar. It overwrites the shared
        /// dados field and returns the raw send result for Processar to validate.
        /// </summary>
        private bool FormasDeEntradaNormal(AbstractInner innerAtual, ComunicacaoInner comunicacao)
        {
            byte colector = Convert.ToByte(ConfiguraFormaEntrada(innerAtual, false));

            dados = new Byte[5] { innerAtual.Configuracao.QtdDigitosCartao, Convert.ToByte(innerAtual.tecladoHabilitado),
                        colector, innerAtual.tecladoHabilitado == true ? (byte)15 : (byte)0, innerAtual.tecladoHabilitado == true ? (byte)17 : (byte)0 };
            return comunicacao.EnviarDados(innerAtual.IP, 107, dados);
        }

        /// <summary>
        /// Routes pending template work. Collect and delete go to RequisicaoBio, and send goes to
        /// InserirTemplate; in these cases the flag is cleared after a successful send. Delete-all
        /// and listing go to RequisicaoBio but keep the flag, and any other value is reset to
        /// NENHUM.
        /// </summary>
        private void EstadoManutencaoTemplates(AbstractInner innerAtual, bool retorno)
        {
            switch (innerAtual.ConfigAutomaticasTemplates)
            {
                case Estados.Enumeradores.ConfigRecebidas.COLETA_TEMPLATES:
                case Estados.Enumeradores.ConfigRecebidas.EXCLUIR_TEMPLATES:
                    innerAtual.ProximoEstado = RequisicaoBio.getInstance();
                    LiberarEstadoTemplate(innerAtual, retorno);

                    break;
                case Estados.Enumeradores.ConfigRecebidas.ENVIAR_TEMPLATES:
                    innerAtual.ProximoEstado = InserirTemplate.getInstance();
                    LiberarEstadoTemplate(innerAtual, retorno);
                    break;

                case Estados.Enumeradores.ConfigRecebidas.EXCLUIR_TODOS_TEMPLATES:
                case Estados.Enumeradores.ConfigRecebidas.LISTANDO_TEMPLATES:
                    innerAtual.ProximoEstado = RequisicaoBio.getInstance();
                    break;
                default:
                    innerAtual.ConfigAutomaticasTemplates = Estados.Enumeradores.ConfigRecebidas.NENHUM;
                    break;
            }
        }

        /// <summary>
        /// The flag is cleared only on a successful send, so after a failed send the template task
        /// stays pending for the next configuration pass.
        /// </summary>
        private static void LiberarEstadoTemplate(AbstractInner innerAtual, bool retorno)
        {
            if (retorno)
            {
                innerAtual.ConfigAutomaticasTemplates = Estados.Enumeradores.ConfigRecebidas.NENHUM;
            }
        }
    }
}
