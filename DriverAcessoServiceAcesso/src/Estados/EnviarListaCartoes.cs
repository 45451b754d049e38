/*
 * Sends the stored offline card list to an Inner and decides, from the configured sending mode,
 * whether a list may be sent now. The send path picks one of three commands from the card
 * standard, firmware and packet size. A packet longer than 40000 bytes on an access firmware goes
 * out in two halves, with PosicaoListaAcesso as the resume offset and this same state queued again
 * for the second half. ProntoParaEnviarLista checks the mode: Automatico always,
 * AutomaticoRestrito outside the restricted time ranges, Programado at scheduled times. When it
 * defers a send it sets ListaEnviar.
 */
using System;
using System.Collections.Generic;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoService.Acesso.Entidades;
using System.Diagnostics;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado responsavel por enviar a lista de cartões On-line modo
    /// </summary>
    public class EnviarListaCartoes : AbstractEstados
    {
        #region "Atributos"
        /// <summary>
        /// Schedules and restriction ranges are read once, when the shared instance is built, and
        /// every later check reuses these lists.
        /// </summary>
        private List<HorarioEnvioProgramado> horarioEnvioListaOff = HorarioEnvioListaDAO.getInstance().Listar();
        private List<FaixaRestricaoEnvioLista> restricoesListaOff = RestricoesEnvioListaDAO.getInstance().Listar();
        private ConfiguracaoBase configuracao = null;
        #endregion

        public EnviarListaCartoes()
        {
            // The base configuration is also loaded once; ProntoParaEnviarLista and
            // HoraEnvioListaOffProgramada read ModeloEnvioLista from it.
            configuracao = ConfiguracaoBaseDAO.getInstance().BuscarItem();
        }

        #region "Propriedade"
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static EnviarListaCartoes enviar;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static EnviarListaCartoes getInstance()
        {
            if (enviar == null)
            {
                enviar = new EnviarListaCartoes();
            }
            return enviar;
        }

        /// <summary>
        /// Processo a resposta
        /// </summary>
        /// <param name="innerAtual">Dispositivo Atual</param>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // When the inner is connected and VerificaTempoEnvioPingOnline returns true,
                // nothing is sent and the states stay as they were.
                if (!innerAtual.Conectado || !VerificaTempoEnvioPingOnline(innerAtual))
                {
                    #region "Enviar List de Cartões"
                    bool retorno = false;
                    byte[] pacotePartidoLista = new byte[0];
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    // With PadraoCartao 0 the whole packet goes out with command 110 and the
                    // message state follows; the other branches depend on firmware and size.
                    if (innerAtual.PadraoCartao == 0)
                    {
                        innerAtual.ProximoEstado = MensagemPadraoOffline.getInstance();
                        retorno = comunicacao.EnviarDados(innerAtual.IP, 110, innerAtual.PacoteListaOffLine, 0);
                    }
                    else
                    {
                        if (innerAtual.Firmware.InnerAcesso && innerAtual.PacoteListaOffLine.Length > 40000)
                        {
                            // Position 0 means the first half is going out, so this state is
                            // queued again to send the rest on its next turn.
                            if (innerAtual.PosicaoListaAcesso == 0)
                            {
                                innerAtual.ProximoEstado = EnviarListaCartoes.getInstance();
                            }
                            else
                            {
                                innerAtual.ProximoEstado = MensagemPadraoOffline.getInstance();
                            }

                            // For an odd length the second half takes the extra byte. For example,
                            // 40001 bytes gives halves of 20000 and 20001, covering bytes 0–40000.
                            pacotePartidoLista = new byte[innerAtual.PosicaoListaAcesso == 0
                                ? innerAtual.PacoteListaOffLine.Length / 2
                                : innerAtual.PacoteListaOffLine.Length - innerAtual.PosicaoListaAcesso];

                            System.Array.Copy(innerAtual.PacoteListaOffLine,
                                innerAtual.PosicaoListaAcesso,
                                pacotePartidoLista,
                                0,
                                pacotePartidoLista.Length);

                            // The final argument tells the parts apart: 0 for the first half, 1
                            // for the second.
                            retorno = comunicacao.EnviarDados(innerAtual.IP, 136, pacotePartidoLista, Convert.ToByte(innerAtual.PosicaoListaAcesso == 0 ? 0 : 1));
                        }
                        else
                        {
                            innerAtual.EstadoAtual = AguardarComando.getInstance();
                            innerAtual.ProximoEstado = MensagemPadraoOffline.getInstance();
                            retorno = comunicacao.EnviarDados(innerAtual.IP, 115, innerAtual.PacoteListaOffLine, Convert.ToByte(0));
                        }
                    }

                    // The notification, position and flag updates happen only when ValidarRetorno
                    // accepts the send.
                    if (ValidarRetorno(retorno, innerAtual, getInstance()))
                    {
                        // Lists under 4000 bytes get a plain notice; otherwise the notice names
                        // the part from PosicaoListaAcesso, which still holds the offset used for
                        // this send.
                        if (innerAtual.PacoteListaOffLine.Length < 4000)
                        {
                            NotificacaoDAO.getInstance().Adicionar(new Notificacao(innerAtual.Dispositivo, "Lista de acesso off-line enviada para o Inner "));
                        }
                        else
                        {
                            NotificacaoDAO.getInstance().Adicionar(new Notificacao(innerAtual.Dispositivo, "Lista de acesso off-line enviada para o Inner " + (innerAtual.PosicaoListaAcesso == 0 ? " parte inicial " : " parte final")));

                        }
                        // After a first half of a 40000-byte list this becomes 20000, the offset
                        // the next pass copies from; unsplit sends leave a zero-length array here,
                        // so the position becomes 0.
                        innerAtual.PosicaoListaAcesso = pacotePartidoLista.Length;
                        // Clearing the flag records that the list has been sent.
                        innerAtual.EnviarListaConfiguracao = false;
                    }
                    #endregion
                }
            }
            catch (Exception erro)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        #endregion

        #region "Envio de Lista OffLine"

        /// <summary>
        /// Metodo responsável por verfiticar se está no intervalo de restrição.
        /// </summary>
        /// <returns>Retorna true caso a hora atual esteja dentro do intervalo de restrição para envio de lista off.</returns>
        public bool ContidoEmRestricaoListaOff()
        {
            // Only the time of day is compared, with seconds kept and milliseconds dropped.
            TimeSpan horaAgora = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);

            foreach (FaixaRestricaoEnvioLista faixaRestricao in restricoesListaOff)
            {
                // A range matches when Inicio <= now < Final; for 08:00–12:00, 11:59:59 is
                // restricted and 12:00:00 is not.
                if (horaAgora.Subtract(faixaRestricao.Inicio).TotalSeconds >= 0 && horaAgora.Subtract(faixaRestricao.Final).TotalSeconds < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HoraEnvioListaOffProgramada(AbstractInner innerAtual, bool marcarUltimoEnvio)
        {
            if (configuracao.ModeloEnvioLista == (int)ConfiguracaoBase.enumModeloEnvioLista.Programado)
            {
                TimeSpan horaAgora = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);

                foreach (HorarioEnvioProgramado faixaEnvioProgramada in horarioEnvioListaOff)
                {
                    // A scheduled time fires once it has passed and is strictly later than the
                    // last one used. For example, with schedules 06:00 and 18:00, last send 06:00
                    // and now 18:05, 06:00 fails the second test and 18:00 passes.
                    if (faixaEnvioProgramada.Horario.Subtract(horaAgora).TotalSeconds <= 0 && faixaEnvioProgramada.Horario.Subtract(innerAtual.UltimoEnvioListaOFF).TotalMinutes > 0)
                    {
                        // Storing the matched time keeps the same schedule entry from firing again
                        // on later calls.
                        innerAtual.UltimoEnvioListaOFF = faixaEnvioProgramada.Horario;
                        return true;
                    }
                }
            }

            return false;
        }

        public bool ProntoParaEnviarLista(AbstractInner innerAtual)
        {
            // Reset on every call, so the flag is true afterwards only when this call deferred the
            // send.
            innerAtual.ListaEnviar = false;

            switch (configuracao.ModeloEnvioLista)
            {
                // Automatico returns true and leaves ListaEnviar false.
                case ((int)ConfiguracaoBase.enumModeloEnvioLista.Automatico):
                    {
                        return true;
                    }
                // Inside a restricted range the send is deferred and ListaEnviar is set to true.
                case ((int)ConfiguracaoBase.enumModeloEnvioLista.AutomaticoRestrito):
                    {
                        if (!EnviarListaCartoes.getInstance().ContidoEmRestricaoListaOff())
                        {
                            return true;
                        }
                        else
                        {
                            innerAtual.ListaEnviar = true;
                        }
                        break;
                    }
                // Outside a scheduled time the send is deferred and ListaEnviar is set to true; a
                // match also records UltimoEnvioListaOFF.
                case ((int)ConfiguracaoBase.enumModeloEnvioLista.Programado):
                    {
                        if (EnviarListaCartoes.getInstance().HoraEnvioListaOffProgramada(innerAtual, true))
                        {
                            return true;
                        }
                        else
                        {
                            innerAtual.ListaEnviar = true;
                        }
                        break;
                    }
            }

            // Deferred sends, and any ModeloEnvioLista value that matches no case, end here with
            // false.
            return false;
        }

        #endregion
    }
}
