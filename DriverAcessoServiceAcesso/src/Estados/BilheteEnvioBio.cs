/*
 * Handles replies to biometric template sends, one record of innerAtual.BilhetesBio per pass. A
 * reply of 1 marks the first pending template as sent, stores a notification, updates the template
 * record and moves on through DefinirProximoEstadoEnvioBio. Any other reply goes to
 * EstadoBio.ValidarRespostaRequisicao. With no reply waiting, more than 3 seconds past
 * AguardaTempoBilhete returns to InserirTemplate. Any exception is logged and leads to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    public class BilheteEnvioBio : AbstractEstados
    {
        private static BilheteEnvioBio envia;
        
        public static BilheteEnvioBio getInstance()
        {
            if (envia == null)
            {
                envia = new BilheteEnvioBio();
            }
            return envia;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (innerAtual.BilhetesBio.Count > 0)
                {
                    if (innerAtual.BilhetesBio[0].Resposta == 1)
                    {
                       innerAtual.AguardaEnvioComando = DateTime.Now;
                       TratarTemplateEnviado(innerAtual);
                       DefinirProximoEstadoEnvioBio(innerAtual);
                    }
                    else
                    {
                        innerAtual.EstadoBio.ValidarRespostaRequisicao(innerAtual, innerAtual.BilhetesBio[0].Resposta);

                        /// Caso o comando seja executado anteriomente
                        if (innerAtual.BilhetesBio[0].Resposta == 2)
                        {
                            // This is assigned after the validation call, so for a reply of 2
                            // InserirTemplate is the state left in place, whatever that call set.
                            innerAtual.EstadoAtual = InserirTemplate.getInstance();
                        }
                    }
                    // The record is removed on both branches, so each reply is handled once. If
                    // the handling above throws, the record stays and the catch moves to
                    // Reconectar.
                    innerAtual.BilhetesBio.RemoveAt(0);
                }
                else
                {
                    // Math.Abs lets a clock difference in either direction count. Example:
                    // AguardaTempoBilhete 12 s ago gives 12 > 3.0 and a return to InserirTemplate,
                    // while 2 s ago keeps this state.
                    if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoBilhete).TotalSeconds) > 3.0)
                    {
                        innerAtual.EstadoAtual = innerAtual.EstadoAtual = InserirTemplate.getInstance();
                    }
                    VerificaTempoEnvioPingOnline(innerAtual);
                }
            }
            catch (Exception ex)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Requires at least one entry in TemplatesEnvio, since it reads and then removes index 0;
        /// with none the index throws and Processar moves to Reconectar. The notification is added
        /// and the template updated before the entry is removed, so a database failure leaves the
        /// entry pending.
        /// </summary>
        private void TratarTemplateEnviado(AbstractInner innerAtual)
        {
            Template template = new Template();

            template.Cartao = innerAtual.Templates.TemplatesEnvio[0].Cartao;
            template.Dispositivo = innerAtual.Dispositivo;
            template.Enviado = true;
            template.TecnologiaBio = (int)innerAtual.TecnologiaBio;
            template.CarregarTemplates(innerAtual.Templates.TemplatesEnvio[0].Templates);

            Notificacao n = new Notificacao()
            {
                Cartao = template.Cartao,
                CodigoDispositivo = innerAtual.Dispositivo,
                Conteudo = "Template enviado com sucesso",
                DataNotificacao = DateTime.Now
            };

            NotificacaoDAO.getInstance().Adicionar(n);
            
            TemplateDAO.getInstance().Atualizar(template);
             
            innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
        }

        private void RemoverTemplate(AbstractInner innerAtual)
        {
            if (innerAtual.Templates.TemplatesEnvio.Count > 0)
            {
                DriverAcessoBrimeno.DAO.DA.TemplateDAO.getInstance().Excluir(innerAtual.Dispositivo, innerAtual.Templates.TemplatesEnvio[0].Cartao, (int)innerAtual.TecnologiaBio, true);
                innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
            }
        }
    }
}
