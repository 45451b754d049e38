/*
 * Requests a fingerprint template from an Inner, choosing the command by the firmware's major
 * version, and queues TratarTemplate to handle the reply. The inner waits in AguardarComando, the
 * receive size comes from innerAtual.Templates.TamanhoPacoteRecebido, and the receive result goes
 * to ValidarRetorno. Any exception logs the device and moves the inner to Reconectar.
 */
using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado responsável por enviar o comando de solicitação de template para o Inner
    /// </summary>
    public class SolicitarTemplate : AbstractEstados
    {
        /// <summary>
        /// Instance field on a shared singleton, so its value is overwritten on every call before
        /// it is used.
        /// </summary>
        byte comando = 0;

        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static SolicitarTemplate solicita;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static SolicitarTemplate getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitarTemplate();
            }
            return solicita;
        }

        /// <summary>
        /// Processo a resposta
        /// </summary>
        /// <param name="innerAtual">Dispositivo Atual</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao )
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = TratarTemplate.getInstance();
                // A major version at or above BioAcesso5x uses AtualizarTemplate; lower versions
                // use Dedo1_Modelo_Bio.
                if (innerAtual.Firmware.VersaoAlta >= Convert.ToByte(Enumeradores.VersaoAltaFirmwareBio.BioAcesso5x))
                {
                    comando = (byte)Requisicao.CodigoComandos.AtualizarTemplate;
                }
                else
                {

                    comando = (byte)Requisicao.CodigoComandos.Dedo1_Modelo_Bio;
                }

                // The expected reply size is read from the inner's Templates object, so that
                // object must be set before this state runs.
                ValidarRetorno(comunicacao.ReceberDados(innerAtual.IP, comando, innerAtual.Templates.TamanhoPacoteRecebido), innerAtual, this);
            }
            catch (Exception erro)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        #endregion
    }
}
