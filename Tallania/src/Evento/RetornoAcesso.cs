/*
 * Event carrying an access response (RespostaAcesso) and a message number, both set by the
 * constructor.
 */
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class RetornoAcesso : Evento
    {
        #region ATRIBUTOS
        RespostaAcesso resposta;
        #endregion

        #region PROPRIEDADES
        /// <summary>
        /// Função usada para autorizar o acesso do Cartao.
        /// </summary>
        public RespostaAcesso Resposta
        {
            get { return resposta; }
            set { resposta = value; }
        }
        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// The response object is stored by reference and not copied.
        /// </summary>
        public RetornoAcesso(byte numero, RespostaAcesso resposta)
            : base()
        {
            NumeroMensagem = numero;
            this.resposta = resposta;
        }
        #endregion
    }
}
