using System;
using System.Linq;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Online idle state: keeps the ping going, starts the flow of the next change the server
    /// queued in EventoAtualizacoes and turns the next reading in Bilhetes into an access request
    /// (or into the function-key steps).
    /// </summary>
    public class Polling : AbstractEstados
    {
        private static Polling polling;
        private SolicitarAcesso solicita = new SolicitarAcesso();

        public static Polling getInstance()
        {
            if (polling == null)
            {
                polling = new Polling();
            }
            return polling;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // Nothing else runs on a pass that sends the ping; the ping comes back here.
                if (VerificaTempoEnvioPingOnline(innerAtual))
                {
                    return;
                }

                // Server changes go before readings, so a block or a new list applies to the next
                // card.
                if (innerAtual.EventoAtualizacoes.Count > 0)
                {
                    Enumeradores.AlteracoesSenior evento;
                    lock (innerAtual.EventoAtualizacoes)
                    {
                        evento = innerAtual.EventoAtualizacoes[0];
                        innerAtual.EventoAtualizacoes.RemoveAt(0);
                    }
                    IniciarAtualizacao(innerAtual, evento);
                }
                else if (innerAtual.Bilhetes.Count > 0)
                {
                    // ComunicacaoInner's reader thread adds readings under the same lock.
                    lock (innerAtual.Bilhetes)
                    {
                        TratarBilhete(innerAtual, comunicacao);
                    }
                }
                else if (innerAtual.AcessoAtual.EstatusLiberacao == Enumeradores.FLiberaAcesso.TEMPO_ESGOTADO_AUTORIZADOR)
                {
                    // The server ended the wait for the authoriser (M02_03): AguardaLiberacao shows
                    // it and denies.
                    innerAtual.EstadoAtual = AguardaLiberacao.getInstance();
                }
                else if (innerAtual.AcessoAtual.EstatusLiberacao == Enumeradores.FLiberaAcesso.AGUARDANDO_FUNCAO
                    && Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaAcessoFuncao).TotalSeconds) >= innerAtual.TempoAguardaAcessoFuncao)
                {
                    // No function number typed in time: back to the normal inputs.
                    innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.Nenhum;
                    innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Starts the flow that carries a server change to the terminal.
        /// </summary>
        private void IniciarAtualizacao(AbstractInner innerAtual, Enumeradores.AlteracoesSenior evento)
        {
            Log.GetInstance().GravarLogInner(innerAtual, "Atualização " + evento, false);
            switch (evento)
            {
                // Block, emergency and their end changed ConfigAutomaticas: the online
                // configuration is rebuilt from it and ProximoEstadoOnline picks the relays.
                case Enumeradores.AlteracoesSenior.EventoAtualizacoes:
                    innerAtual.EstadoAtual = ConfigurarOnline.getInstance();
                    break;
                // The clock is asked from the server (R04_04) and sent; then back here.
                case Enumeradores.AlteracoesSenior.EventoAtualizaRelogio:
                case Enumeradores.AlteracoesSenior.SolicitaDataHora:
                    innerAtual.EstadoSubsequente = getInstance();
                    innerAtual.EstadoAtual = SolicitaDataHora.getInstance();
                    break;
                // Release and end of release by digital output (M06_06, M06_07/M06_03).
                case Enumeradores.AlteracoesSenior.EventoLiberaAcesso:
                    innerAtual.LiberarAcessoDSPSaida();
                    break;
                case Enumeradores.AlteracoesSenior.EventoDesligarRele:
                    innerAtual.FinalizarLiberacaoAcessoDSPSaida();
                    break;
                // The card list goes with the offline configuration, then the chain comes back
                // online. Added or deleted cards go when the list-sending setting allows it
                // (ConfigurarOffline asks ProntoParaEnviarLista); a replaced list goes at once.
                case Enumeradores.AlteracoesSenior.EventoListaCartoes:
                    innerAtual.EstadoAtual = ConfigurarOffline.getInstance();
                    break;
                case Enumeradores.AlteracoesSenior.EventoListaCartoesCompleta:
                    innerAtual.EnviarListaCompleta = true;
                    innerAtual.EstadoAtual = ConfigurarOffline.getInstance();
                    break;
                // Template work: ConfigurarEntradas shuts the inputs and hands over to the
                // biometric states by ConfigAutomaticasTemplates.
                case Enumeradores.AlteracoesSenior.EventoEnviarTemplate:
                case Enumeradores.AlteracoesSenior.EventoExcluirTemplate:
                case Enumeradores.AlteracoesSenior.EventoColetarTemplates:
                case Enumeradores.AlteracoesSenior.EventoExcluirTodosTemplates:
                    if (innerAtual.Biometrico)
                    {
                        IniciarTemplates(innerAtual, evento);
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                    }
                    break;
            }
        }

        private void IniciarTemplates(AbstractInner innerAtual, Enumeradores.AlteracoesSenior evento)
        {
            switch (evento)
            {
                case Enumeradores.AlteracoesSenior.EventoEnviarTemplate:
                    innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.ENVIAR_TEMPLATES;
                    break;
                case Enumeradores.AlteracoesSenior.EventoExcluirTemplate:
                    innerAtual.EstadoBio = new Requisicao.ExcluirUsuario();
                    innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.EXCLUIR_TEMPLATES;
                    break;
                case Enumeradores.AlteracoesSenior.EventoColetarTemplates:
                    IniciarListaUsuarios(innerAtual);
                    innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.COLETA_TEMPLATES;
                    break;
                default:
                    // Firmware 6 and later takes one request for all (as Senior assumes when it
                    // overwrites); older firmware lists the users and deletes them one by one.
                    if (innerAtual.Firmware.VersaoAlta >= 6)
                    {
                        innerAtual.EstadoBio = new Requisicao.ExcluirTodosUsuariosBio();
                        innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.EXCLUIR_TEMPLATES;
                    }
                    else
                    {
                        IniciarListaUsuarios(innerAtual);
                        innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.EXCLUIR_TODOS_TEMPLATES;
                    }
                    break;
            }
        }

        /// <summary>
        /// A listing starts from the first page with an empty buffer.
        /// </summary>
        private static void IniciarListaUsuarios(AbstractInner innerAtual)
        {
            innerAtual.Templates.NumeroPacote = 0;
            innerAtual.Templates.BufferListaUsuario = new byte[0];
            innerAtual.EstadoBio = new Requisicao.ListaUsuariosCadastrados();
        }

        /// <summary>
        /// Readings of the readers, the keypad and the biometric sensor ask for access; the
        /// function key first asks for the function number, which then waits for the reading
        /// (AguardandoAcessoFuncao). Turn and urn events left over from an access are dropped.
        /// </summary>
        private void TratarBilhete(AbstractInner innerAtual, ComunicacaoInner comunicacao)
        {
            Bilhete bilhete = innerAtual.Bilhetes[0];
            Enumeradores.Origem origem = (Enumeradores.Origem)bilhete.Origem;

            if (origem != Enumeradores.Origem.TECLADO && origem != Enumeradores.Origem.LEITOR1
                && origem != Enumeradores.Origem.LEITOR2 && origem != Enumeradores.Origem.SENSOR_BIO)
            {
                Log.GetInstance().GravarLogInner(innerAtual, "Bilhete de origem " + bilhete.Origem + " fora de um acesso descartado", false);
                innerAtual.Bilhetes.RemoveAt(0);
            }
            else if (innerAtual.AcessoAtual.EstatusLiberacao == Enumeradores.FLiberaAcesso.AGUARDANDO_FUNCAO)
            {
                innerAtual.Bilhetes.RemoveAt(0);
                string funcao = Utils.RetornaNumero(bilhete.Cartao).ToString();
                if (origem == Enumeradores.Origem.TECLADO && innerAtual.Funcao.Split(',').Contains(funcao))
                {
                    innerAtual.AcessoAtual.FuncaoSelecionada = Convert.ToByte(funcao);
                    innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.AGUARDANDO_ACESSO_FUNCAO;
                    innerAtual.AguardaAcessoFuncao = DateTime.Now;
                }
                else
                {
                    Log.GetInstance().GravarLogInner(innerAtual, "Função " + bilhete.Cartao + " não habilitada", false);
                    innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.Nenhum;
                }
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
            }
            else if (origem == Enumeradores.Origem.TECLADO && bilhete.Complemento == (int)Enumeradores.Complemento.FUNCAO
                && (innerAtual.Funcao ?? "") != "")
            {
                // ConfigurarEntradas sets the keypad for the one-digit function number.
                innerAtual.Bilhetes.RemoveAt(0);
                innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.AGUARDANDO_FUNCAO;
                innerAtual.AguardaAcessoFuncao = DateTime.Now;
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
            }
            else
            {
                solicita.CarregarInformacoesAcesso(innerAtual, comunicacao);
            }
        }
    }
}
