/*
 * Sends the command that deletes every template on the device and reads the answer only as a
 * queued BilheteBio, so TratarResposta is empty. On success, it deletes the device's Template and
 * TemplateExclusao rows. Then it either clears TemplatesEnvioBase or stores those templates again
 * with Enviado false, depending on processoInclusaoTemplates, and resets that flag. Success and
 * failure both return to ConfigurarEntradas. A missing answer after 3 seconds goes back to
 * RequisicaoBio with a failure notice.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using Brimeno.ComunicacaoBio.Comunicacao;
using DriverAcessoService.Acesso.Estados;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Requisicao
{
    public class ExcluirTodosUsuariosBio : AbstractRequisicaoBio
    {
        /// <summary>
        /// The states are set before sending: AguardarComando now, then TratarBilheteBio. The
        /// timestamp starts the reply wait.
        /// </summary>
        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            innerAtual.Pacote = new byte[] { };
            innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
            innerAtual.ProximoEstado = TratarBilheteBio.getInstance();
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            byte BytesTam = 0x00;
            // The firmware builds command 0x19 and writes the packet length into BytesTam through
            // ref, and EnviarDados receives that length.
            byte[] Bytes = innerAtual.Firmware.MontarRequisicao(0x19, ref BytesTam);
            return comunica.EnviarDados(innerAtual.IP, BytesTam, Bytes);
        }

        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
        }

        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
            // Only the head reply is consumed. A Resposta of 1 counts as success, and any other
            // value is recorded as a failure.
            if (innerAtual.BilhetesBio.Count > 0)
            {
                if (innerAtual.BilhetesBio[0].Resposta == 1)
                {
                    TratarTemplateExcluido(innerAtual);
                }
                else
                    RegistrarFalha(innerAtual);

                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();
                // The reply is removed after RegistrarFalha has read its code.
                innerAtual.BilhetesBio.RemoveAt(0);
            }
            else
            {
                // With no reply, the wait expires after more than 3 seconds in either direction of
                // the clock, because Math.Abs is applied. The failure is then stored with code
                // "0", since the queue is empty.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoBilhete).TotalSeconds) > 3)
                {
                    innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                    RegistrarFalha(innerAtual);
                }
            }
        }

        /// <summary>
        /// The message includes the head reply's Resposta, so this must run before that reply is
        /// removed.
        /// </summary>
        private static void RegistrarFalha(AbstractInner innerAtual)
        {
            Notificacao notifica = new Notificacao
            {
                CodigoDispositivo = innerAtual.Dispositivo,
                Conteudo = "Não foi possível excluir todos os templates, erro: " + (innerAtual.BilhetesBio.Count > 0 ? innerAtual.BilhetesBio[0].Resposta.ToString() : "0"),
                DataNotificacao = DateTime.Now
            };
            NotificacaoDAO.getInstance().Adicionar(notifica);
        }

        /// <summary>
        /// It uses new DAO instances, not getInstance, to delete all rows for the device. The
        /// Template rows must be gone before any TemplatesEnvioBase entries are stored again.
        /// </summary>
        private void TratarTemplateExcluido(AbstractInner innerAtual)
        {
            TemplateDAO templateDao = new TemplateDAO();
            TemplateExclusaoDao dao = new TemplateExclusaoDao();
            templateDao.Excluir(innerAtual.Dispositivo);
            dao.Excluir(innerAtual.Dispositivo);
            if (!innerAtual.processoInclusaoTemplates)
            {
                innerAtual.Templates.TemplatesEnvioBase.Clear();
            }
            else
            {
                foreach (TemplateEnvio template in innerAtual.Templates.TemplatesEnvioBase)
                {
                    GravarTemplateBase(innerAtual, template, false);
                }
            }
            Notificacao notifica = new Notificacao
            {
                CodigoDispositivo = innerAtual.Dispositivo,
                Conteudo = "Todos os templates excluídos com sucesso",
                DataNotificacao = DateTime.Now
            };
            NotificacaoDAO.getInstance().Adicionar(notifica);
            innerAtual.processoInclusaoTemplates = false;
        }

        /// <summary>
        /// Copies the card, its templates, the device and TecnologiaBio from a queued TemplateEnvio
        /// into a Template row. The enviado value is saved as given.
        /// </summary>
        private void GravarTemplateBase(AbstractInner innerAtual, TemplateEnvio template, bool enviado)
        {
            Template bdTemplate = new Template();
            bdTemplate.Cartao = template.Cartao;
            bdTemplate.CarregarTemplates(template.Templates);
            bdTemplate.Dispositivo = innerAtual.Dispositivo;
            bdTemplate.TecnologiaBio = (int)innerAtual.TecnologiaBio;
            bdTemplate.Enviado = enviado;
            TemplateDAO.getInstance().Adicionar(bdTemplate);
        }
    }
}
