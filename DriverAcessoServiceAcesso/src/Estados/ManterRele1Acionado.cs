using System;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Estado Responsável por manter o Rele1 do Inner acioado
    /// </summary>
    public class ManterRele1Acionado : AbstractEstados
    {
        #region "Propriedade"

        /// <summary>
        /// Variável Singleton
        /// </summary>
        private static ManterRele1Acionado manter;

        #endregion

        #region "Métodos"

        /// <summary>
        /// Retorna a intância do Objeto
        /// </summary>
        /// <returns></returns>
        public static ManterRele1Acionado getInstance()
        {
            if (manter == null)
            {
                manter = new ManterRele1Acionado();
            }
            return manter;
        }

        /// <summary>
        /// Envia o comando que mantém o Rele1 acionado
        /// </summary>
        /// <param name="innerAtual">Dispositivo acessado</param>
        public override void Processar(Entidades.AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            // This state sends the relay 1 command and then hands over to EstadoSubsequente.
            try
            {
                bool retorno = false;
                innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
                innerAtual.EstadoAtual = AguardarComando.getInstance();

                // When relay 2 must follow, EstadoSubsequente is moved on to ProximoEstadoRele
                // here. ManterRele2Acionado then finds the state that comes after both relays.
                if (innerAtual.EstadoSubsequente == ManterRele2Acionado.getInstance())
                {
                    innerAtual.EstadoSubsequente = innerAtual.ProximoEstadoRele;
                }
                retorno = comunicacao.EnviarDados(innerAtual.IP, (byte)Acesso.Requisicao.CodigoComandos.PermissaoSaida);
                ValidarRetorno(retorno, innerAtual, getInstance());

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
