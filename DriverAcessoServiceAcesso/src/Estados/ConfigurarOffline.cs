/*
 * Sends the offline configuration, command 100 with Buffer100, when the device is disconnected or
 * VerificaTempoEnvioPingOnline returns false, then waits in AguardarComando. EnviarListaCartoes
 * comes next when a card list is loaded and a full list, a configuration list or a ready list is
 * due. Otherwise MensagemPadraoOffline follows, with the list-control flag set from whether the
 * database holds cards for this device.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class ConfigurarOffline:AbstractEstados
    {
        private static ConfigurarOffline config;
        public static ConfigurarOffline getInstance()
        {
            if (config == null)
            {
                config = new ConfigurarOffline();
            }
            return config;
        }

        public override void Processar(global::DriverAcessoService.Acesso.Entidades.AbstractInner innerAtual, ref Acesso.ComunicacaoInner comunicacao)
        {
            try
            {

                if (!innerAtual.Conectado || !VerificaTempoEnvioPingOnline(innerAtual))
                {
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    MontaConfiguracaoInner(innerAtual, global::DriverAcessoService.Acesso.Estados.Enumeradores.modoComunicacao.MODO_OFF_LINE);


                    // ProntoParaEnviarLista is called only when neither EnviarListaCompleta nor
                    // EnviarListaConfiguracao is set.
                    if (innerAtual.ListaCartoes != null && innerAtual.ListaCartoes.Count > 0 && (innerAtual.EnviarListaCompleta || innerAtual.EnviarListaConfiguracao ||
                        EnviarListaCartoes.getInstance().ProntoParaEnviarLista(innerAtual)))
                    {
                        innerAtual.ProximoEstado = EnviarListaCartoes.getInstance();
                        // The list send restarts at position 0, and EnviarListaCompleta is cleared
                        // below so a full send is not repeated on the next configuration.
                        innerAtual.PosicaoListaAcesso = 0;
                        innerAtual.Configuracao.ListaParaControleAcesso = 1;
                        MontarListaCartoesAcesso(innerAtual);
                        innerAtual.EnviarListaCompleta = false;
                    }
                    else
                    {
                        CartaoDao dao = new CartaoDao();
                        // Queries the stored cards on every pass through this branch; e.g. no
                        // cards for this device leaves ListaParaControleAcesso at 0.
                        if (dao.Listar(innerAtual.Numero).Count > 0)
                        {
                            innerAtual.Configuracao.ListaParaControleAcesso = 1;
                        }
                        else
                        {
                            innerAtual.Configuracao.ListaParaControleAcesso = 0;
                        }

                        innerAtual.ProximoEstado = MensagemPadraoOffline.getInstance();
                        innerAtual.EventoLiberaAcesso = false;
                    }


                    ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, 100, innerAtual.Configuracao.Buffer100, 0),innerAtual,getInstance());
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
