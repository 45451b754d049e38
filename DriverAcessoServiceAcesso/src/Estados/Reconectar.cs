/*
 * State-machine step for a device that has dropped off. Processar first marks the device offline
 * once, then polls its status only after more than Utils.TEMPO_TENTAR_RECONECTAR seconds have
 * passed. A reply resets the send-attempt counter and leaves the device in AguardarComando with
 * SolicitaDataHora and SolicitarFirmware queued. No reply puts the device back into this singleton
 * state, so the next cycle tries again. Exceptions are logged per device and not rethrown.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class Reconectar : AbstractEstados
    {
        #region singleton
        private static Reconectar reconectar;
        public static Reconectar getInstance()
        {
            if (reconectar == null)
            {
                reconectar = new Reconectar();
            }
            return reconectar;
        }
        #endregion

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try {

                ValidarConexao(innerAtual);

                // Math.Abs makes a clock moved backwards also count as elapsed. The timer is reset
                // before polling, so the next attempt waits a full interval whether or not the
                // poll succeeds.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaReconectar).TotalSeconds) > Utils.TEMPO_TENTAR_RECONECTAR)
                {
                    innerAtual.ProximoEstado = SolicitaDataHora.getInstance();
                    innerAtual.EstadoSubsequente = SolicitarFirmware.getInstance();
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    innerAtual.AguardaReconectar = DateTime.Now;

                    //Verifica se o équipamento está conectado, antes de alterar o estado, que realizará alterações na base de dados
                    bool retorno = comunicacao.ReceberDados(innerAtual.IP, (int)ComandosInner.SolicitarStatus, 6);

                    if (retorno)//Se receber resposta do équipamento, significa que o équipamento está online
                    {
                        innerAtual.TentativasEnvioComando = 0;
                    }
                    else
                    {
                        innerAtual.EstadoAtual = getInstance();
                    }

                }
            }
            catch(Exception ex)
            {
                
                    Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message+ex.StackTrace);
                
            }
        }

        /// <summary>
        /// Runs on every call but acts only while Conectado is true. Clearing the flag at the end
        /// makes the notification, log entry, status update, OffLine event and template-state reset
        /// happen once per disconnection.
        /// </summary>
        private static void ValidarConexao(AbstractInner innerAtual)
        {
            if (innerAtual.Conectado)
            {
                ((AcessoBanco)NotificacaoDAO.getInstance()).Adicionar(new Notificacao(innerAtual.Dispositivo, "Dispositivo OffLine no estado " + innerAtual.EstadoAtual.ToString()));
                Log.GetInstance().GravarLogInner(innerAtual, "Dispositivo OffLine. - Estado " + innerAtual.EstadoAtual.ToString(), false);
                DispositivoDao.getInstance().AtualizarStatus(innerAtual.Dispositivo, false);
                Senior.getInstance().NotificarEvento(innerAtual, (int)Enumeradores.EventosFuncionamento.OffLine);
                innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.NENHUM;
                innerAtual.Conectado = false;
            }
        }

    }
}
