using System.Collections.Generic;
using Tallania.Entidades;
using Constantes = DriverAcessoBrimeno.DAO.Entidade.Constantes;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// Person types each reader admits (table TipoPessoaAutorizada), read back by
    /// LeitorDao.ListarPessoas. The type is stored by its DescricaoTipoPessoa name, the text that
    /// ListarPessoas turns into display text.
    /// </summary>
    public class TipoPessoaAutorizadaDao : AcessoBanco
    {
        #region Singleton

        private static TipoPessoaAutorizadaDao tipoPessoa;

        public static TipoPessoaAutorizadaDao getInstance()
        {
            if (tipoPessoa == null)
            {
                tipoPessoa = new TipoPessoaAutorizadaDao();
            }

            return tipoPessoa;
        }

        #endregion

        /// <summary>
        /// Expects a reader's List of Tallania TipoPessoa. The list replaces the types stored for
        /// its readers, so sending the same reader again leaves one row per type. Always true; a
        /// failed insert is logged.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            List<TipoPessoa> tipos = (List<TipoPessoa>)objeto;
            foreach (TipoPessoa tipo in tipos)
            {
                this.Excluir(tipo.CodigoLeitor);
            }
            foreach (TipoPessoa tipo in tipos)
            {
                Executar("INSERT INTO TipoPessoaAutorizada (CodigoLeitor, Descricao, Direcao) VALUES (@CodigoLeitor, @Descricao, @Direcao)",
                    ValidaInteiro("@CodigoLeitor", tipo.CodigoLeitor), ValidaString("@Descricao", ((Constantes.DescricaoTipoPessoa)tipo.Tipo).ToString(), 45), ValidaInteiro("@Direcao", tipo.Direcao));
            }
            return true;
        }

        /// <summary>
        /// Deletes the types of one reader.
        /// </summary>
        public override bool Excluir(int leitor)
        {
            return Executar("DELETE FROM TipoPessoaAutorizada WHERE CodigoLeitor = @CodigoLeitor", ValidaInteiro("@CodigoLeitor", leitor));
        }

        /// <summary>
        /// Deletes the types of every reader.
        /// </summary>
        public override bool Excluir()
        {
            return Executar("DELETE FROM TipoPessoaAutorizada");
        }

        public override bool Atualizar(object objeto)
        {
            return true;
        }
    }
}
