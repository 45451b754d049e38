/*
 * Asks an Inner for its firmware data and queues TratarFirmware to handle the reply. Before the
 * request the ping timer is restarted and any stored packet is cleared, and the inner is put in
 * AguardarComando. ReceberDados is called with Verificar_Firmware and 8, and its result goes to
 * ValidarRetorno. Any exception moves the inner to Reconectar and logs the device.
 */
using System;
namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Solicita a geracao do firmware ao dispositivo
    /// </summary>
    public class SolicitarFirmware : AbstractEstados
    {
        #region "Propriedade"
        
        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static SolicitarFirmware  solicita;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static SolicitarFirmware getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitarFirmware();
            }
            return solicita;
        }

        /// <summary>
        /// Processar Firware
        /// </summary>
        /// <param name="innerAtual">Inner Atual</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // Restarting AguardaPingOnLine here stamps the time this request was made.
                innerAtual.AguardaPingOnLine = DateTime.Now;
                innerAtual.ProximoEstado = TratarFirmware.getInstance();
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                // Emptied so the handling in TratarFirmware does not start from an earlier
                // exchange's bytes.
                innerAtual.Pacote = new byte[0];
                ValidarRetorno(comunicacao.ReceberDados(innerAtual.IP, (byte)Requisicao.CodigoComandos.Verificar_Firmware, 8), innerAtual, this);

            }
            catch (Exception erro)
            {
                // The inner is moved to Reconectar before logging; the order has no effect on the
                // outcome, because the logging method catches its own exceptions.
                innerAtual.EstadoAtual = Reconectar.getInstance();
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
            }
        }

        #endregion
    }
}
