using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Responsável por Tratar a Respota do Bio
    /// </summary>
    public class RespostaBio : AbstractEstados
    {
        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static RespostaBio resposta;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static RespostaBio getInstance()
        {
            if (resposta == null)
            {
                resposta = new RespostaBio();
            }
            return resposta;
        }

        /// <summary>
        /// Repassa o pacote recebido para o estado do Bio tratar a resposta
        /// </summary>
        /// <param name="innerAtual">Dispositivo acessado</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                // An empty packet means nothing has arrived yet. The state does nothing and checks
                // again on the next cycle.
                if (innerAtual.Pacote.Length > 0)
                {
                    // The packet is cleared after it is handed to EstadoBio, so the same reply is
                    // never handled twice.
                    innerAtual.EstadoBio.TratarResposta(innerAtual, innerAtual.Pacote);
                    innerAtual.Pacote = new byte[0];
                }
            }
            catch (Exception erro)
            {
                // Any exception sends the terminal to Reconectar.
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, erro.Message + erro.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        #endregion
    }
}
