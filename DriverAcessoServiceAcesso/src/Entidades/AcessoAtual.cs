/*
 * Holds the data of one access attempt: card, complement, origin, person level and type, result,
 * release status, dates, password, display message, credit band, reader, Revista value and
 * selected function. CarregarAcesso fills it from an online RetornoAcesso response. It maps the
 * sub-return first and then copies the person fields. The states in this document read and write
 * it through innerAtual.AcessoAtual; ColetarBilhetes, for example, fills card, complement, result
 * and reader before notifying. Cartao starts at "0" rather than null, and LiberouDoisSentidos and
 * FaixaCreditoAcesso start at false and 0.
 */
using System;
using Tallania.Entidades;
using Tallania.Evento;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Entidades
{
    public class AcessoAtual
    {
        public String Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }
        private int complemento;

        public int Complemento
        {
            get { return complemento; }
            set { complemento = value; }
        }

        private int origem;
        public int Origem
        {
            get { return origem; }
            set { origem = value; }
        }
        private int nivelPessoa;

        public int NivelPessoa
        {
            get { return nivelPessoa; }
            set { nivelPessoa = value; }
        }
        private SubRetornoSenior retornoAcesso;
        public SubRetornoSenior RetornoAcesso
        {
            get { return retornoAcesso; }
            set { retornoAcesso = value; }
        }

        private FLiberaAcesso estatusLiberacao;

        public FLiberaAcesso EstatusLiberacao
        {
            get { return estatusLiberacao; }
            set { estatusLiberacao = value; }
        }
        private DateTime dataSolicitacao;

        public DateTime DataSolicitacao
        {
            get { return dataSolicitacao; }
            set { dataSolicitacao = value; }
        }

        private DateTime dataAcesso;

        public DateTime DataAcesso
        {
            get { return dataAcesso; }
            set { dataAcesso = value; }
        }

        private int tipoPessoa;

        public int TipoPessoa
        {
            get { return tipoPessoa; }
            set { tipoPessoa = value; }
        }
        private String senha;

        public String Senha
        {
            get { return senha; }
            set { senha = value; }
        }
        private String mensagem;

        public String Mensagem
        {
            get { return mensagem; }
            set { mensagem = value; }
        }
        private bool liberouDoisSentidos = false;

        public bool LiberouDoisSentidos
        {
            get { return liberouDoisSentidos; }
            set { liberouDoisSentidos = value; }
        }
        private byte faixaCreditoAcesso = 0;

        public byte FaixaCreditoAcesso
        {
            get { return faixaCreditoAcesso; }
            set { faixaCreditoAcesso = value; }
        }
     
        private DispositivoLeitor leitorAtual;

        public DispositivoLeitor LeitorAtual
        {
            get { return leitorAtual; }
            set { leitorAtual = value; }
        }
        private RevistaAleatoria revista;

        public RevistaAleatoria Revista
        {
            get { return revista; }
            set { revista = value; }
        }

        private byte funcaoSelecionada;

        public byte FuncaoSelecionada
        {
            get { return funcaoSelecionada; }
            set { funcaoSelecionada = value; }
        }
   
        private String cartao = "0";

        /// <summary>
        /// Overwrites RetornoAcesso, NivelPessoa, TipoPessoa, FaixaCreditoAcesso and Revista; every
        /// other field keeps whatever value it already had.
        /// </summary>
        public void CarregarAcesso(RetornoAcesso retorno, AbstractInner innerAtual)
        {
            this.CarregarSubRetorno(retorno, innerAtual);
            // Convert.ToInt32 throws when NivelAtualPessoa can't be converted, and nothing in this
            // method catches it.
            this.NivelPessoa = Convert.ToInt32(retorno.Resposta.NivelAtualPessoa);
            this.TipoPessoa = retorno.Resposta.TipoPessoa;
            this.FaixaCreditoAcesso = retorno.Resposta.FaixaCreditoAcesso;
            // The enum cast isn't checked, so a TipoRevistaAleatoria value with no matching
            // RevistaAleatoria member is stored as that raw number.
            this.Revista = (RevistaAleatoria)retorno.Resposta.TipoRevistaAleatoria;
        }

        private void CarregarSubRetorno(RetornoAcesso retorno, AbstractInner innerAtual)
        {
            // The && keeps the password lookup, which may query CartaoSenhaDao, from running
            // unless the sub-return is 1. Example: sub-return 1 with SEMPRE_SOLICITAR gives
            // PermitidoAguardandoSenha, while with NAO_SOLICITAR it falls to the plain cast of 1.
            if (retorno.Resposta.SubRetorno == 1 && VerificaSolicitacaoSenha(innerAtual))
            {
                RetornoAcesso = SubRetornoSenior.PermitidoAguardandoSenha;
            }
            else
            {
                RetornoAcesso = (SubRetornoSenior)retorno.Resposta.SubRetorno; 
            }
        }

        /// <summary>
        /// NAO_SOLICITAR gives false and SEMPRE_SOLICITAR gives true. SOLICITAR_SE_PREENCHIDA is
        /// true only when CartaoSenhaDao reports a password for the card on this device, and any
        /// other mode ends at the final false.
        /// </summary>
        private bool VerificaSolicitacaoSenha(AbstractInner innerAtual)
        {
            string senha = "";

            switch (innerAtual.SolicitarSenha)
            {
                case SolicitarSenha.NAO_SOLICITAR: return false;
                case SolicitarSenha.SEMPRE_SOLICITAR: return true;
                case SolicitarSenha.SOLICITAR_SE_PREENCHIDA:
                    // The card is read from innerAtual.AcessoAtual, not from this instance. Only
                    // the boolean result is used; the password written into senha goes no further.
                    if (CartaoSenhaDao.getInstance().TemSenha(innerAtual.AcessoAtual.Cartao, innerAtual.Dispositivo, ref senha))
                        return true;
                    break;
            }

            return false;
        }
    }
}
