/*
 * Shared base for the biometric requests sent to one access device, passed around as innerAtual. A
 * subclass sends its command in EnviarRequisicao. It then handles either a direct reply in
 * TratarResposta or a queued BilheteBio in TratarRespostaBilhete, chosen by the ProximoEstado it
 * sets. This base maps failure status bytes to a stored Notificacao, a next state and queue
 * cleanup, and it counts retries while the device reports that it is still processing. All state
 * lives on innerAtual: EstadoAtual and EstadoBio, TentativasBio, and the Templates queues, whose
 * head at index 0 is always the item being worked on.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using Brimeno.ComunicacaoBio.Comunicacao;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.Entidade;
using DriverAcessoBrimeno.DAO.DA;
using Brimeno.ComunicacaoBio.Enumeradores;

namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Each concrete request gets its own InterfaceBioBrimeno packet builder from this constructor.
    /// The subclasses call the helpers below after reading a status byte from the device.
    /// </summary>
    public abstract class AbstractRequisicaoBio
    {
        private InterfaceBioBrimeno bn;

        /// <summary>
        /// Builds and sends the command and sets the states that decide how the reply is read. It
        /// returns the result of ComunicacaoInner.EnviarDados, or true when nothing needs sending.
        /// </summary>
        public abstract bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica);
        /// <summary>
        /// Reads a reply from the polling path. The status byte is at index 1 when
        /// Firmware.VersaoAlta is above 5, otherwise at index 0.
        /// </summary>
        public abstract void TratarResposta(AbstractInner innerAtual, byte[] bytes);
        /// <summary>
        /// Reads the reply from the head of innerAtual.BilhetesBio, or waits for it to arrive.
        /// </summary>
        public abstract void TratarRespostaBilhete(AbstractInner innerAtual);

        public InterfaceBioBrimeno MultBio
        {
            get { return bn; }
            set { bn = value; }
        }

        public AbstractRequisicaoBio()
        {
            // A new builder per request object, so the instances share no builder state.
            MultBio = new InterfaceBioBrimeno();
        }

        /// <summary>
        /// Handles every status byte that a subclass did not treat as success or "processing". Each
        /// code gets a message, a queue change and a new EstadoAtual, and then one Notificacao is
        /// saved. Any exception skips the save and is logged instead.
        /// </summary>
        public void ValidarRespostaRequisicao(AbstractInner innerAtual, byte resposta)
        {
            try
            {
                String mensagem = "";
                Notificacao notifica = new Notificacao();
                switch (resposta)
                {
                    // The device is full. The whole TemplatesEnvio queue is dropped, not just its
                    // head, and the device returns to ConfigurarEntradas in NORMAL mode.
                    case 6:
                        mensagem = "A placa biométrica do dispositivo " + innerAtual.IP + " está com o máximo de digitais cadastradas.";
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                        innerAtual.Templates.TemplatesEnvio.Clear();
                        break;
                    // The send failed. The head template is dropped and the connection is rebuilt
                    // through Reconectar.
                    case 2:
                        mensagem = "Não foi possível enviar a requisição biométrica " + ToString() + " ao dispositivo " + innerAtual.IP + ".";
                        innerAtual.EstadoAtual = Reconectar.getInstance();
                        RemoverTemplateEnvio(innerAtual);
                        break;
                    // The template already exists. RespostaJacadastrado queues the card for
                    // deletion and switches EstadoBio to ExcluirUsuario. It leaves TemplatesEnvio
                    // alone, so after the deletion ExcluirUsuario.Tratamento moves on to
                    // InserirTemplate with the same head.
                    case 4:
                        mensagem = RespostaJacadastrado(innerAtual, mensagem);
                        // Here the notification's card comes from the Cartoes queue, not from
                        // TemplatesEnvio.
                        RegistrarCartaoTemplate(innerAtual, notifica);
                        break;
                    // The template is not registered. The card must be copied into the
                    // notification before RemoverTemplateExcluido removes the head of
                    // CartoesExclusao.
                    case 5:
                        mensagem = "Não foi possível enviar a requisição " + ToString() + " o template não está cadastrado no dispositivo " + innerAtual.IP + ".";
                        RegistrarCartaoExclusao(innerAtual, notifica);
                        RemoverTemplateExcluido(innerAtual);
                        RemoverCartaoSolicitacaoTemplate(innerAtual);
                        innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                        break;
                    // Unlike cases 9 and 251, this message reads TemplatesEnvio[0] with no count
                    // check. With an empty queue, the exception goes to the catch below and no
                    // notification is stored.
                    case 22:
                        mensagem = "O template do cartão " + innerAtual.Templates.TemplatesEnvio[0].Cartao + " e dispositivo " + innerAtual.IP + " é inválido e será removido.";
                        RegistrarCartaoTemplateEnvio(innerAtual, notifica);
                        RespostaTemplateInvalido(innerAtual);
                        break;
                    // Codes 9 and 251 are handled the same way. When no template is queued, the
                    // message shows the card as "0".
                    case 9:
                        mensagem = "Parametro inválido na requisição " + (innerAtual.Templates.TemplatesEnvio.Count > 0 ? innerAtual.Templates.TemplatesEnvio[0].Cartao : "0") + " e dispositivo " + innerAtual.IP + ".";
                        RegistrarCartaoTemplateEnvio(innerAtual, notifica);
                        RemoverTemplateEnvio(innerAtual);
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                        break;
                    case 251:
                        mensagem = "Requisição desconhecida " + (innerAtual.Templates.TemplatesEnvio.Count > 0 ? innerAtual.Templates.TemplatesEnvio[0].Cartao : "0") + " e dispositivo " + innerAtual.IP + ".";
                        RegistrarCartaoTemplateEnvio(innerAtual, notifica);
                        RemoverTemplateEnvio(innerAtual);
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                        break;
                    // For board errors 253 and 254, the head template is dropped and the device
                    // goes back to ConfigurarEntradas.
                    case 253:
                    case 254:
                        mensagem = "A placa biométrica do dispositivo " + innerAtual.IP + " está com problemas, por favor reinicie o dispositivo.";
                        RemoverTemplateEnvio(innerAtual);
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                        break;
                    case 21:
                        mensagem = "O template enviado possui um formato incorreto.";
                        RemoverTemplateEnvio(innerAtual);
                        innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                        innerAtual.ConfigAutomaticas = DriverAcessoService.Acesso.Estados.Enumeradores.ConfigAutomaticas.NORMAL;
                        break;
                    // Any other code drops the head template and reconnects. For example, resposta
                    // 7 ends the message with "erro 7.".
                    default:
                        mensagem = "Não foi possível realizar a requisição " + (innerAtual.Templates.TemplatesEnvio.Count > 0 ? innerAtual.Templates.TemplatesEnvio[0].Cartao : "0") + " no dispositivo " + innerAtual.IP + " erro " + resposta.ToString() + ".";
                        RemoverTemplateEnvio(innerAtual);
                        innerAtual.EstadoAtual = Reconectar.getInstance();
                        break;
                }
                // The notification is filled after the switch. Cartao was set only by the
                // Registrar helpers the chosen case called.
                notifica.CodigoDispositivo = innerAtual.Dispositivo;
                notifica.Conteudo = mensagem;
                notifica.DataNotificacao = DateTime.Now;
                NotificacaoDAO.getInstance().Adicionar(notifica);
            }
            catch (Exception ex)
            {
                // A failure is logged with the device code, and the notification for this reply is
                // lost.
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// The head card is dropped only when the current bio request is the template check. An
        /// empty Cartoes list makes RemoveAt throw, and that exception is swallowed.
        /// </summary>
        private static void RemoverCartaoSolicitacaoTemplate(AbstractInner innerAtual)
        {
            try
            {
                if (innerAtual.EstadoBio is VerificarUsuarioTemplate)
                {
                    innerAtual.Templates.Cartoes.RemoveAt(0);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Removes the head of TemplatesEnvio. The exception from an empty queue is swallowed, so
        /// callers may call this unconditionally.
        /// </summary>
        private void RemoverTemplateEnvio(AbstractInner innerAtual)
        {
           try
           {
               innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
           }
            catch (Exception)
            {   
            }
        }

        /// <summary>
        /// If TemplatesEnvio is empty, Cartao stays unset and the notification is stored without a
        /// card.
        /// </summary>
        private void RegistrarCartaoTemplateEnvio(AbstractInner innerAtual, Notificacao notifica)
        {
            try
            {
                notifica.Cartao = innerAtual.Templates.TemplatesEnvio[0].Cartao;
            }
            catch (Exception)
            {   
            }
        }

        /// <summary>
        /// Takes the card from the head of the deletion queue and leaves Cartao unset when that
        /// queue is empty.
        /// </summary>
        private void RegistrarCartaoExclusao(AbstractInner innerAtual, Notificacao notifica)
        {
            try
            {
                notifica.Cartao = innerAtual.Templates.CartoesExclusao[0];
            }
            catch (Exception)
            {   
            }
        }

        /// <summary>
        /// Checks for null and for an empty list before indexing; the try still absorbs any other
        /// failure.
        /// </summary>
        private void RegistrarCartaoTemplate(AbstractInner innerAtual, Notificacao notifica)
        {
            try
            {
                if (innerAtual.Templates.Cartoes != null && innerAtual.Templates.Cartoes.Count > 0)
                {
                    notifica.Cartao = innerAtual.Templates.Cartoes[0];
                }
            }
            catch (Exception)
            {   
            }
        }

        /// <summary>
        /// Returns the "already registered" message. As a side effect it appends the head
        /// template's card to CartoesExclusao and moves the device to RequisicaoBio with a new
        /// ExcluirUsuario request. The fallback message in the catch reads TemplatesEnvio[0] again,
        /// so an empty queue makes this method throw to the caller's catch.
        /// </summary>
        private string RespostaJacadastrado(AbstractInner innerAtual, string mensagem)
        {
            try
            {
                mensagem = "O template do cartão " + innerAtual.Templates.TemplatesEnvio[0].Cartao + " já está cadastrado no dispositivo " + innerAtual.IP + ".";
                innerAtual.Templates.CartoesExclusao.Add(innerAtual.Templates.TemplatesEnvio[0].Cartao);
                TemplateExclusao exclusao = new TemplateExclusao
                {
                    Cartao = innerAtual.Templates.TemplatesEnvio[0].Cartao,
                    Dispositivo = innerAtual.Dispositivo
                };
                innerAtual.EstadoBio = new ExcluirUsuario();
                innerAtual.EstadoAtual = RequisicaoBio.getInstance();
            }
            catch (Exception ex )
            {
                mensagem = "O template do cartão " + innerAtual.Templates.TemplatesEnvio[0].Cartao + " já está cadastrado no dispositivo " + innerAtual.IP + ".";
                Log.GetInstance().GravaLogException(ex);
            }
            return mensagem;
        }

        /// <summary>
        /// This has no try. It removes the head template and continues with InserirTemplate while
        /// any remain: three queued leave two, giving InserirTemplate, and one queued leaves none,
        /// giving ConfigurarEntradas.
        /// </summary>
        private void RespostaTemplateInvalido(AbstractInner innerAtual)
        {
            innerAtual.Templates.TemplatesEnvio.RemoveAt(0);
            if (innerAtual.Templates.TemplatesEnvio.Count > 0)
                innerAtual.EstadoAtual = InserirTemplate.getInstance();
            else
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
        }

        /// <summary>
        /// Called when the device answers 0, meaning it is still processing. The post-increment
        /// compares the old value, so counts 0 through 30 re-poll and the 32nd consecutive call,
        /// with 31 stored, gives up, reconnects and resets the counter.
        /// </summary>
        public void ValidarProcessandoComando(AbstractInner innerAtual)
        {
            if (innerAtual.TentativasBio++ > 30)
            {
                Log.GetInstance().GravarLogInner(innerAtual, "Falha no recebimento da resposta estado bio " + innerAtual.EstadoBio.GetType().Name, false);
                innerAtual.EstadoAtual = Reconectar.getInstance();
                innerAtual.TentativasBio = 0;
            }
            else
            {
                // The timestamp is set before switching to SolicitaRespostaRequisicao so that the
                // next poll measures from now.
                innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
                innerAtual.EstadoAtual = SolicitaRespostaRequisicao.getInstance();
            }
        }

        /// <summary>
        /// Does nothing when the deletion queue is empty. The stored Template row for this device,
        /// card and TecnologiaBio is deleted only when the TemplateExclusao row was deleted. The
        /// head card is removed either way.
        /// </summary>
        public void RemoverTemplateExcluido(AbstractInner innerAtual)
        {

            if (innerAtual.Templates.CartoesExclusao.Count > 0)
            {
                if (TemplateExclusaoDao.getInstance().Excluir(innerAtual.Dispositivo, innerAtual.Templates.CartoesExclusao[0]))
                {
                    TemplateDAO.getInstance().Excluir(innerAtual.Dispositivo, innerAtual.Templates.CartoesExclusao[0], (int)innerAtual.TecnologiaBio, true);
                }
                innerAtual.Templates.CartoesExclusao.RemoveAt(0);
            }

        }

        /// <summary>
        /// The order of the checks matters. LC and LFD models win first, then VersaoAlta 5 wins
        /// over the remaining model types, so an LM model on VersaoAlta 5 gets BIO_4_0 rather than
        /// BIO_SEF_FACIAL. The last test is a case-sensitive Contains on the model name.
        /// </summary>
        public TypeComunicacaoBio DefinirTecnologia(AbstractInner innerAtual)
        {
            if (innerAtual.Firmware.ModeloBio is Acesso.ModeloBio.ModeloLC)
                return TypeComunicacaoBio.BIO_30_HZ;
            else if (innerAtual.Firmware.ModeloBio is Acesso.ModeloBio.ModeloLFD)
                return TypeComunicacaoBio.BIO_LFD;
            else if (innerAtual.Firmware.VersaoAlta == 5)
                return TypeComunicacaoBio.BIO_4_0;
            else if (innerAtual.Firmware.ModeloBio is Acesso.ModeloBio.ModeloLM)
                return TypeComunicacaoBio.BIO_SEF_FACIAL;
            else if (!innerAtual.Firmware.ModeloBio.Modelo().Contains("Light"))
                return TypeComunicacaoBio.BIO_NORMAL;
            else
                return TypeComunicacaoBio.BIO_LIGHT;
        }
    }
}
