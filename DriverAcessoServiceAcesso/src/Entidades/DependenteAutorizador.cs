/*
 * Holds a card number, a waiting flag and three person attributes taken from an access response.
 * Carregar fills the attributes from a RetornoAcesso and raises the flag. Cartao is set separately
 * through its property.
 */
using Tallania.Evento;

namespace DriverAcessoService.Acesso.Entidades
{

    public class DependenteAutorizador
    {
        string cartao;
        bool aguardando;

        int tipoPessoa;
        int nivelPessoa;
        byte faixaCreditoAcesso;

        public string Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        public bool Aguardando
        {
            get { return aguardando; }
            set { aguardando = value; }
        }

        public int TipoPessoa
        {
            get { return tipoPessoa; }
            set { tipoPessoa = value; }
        }

        public int NivelPessoa
        {
            get { return nivelPessoa; }
            set { nivelPessoa = value; }
        }

        public byte FaixaCreditoAcesso
        {
            get { return faixaCreditoAcesso; }
            set { faixaCreditoAcesso = value; }
        }

        /// <summary>
        /// Cartao is left unchanged. A RetornoAcesso whose Resposta is null makes this throw before
        /// any attribute is copied, but Aguardando is already true by then.
        /// </summary>
        public void Carregar(RetornoAcesso retorno)
        {
            Aguardando = true;
            TipoPessoa = retorno.Resposta.TipoPessoa;
            NivelPessoa = retorno.Resposta.NivelAtualPessoa;
            FaixaCreditoAcesso = retorno.Resposta.FaixaCreditoAcesso;
        }
    }
}
