/*
 * Polls the outcome of an access request for one inner and turns AcessoAtual.EstatusLiberacao into
 * the next state. No status is examined in a cycle where VerificaTempoEnvioPingOnline returns
 * true. Granted statuses go through VerificaSolicitacaoSenha, which picks LiberarAcesso or a
 * keypad password prompt. Denials start a long or short beep with a denial state set as
 * EstadoSubsequente. TIMEOUT shows an authorizer-wait message, and TEMPO_ESGOTADO_AUTORIZADOR
 * shows a timeout message. Any other status waits until Registro TempoResposta seconds have passed
 * since AguardaRespostaSenior, then shows a retry message and marks the access TIMEOUT.
 */
using System;
using System.Threading;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardaLiberacao : AbstractEstados
    {
        private static AguardaLiberacao aguarda;

        private byte cmd = 104;
        /// <summary>
        /// The singleton shares cmd, dados and retorno across all inners; they hold only the latest
        /// payload and send result.
        /// </summary>
        private byte[] dados = null;
        private bool retorno = false;

        public static AguardaLiberacao getInstance()
        {
            if (aguarda == null)
            {
                aguarda = new AguardaLiberacao();
            }
            return aguarda;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // A true result means a ping cycle ran instead, so the status is examined on a
                // later call.
                if (VerificaTempoEnvioPingOnline(innerAtual) == false)
                {
                    switch (innerAtual.AcessoAtual.EstatusLiberacao)
                    {
                        case Estados.Enumeradores.FLiberaAcesso.ACESSO_LIBERADO:
                        // ACESSO_LIBERADO and AGUARDAR_SENHA share the password decision with the
                        // authorizer-release case below.
                        case Estados.Enumeradores.FLiberaAcesso.AGUARDAR_SENHA:
                            VerificaSolicitacaoSenha(innerAtual);
                            break;
                        case Estados.Enumeradores.FLiberaAcesso.TIMEOUT:
                            AguardandoAutorizador(innerAtual, ref comunicacao);
                            break;
                        case Estados.Enumeradores.FLiberaAcesso.ACESSO_LIBERADO_POR_AUTORIZADOR:
                            VerificaSolicitacaoSenha(innerAtual);
                            break;
                        case Estados.Enumeradores.FLiberaAcesso.ACESSO_NEGADO:
                            // A denial sets the beep as EstadoAtual and lets
                            // DefinirEstadoSubsequenteAcessoNegado choose EstadoSubsequente.
                            // Aguardando is cleared so no authorizer wait stays flagged.
                            innerAtual.EstadoAtual = BipLongo.getInstance();
                            DefinirEstadoSubsequenteAcessoNegado(innerAtual);
                            innerAtual.DependenteAutorizador.Aguardando = false;
                            break;
                        case Estados.Enumeradores.FLiberaAcesso.ACESSO_NEGADO_Com_Revista:
                            // The bip counter is reset before BipCurto starts. A 32-character
                            // message and the DesistenciaAcessoRevista return code are stored on
                            // the access.
                            innerAtual.CountBipsRevista = 0;
                            innerAtual.EstadoAtual = BipCurto.getInstance();
                            DefinirEstadoSubsequenteAcessoNegado(innerAtual);
                            innerAtual.DependenteAutorizador.Aguardando = false;
                            innerAtual.AcessoAtual.Mensagem = "****AGUARDE********A REVISTA****";
                            innerAtual.AcessoAtual.RetornoAcesso = Estados.Enumeradores.SubRetornoSenior.DesistenciaAcessoRevista;
                            break;
                        case Estados.Enumeradores.FLiberaAcesso.TEMPO_ESGOTADO_AUTORIZADOR:
                            TimeoutAutorizador(innerAtual, ref comunicacao);
                            // The status moves to AGUARDANDO_RESPOSTA, which has no case of its
                            // own, so a later pass through this state lands in the default branch
                            // instead of repeating the timeout message.
                            innerAtual.AcessoAtual.EstatusLiberacao = Estados.Enumeradores.FLiberaAcesso.AGUARDANDO_RESPOSTA;
                            break;

                        default:
                            // Example: with TempoResposta 10 and AguardaRespostaSenior set 12
                            // seconds ago, 12 > 10 sends the retry message; at 8 seconds this
                            // cycle does nothing.
                            if ((Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaRespostaSenior).TotalSeconds)
                                > Registro.getInstance().TempoResposta) || innerAtual.AcessoAtual.EstatusLiberacao == Estados.Enumeradores.FLiberaAcesso.TIMEOUT)
                            {
                                // BeginCriticalRegion and EndCriticalRegion only tell the runtime
                                // that a failure in between may affect other work; they do not
                                // lock anything.
                                Thread.BeginCriticalRegion();
                                innerAtual.ProximoEstado = AguardarTempoMensagem.getInstance();
                                innerAtual.EstadoAtual = AguardarComando.getInstance();

                                innerAtual.AguardaMensagem = DateTime.Now;
                                // A half-second display time is stored with AguardaMensagem for
                                // the AguardarTempoMensagem state set as ProximoEstado.
                                innerAtual.TempoMensagem = 0.5f;
                                dados = MontarMensagemPadrao("  SEM RESPOSTA  TENTE NOVAMENTE", false);

                                Acesso.Senior.getInstance().GravarTenteNovamente(innerAtual);

                                // TIMEOUT is set before the send, so if this state runs again for
                                // the inner it takes the TIMEOUT case and shows the
                                // authorizer-wait text.
                                innerAtual.AcessoAtual.EstatusLiberacao = Estados.Enumeradores.FLiberaAcesso.TIMEOUT;
                                retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);

                                if (ValidarRetorno(retorno, innerAtual, getInstance()))
                                {
                                    // The reply timer restarts only when the send validates; after
                                    // a failed send the old timestamp stays in place.
                                    innerAtual.AguardaRespostaSenior = DateTime.Now;
                                    Log.GetInstance().GravarLogInner(innerAtual, "Timeout de evento de Acesso.. " + innerAtual.MsgNumber, false);
                                }

                                Thread.EndCriticalRegion();
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                //se der erro causar reset no inner innerAtual.EstadoAtual
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }

        }

        /// <summary>
        /// Firmware VersaoAlta 4 or higher follows the denial with LigarLuzVermelha, and lower
        /// versions use MensagemAcessoNegado; for example, version 3 gets the message state.
        /// </summary>
        private static void DefinirEstadoSubsequenteAcessoNegado(AbstractInner innerAtual)
        {
            if (innerAtual.Firmware.VersaoAlta >= 4)
            {
                innerAtual.EstadoSubsequente = LigarLuzVermelha.getInstance();
            }
            else
            {
                innerAtual.EstadoSubsequente = MensagemAcessoNegado.getInstance();
            }
        }

        /// <summary>
        /// Chooses the state after a granted access from the inner's SolicitarSenha mode.
        /// NAO_SOLICITAR releases at once. The other two modes ask CartaoSenhaDao for this card's
        /// password on this device; when one is found it is stored on the access and
        /// SolicitaSenhaTeclado becomes current. Without a password, SEMPRE_SOLICITAR denies with
        /// NegadoSenhaInvalida and a display text, while SOLICITAR_SE_PREENCHIDA releases. Any
        /// other mode leaves EstadoAtual unchanged.
        /// </summary>
        private void VerificaSolicitacaoSenha(AbstractInner innerAtual)
        {
            String senha = "";
            switch (innerAtual.SolicitarSenha)
            {
                case Estados.Enumeradores.SolicitarSenha.NAO_SOLICITAR:
                    innerAtual.EstadoAtual = LiberarAcesso.getInstance();
                    break;
                case Estados.Enumeradores.SolicitarSenha.SEMPRE_SOLICITAR:
                    if (DriverAcessoBrimeno.DAO.DA.CartaoSenhaDao.getInstance().TemSenha(innerAtual.AcessoAtual.Cartao, innerAtual.Dispositivo, ref senha))
                    {
                        innerAtual.AcessoAtual.Senha = senha;
                        innerAtual.EstadoAtual = SolicitaSenhaTeclado.getInstance();
                    }
                    else
                    {
                        innerAtual.EstadoAtual = BipLongo.getInstance();
                        innerAtual.EstadoSubsequente = MensagemAcessoNegado.getInstance();
                        innerAtual.AcessoAtual.RetornoAcesso = Estados.Enumeradores.SubRetornoSenior.NegadoSenhaInvalida;
                        innerAtual.TratarMensagemDisplay((int)innerAtual.AcessoAtual.RetornoAcesso, "Acesso Negado!  CADASTRAR SENHA");
                        innerAtual.DependenteAutorizador.Aguardando = false;
                    }
                    break;
                case Estados.Enumeradores.SolicitarSenha.SOLICITAR_SE_PREENCHIDA:
                    if (DriverAcessoBrimeno.DAO.DA.CartaoSenhaDao.getInstance().TemSenha(innerAtual.AcessoAtual.Cartao, innerAtual.Dispositivo, ref senha))
                    {
                        innerAtual.AcessoAtual.Senha = senha;
                        innerAtual.EstadoAtual = SolicitaSenhaTeclado.getInstance();
                    }
                    else
                        innerAtual.EstadoAtual = LiberarAcesso.getInstance();

                    break;
            }
        }

        /// <summary>
        /// Sets AguardarComando with ConfigurarEntradas as ProximoEstado, then sends either the
        /// default authorizer-wait text or the access's own message, trimmed and cut to 32
        /// characters (a 40-character message keeps characters 0 to 31). A message of only spaces
        /// is not equal to "" and goes through the trim path.
        /// </summary>
        private void AguardandoAutorizador(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            bool retorno = false;
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();

            if (innerAtual.AcessoAtual.Mensagem == "")
            {
                dados = MontarMensagemPadrao(Utils.StringDisplay32("   Aguardando    Autorizador!"), false);
                retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
            }
            else
            {
                if (innerAtual.AcessoAtual.Mensagem.Trim().Length > 32)
                {
                    dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.AcessoAtual.Mensagem.Trim().Substring(0, 32)), false);
                    retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                }
                else
                {
                    dados = MontarMensagemPadrao(Utils.StringDisplay32(innerAtual.AcessoAtual.Mensagem.Trim()), false);
                    retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
                }
            }
            ValidarRetorno(retorno, innerAtual, this);
        }

        /// <summary>
        /// Used when the authorizer did not answer in time: sets BipLongo as ProximoEstado and
        /// AguardarTempoMensagem as EstadoSubsequente, with Utils.AGUARDA_MENSAGEM as display time.
        /// The denial code and the cleared Aguardando flag are set before the send result is
        /// validated.
        /// </summary>
        private void TimeoutAutorizador(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            innerAtual.ProximoEstado = BipLongo.getInstance();
            innerAtual.EstadoSubsequente = AguardarTempoMensagem.getInstance();
            innerAtual.TempoMensagem = Utils.AGUARDA_MENSAGEM;
            innerAtual.AguardaMensagem = DateTime.Now;
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            dados = MontarMensagemPadrao(Utils.StringDisplay32(" Tempo Esgotado    Autorizador"), false);
            retorno = comunicacao.EnviarDados(innerAtual.IP, cmd, dados);
            Log.GetInstance().GravarLogInner(innerAtual, "Access Validation Timeout.. ", false);
            innerAtual.DependenteAutorizador.Aguardando = false;
            innerAtual.AcessoAtual.RetornoAcesso = Estados.Enumeradores.SubRetornoSenior.NegadoAcompanhadoAutorizador;
            ValidarRetorno(retorno, innerAtual, this);

        }
    }
}
