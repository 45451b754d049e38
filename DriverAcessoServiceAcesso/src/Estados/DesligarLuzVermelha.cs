using System;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado responsavel por desligar a luz vermelha do Inner
    /// </summary>
    public class DesligarLuzVermelha : AbstractEstados
    {

        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static DesligarLuzVermelha ligar;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static DesligarLuzVermelha getInstance()
        {
            if (ligar == null)
            {
                ligar = new DesligarLuzVermelha();
            }
            return ligar;
        }

        /// <summary>
        /// Processa a resposta
        /// </summary>
        /// <param name="innerAtual">Inner Atual</param>
        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao )
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;

                // The command has no data. When the terminal answers, the flow goes on to
                // EstadoSubsequente.
                bool retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.Semaforo_Desligado);
                ValidarRetorno(retorno, innerAtual, this);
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
