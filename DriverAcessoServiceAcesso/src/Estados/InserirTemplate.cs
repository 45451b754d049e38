/*
 * Sends the first queued biometric template pair of an inner to the device, with BilheteEnvioBio
 * as ProximoEstado under AguardarComando. Both templates are converted for the inner's bio model
 * and then packed by MultBio. Firmware VersaoAlta 5 or above uses command 131 with one or two
 * templates depending on UmaDigitalPorPessoa. Older firmware uses 121, and only for cards the
 * model accepts. A rejected card is recorded as a notification and removed from storage and the
 * queues. When the queue is empty, cards without fingerprints are loaded and the inner moves to
 * ListaUsuarioSemDigital or back to ConfigurarEntradas.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    public class InserirTemplate : AbstractEstados
    {
        private static InserirTemplate inserir;
        /// <summary>
        /// The singleton shares these buffers and the command byte across all inners; each send
        /// overwrites them.
        /// </summary>
        private byte[] template = null;
        private byte[] templateA = null;
        private byte[] templateB = null;
        private byte comando = 0;

        public static InserirTemplate getInstance()
        {
            if (inserir == null)
            {
                inserir = new InserirTemplate();
            }
            return inserir;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (VerificaTempoEnvioPingOnline(innerAtual) == false)
                {
                    if (innerAtual.Templates.TemplatesEnvio.Count > 0)
                    {
                        // Templates needs at least two entries here; otherwise the index throws
                        // and the catch sends the inner to Reconectar. The second template is read
                        // even when only the first is sent.
                        templateA = innerAtual.Templates.TemplatesEnvio[0].Templates[0];
                        templateB = innerAtual.Templates.TemplatesEnvio[0].Templates[1];

                        // Both templates are converted in place through ref; for a FIM2030 model
                        // the arrays come back unchanged.
                        innerAtual.Firmware.ModeloBio.ConverterInner(ref templateA);
                        innerAtual.Firmware.ModeloBio.ConverterInner(ref templateB);

                        if (innerAtual.Firmware.VersaoAlta >= 5)
                        {
                            // MultBio receives comando by ref, and the value it leaves there is
                            // the one EnviarDados sends.
                            comando = 131;
                            if (innerAtual.UmaDigitalPorPessoa)
                            {
                                template = innerAtual.EstadoBio.MultBio.MontarInclusao1Template(innerAtual.EstadoBio.DefinirTecnologia(innerAtual), innerAtual.Templates.TemplatesEnvio[0].Cartao,
                                                                                                         ref templateA, ref comando);
                            }
                            else
                            {
                                template = innerAtual.EstadoBio.MultBio.MontarInclusao(innerAtual.EstadoBio.DefinirTecnologia(innerAtual), innerAtual.Templates.TemplatesEnvio[0].Cartao,
                                                                                               ref templateA, ref templateB, ref comando);
                            }
                        }
                        else
                        {
                            // Only older firmware checks the card; with FIM2030, "0001234567890"
                            // passes because stripping leading zeros leaves 10 digits.
                            if (innerAtual.Firmware.ModeloBio.ValidarCartao(innerAtual.Templates.TemplatesEnvio[0].Cartao))
                            {
                                comando = 121;
                                template = innerAtual.EstadoBio.MultBio.MontarInclusao(innerAtual.EstadoBio.DefinirTecnologia(innerAtual), innerAtual.Templates.TemplatesEnvio[0].Cartao,
                                                                                               ref templateA, ref templateB, ref comando);
                            }
                            else
                            {
                                // After a rejection nothing is sent for this card.
                                TratarTemplateNaoAceito(innerAtual, innerAtual.Templates.TemplatesEnvio[0].Cartao);
                                // Returning skips the state change and send below, so the next
                                // state comes from DefinirProximoEstadoEnvioBio in the rejection
                                // handler.
                                return;
                            }
                        }

                        innerAtual.ProximoEstado = BilheteEnvioBio.getInstance();
                        innerAtual.EstadoAtual = AguardarComando.getInstance();
                        // AguardaTempoBilhete and an empty BilhetesBio list are set fresh for the
                        // BilheteEnvioBio state that follows this send.
                        innerAtual.AguardaTempoBilhete = DateTime.Now;
                        innerAtual.BilhetesBio = new List<BilheteBio>();


                        ValidarRetorno(comunicacao.EnviarDados(innerAtual.IP, comando, template), innerAtual, getInstance());
                    }
                    else
                    {
                        // CartoesSemDigital is reloaded from the store on each empty-queue pass.
                        // ListaUsuarioSemDigital runs only when Verificacao is on and at least one
                        // card comes back.
                        innerAtual.Templates.CartoesSemDigital = TemplateDAO.getInstance().CartoesPessoasSemDigitais(innerAtual.Dispositivo);

                        if (innerAtual.Verificacao && innerAtual.Templates.CartoesSemDigital.Count > 0)
                        {
                            innerAtual.EstadoAtual = ListaUsuarioSemDigital.getInstance();
                        }
                        else
                        {
                            innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        }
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
        /// Handles a card the bio model rejected. A notification is stored, the card's templates
        /// for this device and TecnologiaBio are deleted, and its entries in TemplatesEnvioBase are
        /// removed. In both the try and the catch path, the head of TemplatesEnvio is removed and
        /// the next bio state and ping timer are set, so the queue advances even when a store call
        /// throws.
        /// </summary>
        private void TratarTemplateNaoAceito(AbstractInner innerAtual, string cartao)
        {
            try
            {
                global::DriverAcessoBrimeno.DAO.DA.NotificacaoDAO.getInstance().Adicionar(new Notificacao()
                {
                    Cartao = cartao,
                    CodigoDispositivo = innerAtual.Dispositivo,
                    Conteudo = "O Template não será enviado, porque a quantidade de dígitos do cartão excede o limite da placa.",
                    DataNotificacao = DateTime.Now
                });
                TemplateDAO.getInstance().Excluir(innerAtual.Dispositivo, cartao, (int)innerAtual.TecnologiaBio, false);
                innerAtual.Templates.TemplatesEnvioBase.RemoveAll(a => a.Cartao == cartao);
                DriverAcessoService.LOG.Log.Logs.GravaLogException(new Exception("O Template não será enviado, porque a quantidade de dígitos do cartão excede o limite da placa." +
                                                                                 "  Inner versão: " + innerAtual.Firmware.VersaoAlta +
                                                                                 ", Modelo bio: " + innerAtual.Firmware.ModeloBio.ToString() +
                                                                                 " Número de cartão: " + cartao));
                DefinirProximoEstadoEnvioBio(innerAtual);
                VerificaTempoEnvioPingOnline(innerAtual);
                innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
            }
            catch (Exception ex)
            {
                innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
                DefinirProximoEstadoEnvioBio(innerAtual);
                VerificaTempoEnvioPingOnline(innerAtual);
                DriverAcessoService.LOG.Log.Logs.GravaLogException(ex);
            }
        }
    }
}
