/*
 * Deletes one user's templates from the device, namely the card at the head of CartoesExclusao.
 * EnviarRequisicao picks the reply path from the firmware: VersaoAlta 5 or higher waits for a
 * BilheteBio through TratarRespostaBilhete, and older firmware polls through
 * SolicitaRespostaRequisicao and TratarResposta. Status 1 or 5 counts as deleted. The code then
 * notifies, removes the database rows and the head card, and continues with the next card,
 * InserirTemplate or ConfigurarEntradas. Status 0 re-polls, and other codes drop only the
 * exclusion record and the head card.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using Brimeno.ComunicacaoBio.Comunicacao;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Requisicao
{
    public class ExcluirUsuario : AbstractRequisicaoBio
    {
        /// <summary>
        /// When the previous state's VerificaTempoEnvioPingOnline returns true, nothing is sent and
        /// true is returned.
        /// </summary>
        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            if (!innerAtual.EstadoAnterior.VerificaTempoEnvioPingOnline(innerAtual))
            {
                if (innerAtual.Templates.CartoesExclusao.Count > 0)
                {
                    ItemRequisicaoBio item = new ItemRequisicaoBio();
                    innerAtual.EstadoAtual = AguardarComando.getInstance();
                    // A fresh reply list discards any BilheteBio left over from earlier requests.
                    innerAtual.BilhetesBio = new List<BilheteBio>();
                    if (innerAtual.Firmware.VersaoAlta >= 5)
                    {
                        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss fff") + " Enviou a exclusão " + innerAtual.EstadoAtual.ToString());
                        innerAtual.ProximoEstado = TratarBilheteBio.getInstance();
                    }
                    else
                    {
                        innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
                        innerAtual.ProximoEstado = SolicitaRespostaRequisicao.getInstance();
                    }
                    // BytesTam starts at 0x78 and is passed by ref. EnviarDados sends whatever
                    // length the builder leaves in it.
                    byte BytesTam = 0x78;
                    byte[] Bytes = MultBio.MontarExclusaoUsuario(DefinirTecnologia(innerAtual), innerAtual.Templates.CartoesExclusao[0], ref BytesTam);
                    return comunica.EnviarDados(innerAtual.IP, BytesTam, Bytes);
                }
                else
                {
                    // With nothing left to delete, the device returns to ConfigurarEntradas, both
                    // configuration modes are reset, and true is returned without sending.
                    innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                    innerAtual.ConfigAutomaticas = Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                    innerAtual.ConfigAutomaticasTemplates = Estados.Enumeradores.ConfigRecebidas.NENHUM;
                    return true;
                }
            }
            return true;
        }

        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            try
            {
                // The status byte sits at index 1 for VersaoAlta above 5 and at index 0 otherwise.
                // A version of exactly 5 therefore reads index 0.
                int iCnt = innerAtual.Firmware.VersaoAlta > 5 ? 1 : 0;

                // Code 5 is handled as a successful deletion here, alongside 1.
                if (bytes[iCnt] == 1 || bytes[iCnt] == 5)
                {
                    TratarTemplateExcluido(innerAtual);
                    Tratamento(innerAtual);
                }
                else
                {
                    // Exceptions, such as a reply array too short for iCnt, are swallowed with no
                    // state change.
                    Tratarfalha(innerAtual, bytes[iCnt]);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A 0 means the device is still processing and goes to the retry counter. Any other code
        /// deletes the TemplateExclusao row and drops the head card but leaves the Template row,
        /// unlike RemoverTemplateExcluido. EstadoAtual is not changed here.
        /// </summary>
        private void Tratarfalha(AbstractInner innerAtual, byte resposta)
        {
            try
            {
                if (resposta == 0)
                    ValidarProcessandoComando(innerAtual);
                else
                {
                    try
                    {
                        TemplateExclusaoDao.getInstance().Excluir(innerAtual.Dispositivo, innerAtual.Templates.CartoesExclusao[0]);
                        innerAtual.Templates.CartoesExclusao.RemoveAt(0);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// After a deletion, the retry count is reset and the head card is removed. If two cards
        /// were queued, one remains and the state goes back to RequisicaoBio; with none left,
        /// pending TemplatesEnvio select InserirTemplate, otherwise ConfigurarEntradas.
        /// </summary>
        private void Tratamento(AbstractInner innerAtual)
        {
            innerAtual.TentativasBio = 0;
            RemoverTemplateExcluido(innerAtual);
            if (innerAtual.Templates.CartoesExclusao.Count > 0)
                innerAtual.EstadoAtual = RequisicaoBio.getInstance();
            else
            {
                if (innerAtual.Templates.TemplatesEnvio.Count == 0)
                    innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                else
                    innerAtual.EstadoAtual = InserirTemplate.getInstance();
                innerAtual.ConfigAutomaticasTemplates = Estados.Enumeradores.ConfigRecebidas.NENHUM;
            }
            innerAtual.TentativasBio = 0;
        }

        /// <summary>
        /// Reads CartoesExclusao[0], so it must run before Tratamento removes that card. The
        /// Template object only carries the card value into the notification and the log.
        /// </summary>
        private void TratarTemplateExcluido(AbstractInner innerAtual)
        {
            Template template = new Template();
            template.Cartao = innerAtual.Templates.CartoesExclusao[0];
            template.Dispositivo = innerAtual.Dispositivo;
            template.Enviado = true;
            Notificacao notifica = new Notificacao
            {
                Cartao = template.Cartao,
                CodigoDispositivo = innerAtual.Dispositivo,
                Conteudo = "Template excluído com sucesso",
                DataNotificacao = DateTime.Now
            };
            NotificacaoDAO.getInstance().Adicionar(notifica);
            LOG.Log.GetInstance().GravarLogInner(innerAtual, "Template com o cartão (" + template.Cartao + ") excluído com sucesso.", false);
        }

        /// <summary>
        /// The bilhete path uses the same success codes, 1 and 5, as TratarResposta. The head reply
        /// is removed whichever branch ran.
        /// </summary>
        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
            if (innerAtual.BilhetesBio.Count > 0)
            {
                if (innerAtual.BilhetesBio[0].Resposta == 1 || innerAtual.BilhetesBio[0].Resposta == 5)
                {
                    TratarTemplateExcluido(innerAtual);
                    Tratamento(innerAtual);
                }
                else
                    Tratarfalha(innerAtual, innerAtual.BilhetesBio[0].Resposta);

                innerAtual.BilhetesBio.RemoveAt(0);
            }
            else
            {
                // After more than 3 seconds without a reply, the device returns to RequisicaoBio
                // with the head card still queued.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoBilhete).TotalSeconds) > 3)
                {
                    innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                }
            }
        }

        /// <summary>
        /// This text is what ValidarRespostaRequisicao puts into its messages for this request.
        /// </summary>
        public override string ToString()
        {
            return "21 (Excluir usuário do Bio)";
        }
    }
}
