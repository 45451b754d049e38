/*
 * Stores the fingerprint templates received for the card at the head of Templates.Cartoes, then
 * moves on to the next card. MultBio splits the packet into two templates, which are reshaped for
 * the module model and wrapped with the card in a TemplateEnvio. That record is added to
 * Templates.Templates and passed to Senior EnviarTemplate. While cards remain, RequisicaoBio asks
 * for the next one; when none remain, setup resumes at ConfigurarEntradas and the listing mode is
 * cleared.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System.Diagnostics;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.Acesso.ModeloBio;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarTemplate : AbstractEstados
    {
        #region "Métodos"

        private static TratarTemplate tratar;

        public static TratarTemplate getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarTemplate();
            }

            return tratar;
        }

        /// <summary>
        /// Held on the single shared instance, not per call. Both are passed by ref, so
        /// TratarTemplatesRecebidos and TratamentoModeloNovo can replace them with arrays of other
        /// sizes.
        /// </summary>
        Byte[] template1 = new Byte[404];
        Byte[] template2 = new Byte[404];
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (innerAtual.Pacote.Length > 0)
                {

                    TemplateEnvio Template = new TemplateEnvio();
                    // Cartoes must be non-empty; its head entry is taken as this packet's card and
                    // is removed below.
                    Template.Cartao = innerAtual.Templates.Cartoes[0];

                    
                    Byte[] TemplateEmulado = innerAtual.Pacote;
                    String Erro = "";

                    innerAtual.EstadoBio.MultBio.TratarTemplatesRecebidos(innerAtual.EstadoBio.DefinirTecnologia(innerAtual), ref TemplateEmulado, ref Erro, ref template1, ref template2);
                    TratamentoModeloNovo(innerAtual);

                Template.Templates.Add(template1);
                Template.Templates.Add(template2);
                innerAtual.Templates.Templates.Add(Template);
                innerAtual.Templates.Cartoes.RemoveAt(0);

                Senior.getInstance().EnviarTemplate(innerAtual);
                                

                if (innerAtual.Templates.Cartoes.Count > 0)
                {
                    innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                }
                else
                {
                    innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
                    if (innerAtual.ConfigAutomaticasTemplates == global::DriverAcessoService.Acesso.Estados.Enumeradores.ConfigRecebidas.LISTANDO_TEMPLATES)
                    {
                        innerAtual.ConfigAutomaticasTemplates = global::DriverAcessoService.Acesso.Estados.Enumeradores.ConfigRecebidas.NENHUM;
                    }
                    innerAtual.Templates.Cartoes.Clear();
                }
                }
            }
            catch (Exception ex)
            {

                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// ModeloLC keeps 498 bytes starting at offset 4, so each template must be at least 502
        /// bytes. ModeloLM cuts each template at its first run of three zero bytes, and other
        /// models keep them as decoded.
        /// </summary>
        private void TratamentoModeloNovo(AbstractInner innerAtual)
        {
            if (innerAtual.Firmware.ModeloBio is ModeloLC)
            {
                Byte[] templateAux = new Byte[498];
                Array.Copy(template1, 4, templateAux, 0, 498);
                template1 = templateAux;

                templateAux = new Byte[498];
                Array.Copy(template2, 4, templateAux, 0, 498);
                template2 = templateAux;
            }
            else if (innerAtual.Firmware.ModeloBio is ModeloLM)
            {
                template1 = RemoveZerosTemplates(template1);
                template2 = RemoveZerosTemplates(template2);
            }
        }
        /// <summary>
        /// Returns the bytes before the first run of three zeros; e.g. [5, 7, 0, 0, 0, 9] gives [5,
        /// 7], and a run at the start gives an empty array.
        /// </summary>
        private Byte[] RemoveZerosTemplates(Byte[] template)
        {
            int pos = 0;
            for (int i = 0; i < template.Length ; i++)
            {
                if (template[i] == 0 && template[i + 1] == 0 && template[i + 2] == 0)
                {                    
                    pos = i;
                    break;                    
                }
            }

           Byte[] templateSR = new Byte[pos];
           Array.Copy(template, 0, templateSR, 0, templateSR.Length);

           return templateSR;
        }

        #endregion
    }
}
