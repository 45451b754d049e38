/*
 * Drains the offline access records queued in innerAtual.BilhetesOff, one per pass. Each record is
 * acknowledged and its card number normalized. Its complement is mapped to a result, function
 * events are checked against innerAtual.Funcao, and a reader is chosen before NotificarAcesso
 * reports it in offline mode. The record is then removed. On an empty list AguardaColeta picks the
 * next state: ConfigurarOnline after Utils.AGUARDA_COLETA seconds on firmware without InnerAcesso,
 * SolicitarQuantidadeBilhetes when InnerAcesso firmware has no count left, or Reconectar after 10
 * idle seconds. Exceptions are logged and lead to Reconectar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using Tallania.Entidades;
using Tallania.Evento;
using Tallania.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class ColetarBilhetes : AbstractEstados
    {
        private static ColetarBilhetes coletar;
        /// <summary>
        /// A single SolicitarAcesso held by the shared instance and used only for
        /// VerificaWiegandFacilityCode.
        /// </summary>
        private SolicitarAcesso validaAcesso = new SolicitarAcesso();

        public static ColetarBilhetes getInstance()
        {
            if (coletar == null)
            {
                coletar = new ColetarBilhetes();
            }
            return coletar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            String cartao = string.Empty;
            try
            {
                // Runs while disconnected, or while connected when VerificaTempoEnvioPingOnline
                // returns false. Short-circuiting skips the ping check when not connected.
                if (!innerAtual.Conectado || !VerificaTempoEnvioPingOnline(innerAtual))
                {
                    if (innerAtual.BilhetesOff.Count > 0)
                    {
                        // While a notification is pending, the first record is neither
                        // acknowledged nor removed, so it is taken again on a later pass.
                        if (!innerAtual.AguardandoNotificacao)
                        {
                            // The count drops for every record taken, including one that is
                            // skipped below for a missing card.
                            innerAtual.QuantidadeBilhetesOff--;
                            comunicacao.ResponderAck(innerAtual.IP);
                            // Refreshed for each record, so the timeouts in the empty-list branch
                            // measure the time since the last record was taken.
                            innerAtual.AguardaColeta = DateTime.Now;

                            // A null record or an empty card is not reported, but it is still
                            // removed after this block.
                            if (innerAtual.BilhetesOff[0] != null && innerAtual.BilhetesOff[0].Cartao != null && innerAtual.BilhetesOff[0].Cartao.ToString() != string.Empty)
                            {
                                if (innerAtual.PadraoCartao != 0)
                                {
                                    if (innerAtual.Cartao_Especial == 1)
                                    {
                                        // Padded to 16 digits, and the first 16 are kept; example:
                                        // 123 becomes 0000000000000123.
                                        cartao = innerAtual.BilhetesOff[0].Cartao.ToString().PadLeft(16, '0').Substring(0, 16);
                                    }
                                    else
                                    {
                                        // Keeps the last QtdDigitosCartao of the 16 padded digits.
                                        // Example: 10 digits and card 123456 give
                                        // 0000000000123456, then 0000123456. A QtdDigitosCartao
                                        // above 16 makes the Remove count negative, which throws
                                        // and ends in Reconectar.
                                        cartao = innerAtual.BilhetesOff[0].Cartao.ToString().PadLeft(16, '0').Remove(0, 16 - innerAtual.Configuracao.QtdDigitosCartao).Substring(0, innerAtual.Configuracao.QtdDigitosCartao);
                                    }
                                }
                                else
                                {
                                    // With PadraoCartao 0 the number is only padded to at least 5
                                    // digits and never truncated; 42 becomes 00042.
                                    cartao = innerAtual.BilhetesOff[0].Cartao.ToString().PadLeft(5, '0');

                                } 

                                innerAtual.AcessoAtual.Cartao = cartao;
                                validaAcesso.VerificaWiegandFacilityCode(innerAtual);

                                innerAtual.AcessoAtual.Complemento = innerAtual.BilhetesOff[0].Complemento;
                                innerAtual.InverterDirecao();

                                // Complements 12 and 13 give NegadoCrachaNaoEncontrado. Every
                                // other value starts as Permitido, though the default case of
                                // VerificaLeitor can still change it.
                                if (innerAtual.BilhetesOff[0].Complemento == 13 || innerAtual.BilhetesOff[0].Complemento == 12)
                                    innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.NegadoCrachaNaoEncontrado;
                                else
                                    innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.Permitido;

                                innerAtual.AcessoAtual.DataAcesso = innerAtual.BilhetesOff[0].Data;
                                // Only a record that passes the function check gets a reader and a
                                // notification. One that fails is removed without either.
                                if (ValidarEventosDeFuncao(innerAtual))
                                {
                                    VerificaLeitor(innerAtual);
                                    innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_OFF_LINE);
                                }
                            }

                            innerAtual.BilhetesOff.Remove(innerAtual.BilhetesOff[0]);
                        }
                    }
                    else
                    {
                        // Firmware without InnerAcesso ends collection once the list has been
                        // empty for longer than Utils.AGUARDA_COLETA seconds: attempts are reset,
                        // ConfigurarOnline is set and the end is recorded.
                        if (!innerAtual.Firmware.InnerAcesso && Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaColeta).TotalSeconds) > Utils.AGUARDA_COLETA)
                        {
                            innerAtual.TentativasEnvioComando = 0;
                            innerAtual.EstadoAtual = ConfigurarOnline.getInstance();
                            RegistrarFimColeta(innerAtual);
                        }
                        else
                        {
                            // Also reached by non-InnerAcesso firmware before AGUARDA_COLETA
                            // elapses. For InnerAcesso firmware with no count left this asks for
                            // the count again, but the 10-second check below runs afterwards and
                            // can replace that state with Reconectar.
                            if (innerAtual.Firmware.InnerAcesso && innerAtual.QuantidadeBilhetesOff <= 0)
                            {
                                innerAtual.EstadoAtual = SolicitarQuantidadeBilhetes.getInstance();
                            }

                            // After 10 seconds without a record the device reconnects, and the log
                            // shows how many records the count still expected.
                            if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaColeta).TotalSeconds) > 10.0)
                            {
                                innerAtual.TentativasEnvioComando = 0;
                                innerAtual.EstadoAtual = Reconectar.getInstance();
                                LOG.Log.GetInstance().GravarLogInner(innerAtual, "Excedeu o tempo limite de coleta de bilhetes com " + innerAtual.QuantidadeBilhetesOff + " bilhetes", false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Returns false only when a complement of at most 9 is missing from innerAtual.Funcao, and
        /// returns true otherwise, including after a logged exception. Example: Funcao "1,3" and
        /// complement 103 give 3, then FuncaoSelecionada 3, complement 110 and true. Complement 4
        /// gives false, and complement 12 passes unchanged.
        /// </summary>
        private bool ValidarEventosDeFuncao(AbstractInner innerAtual)
        {
            try
            {
                bool AcionouEventoMotiva = false;
                List<int> eventos = new List<int>();

                // Reset for each record so that a function chosen for an earlier record does not
                // carry over.
                innerAtual.AcessoAtual.FuncaoSelecionada = 0;

                for (int i = 101; i < 110; i++)
                {
                    eventos.Add(i);
                }

                if (eventos.Contains(innerAtual.AcessoAtual.Complemento))
                {
                    // Substring(2, 1) takes the third digit, which works because every value in
                    // 101–109 has three digits; 107 becomes 7.
                    innerAtual.AcessoAtual.Complemento = int.Parse(innerAtual.AcessoAtual.Complemento.ToString().Substring(2, 1));
                    AcionouEventoMotiva = true;
                }

                if (innerAtual.AcessoAtual.Complemento <= 9)
                {
                    // Entries are compared as exact strings, so a space after a comma keeps that
                    // entry from matching.
                    string[] funcoesPermitidas = innerAtual.Funcao.Split(',');

                    if (funcoesPermitidas.Contains(innerAtual.AcessoAtual.Complemento.ToString()))
                    {
                        innerAtual.AcessoAtual.FuncaoSelecionada = byte.Parse(innerAtual.AcessoAtual.Complemento.ToString());
                        if (AcionouEventoMotiva)
                        {
                            innerAtual.AcessoAtual.Complemento = 110;
                        }
                        else
                        {
                            innerAtual.AcessoAtual.Complemento = 10;
                        }
                    }
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);
            }

            return true;
        }

        /// <summary>
        /// Entrada and Saida use a reader of a CarregarTecnologiasLeitorCracha technology chosen by
        /// direction, else the technology-4 reader. EntradaTeclado and SaidaTeclado use the
        /// technology-5 reader, else the entry or exit choice. Any other complement takes
        /// Leitores[0], which must exist, and sets NegadoCrachaNaoEncontrado.
        /// </summary>
        private void VerificaLeitor(AbstractInner innerAtual)
        {
            DispositivoLeitor leitor2 = innerAtual.Leitores.Find(new Predicate<DispositivoLeitor>(a => a.Tecnologia == 4));

            switch ((ComplementoOffLine)innerAtual.AcessoAtual.Complemento)
            {
                case ComplementoOffLine.Entrada:
                    if (innerAtual.Leitores.FindAll(a => innerAtual.TratarDispositivo.CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia)).Count > 0)
                        innerAtual.AcessoAtual.LeitorAtual = this.VerificaEntrada(innerAtual);
                    else if(leitor2 != null)
                            innerAtual.AcessoAtual.LeitorAtual = leitor2;
                    else
                    {
                        // No reader for the record: the check below stores the notification.
                        innerAtual.AcessoAtual.LeitorAtual = null;
                    }

                    break;
                case ComplementoOffLine.EntradaTeclado:
                case ComplementoOffLine.SaidaTeclado:
                    DispositivoLeitor teclado = innerAtual.Leitores.Find(a => a.Tecnologia == 5);

                    if (teclado != null)
                    {
                        innerAtual.AcessoAtual.LeitorAtual = teclado;
                    }
                    else
                    {
                        // Complement 110, which ValidarEventosDeFuncao sets for events that
                        // arrived as 101–109, picks the entry reader; any other value picks the
                        // exit reader.
                        if (innerAtual.AcessoAtual.Complemento == 110)
                        {
                            innerAtual.AcessoAtual.LeitorAtual = this.VerificaEntrada(innerAtual);
                        }
                        else
                        {
                            innerAtual.AcessoAtual.LeitorAtual = this.VerificaSaida(innerAtual);
                        }
                    }

                    break;

                case ComplementoOffLine.Saida:
                    if (innerAtual.Leitores.FindAll(a => innerAtual.TratarDispositivo.CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia)).Count > 0)
                        innerAtual.AcessoAtual.LeitorAtual = this.VerificaSaida(innerAtual);
                    else if (leitor2 != null)
                            innerAtual.AcessoAtual.LeitorAtual = leitor2;
                    else
                    {
                        // No reader for the record: the check below stores the notification.
                        innerAtual.AcessoAtual.LeitorAtual = null;
                    }
                    break;

                default:
                    innerAtual.AcessoAtual.LeitorAtual = innerAtual.Leitores[0];
                    innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.NegadoCrachaNaoEncontrado;
                    break;
            }

            // A record with no reader to report it by is stored as a configuration notification
            // and logged.
            if (innerAtual.AcessoAtual.LeitorAtual == null)
            {
                // Processar still calls NotificarAcesso after this, with LeitorAtual left null.
                string Conteudo = string.Format("O dispositivo {0} está configurado incorretamente. Por favor, verifique o manual do Driver Acesso.", innerAtual.IP);
                Notificacao resultado = new Notificacao(innerAtual.Dispositivo, Conteudo);
                NotificacaoDAO.getInstance().Adicionar(resultado);
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, Conteudo);
            }
        }

        /// <summary>
        /// With two or more matching readers, leitor1 is used when its Direcao is 0 or 1 and
        /// leitor2 otherwise; with exactly one, that reader is returned. With none, index 0 throws
        /// ArgumentOutOfRangeException, which Processar catches and turns into Reconectar.
        /// </summary>
        private DispositivoLeitor VerificaEntrada(AbstractInner innerAtual)
        {
            List<DispositivoLeitor> lstLeitores = innerAtual.Leitores.FindAll(a => innerAtual.TratarDispositivo.CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia));
            if (lstLeitores.Count >= 2)
            {
                DispositivoLeitor leitor1, leitor2;
                DefinirLeitores(innerAtual, lstLeitores, out leitor1, out leitor2);

                if (leitor1.Direcao == 0 || leitor1.Direcao == 1)
                {
                    return leitor1;
                }
                else
                {
                    return leitor2;
                }
            }
            else
            {
                return lstLeitores[0];
            }
        }

        /// <summary>
        /// When no reader has a nonzero SensorUrna, TratarDispositivo orders the pair from
        /// innerAtual.Sentido. Otherwise leitor1 is the first reader with SensorUrna 0 and leitor2
        /// the first with a nonzero SensorUrna. Either one stays null when no reader fits.
        /// </summary>
        public static void DefinirLeitores(AbstractInner innerAtual, List<DispositivoLeitor> lstLeitores, out DispositivoLeitor leitor1, out DispositivoLeitor leitor2)
        {
            leitor1 = null;
            leitor2 = null;

            if (lstLeitores.Find(a => a.SensorUrna != 0) == null)
            {
                leitor1 = innerAtual.TratarDispositivo.DefinirLeitor1(innerAtual.Sentido, lstLeitores);
                leitor2 = innerAtual.TratarDispositivo.DefinirLeitor2(innerAtual.Sentido, lstLeitores);
            }
            else
            {
                leitor1 = lstLeitores.Find(a => a.SensorUrna == 0);
                leitor2 = lstLeitores.Find(a => a.SensorUrna != 0);
            }
        }

        /// <summary>
        /// Same as VerificaEntrada, but leitor1 is taken only when its Direcao is 2. Example: with
        /// leitor1 at Direcao 3, entry and exit both resolve to leitor2; with Direcao 0, entry gets
        /// leitor1 and exit gets leitor2.
        /// </summary>
        private DispositivoLeitor VerificaSaida(AbstractInner innerAtual)
        {
            List<DispositivoLeitor> lstLeitores = innerAtual.Leitores.FindAll(a => innerAtual.TratarDispositivo.CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia));
            if (lstLeitores.Count >= 2)
            {
                DispositivoLeitor leitor1, leitor2;
                DefinirLeitores(innerAtual, lstLeitores, out leitor1, out leitor2);

                if (leitor1.Direcao == 2)
                {
                    return leitor1;
                }
                else
                {
                    return leitor2;
                }
            }
            else
            {
                return lstLeitores[0];
            }
        }
    }
}
