using System;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;
using Tallania.Entidades;
using Tallania.Evento;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// Card passwords per device (table CartaoSenha). The password is the MD5 text the server sends;
    /// the service compares it with the typed digits. Cards are kept in their numeric form, as in
    /// TemplateDAO, so "00123" and "123" are the same card.
    /// </summary>
    public class CartaoSenhaDao : AcessoBanco
    {
        #region Singleton

        private static CartaoSenhaDao senhas;

        public static CartaoSenhaDao getInstance()
        {
            if (senhas == null)
            {
                senhas = new CartaoSenhaDao();
            }

            return senhas;
        }

        #endregion

        /// <summary>
        /// Stores a password list from the server (M05_39). With Sobreescreve the list replaces every
        /// password of the device; otherwise each card is added or has its password replaced.
        /// </summary>
        public bool GravarLista(ListaSenhasPessoas lista)
        {
            if (lista.Sobreescreve)
            {
                this.Excluir(lista.Dispositivo);
            }
            bool retorno = true;
            foreach (Senhas senha in lista.Senhas)
            {
                retorno &= this.Adicionar(new CartaoSenha() { CodigoDispositivo = lista.Dispositivo, Cartao = senha.Cartao, Senha = senha.Senha });
            }
            return retorno;
        }

        /// <summary>
        /// Deletes the passwords of the listed cards of one device (M05_40).
        /// </summary>
        public bool ExcluirDaLista(DeleteListaSenhas lista)
        {
            bool retorno = true;
            foreach (string cartao in lista.Cartoes)
            {
                retorno &= Executar("DELETE FROM CartaoSenha WHERE CodigoDispositivo = @CodigoDispositivo AND Cartao = @Cartao",
                    ValidaInteiro("@CodigoDispositivo", lista.Dispositivo), ValidaString("@Cartao", RetornaNumeroLong(cartao).ToString(), 32));
            }
            return retorno;
        }

        /// <summary>
        /// True when the card has a password on the device; the stored text comes back in senha.
        /// A read error counts as no password.
        /// </summary>
        public bool TemSenha(string cartao, int dispositivo, ref string senha)
        {
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando("SELECT Senha FROM CartaoSenha WHERE CodigoDispositivo = @CodigoDispositivo AND Cartao = @Cartao", ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    Comando.Parameters.Add(ValidaInteiro("@CodigoDispositivo", dispositivo));
                    Comando.Parameters.Add(ValidaString("@Cartao", RetornaNumeroLong(cartao).ToString(), 32));
                    using (DbDataReader reader = Comando.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            senha = ValidarNulo(reader, "Senha");
                            return senha != "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GravaLogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Expects a CartaoSenha; a card that already has a password on the device is updated.
        /// </summary>
        public override bool Adicionar(object objeto)
        {
            CartaoSenha cartaoSenha = (CartaoSenha)objeto;
            string senha = "";
            if (this.TemSenha(cartaoSenha.Cartao, cartaoSenha.CodigoDispositivo, ref senha))
            {
                return this.Atualizar(cartaoSenha);
            }
            return Executar("INSERT INTO CartaoSenha (CodigoDispositivo, Cartao, Senha) VALUES (@CodigoDispositivo, @Cartao, @Senha)", Parametros(cartaoSenha));
        }

        public override bool Atualizar(object objeto)
        {
            return Executar("UPDATE CartaoSenha SET Senha = @Senha WHERE CodigoDispositivo = @CodigoDispositivo AND Cartao = @Cartao", Parametros((CartaoSenha)objeto));
        }

        /// <summary>
        /// Deletes every password of the device.
        /// </summary>
        public override bool Excluir(int dispositivo)
        {
            return Executar("DELETE FROM CartaoSenha WHERE CodigoDispositivo = @CodigoDispositivo", ValidaInteiro("@CodigoDispositivo", dispositivo));
        }

        public override bool Excluir()
        {
            return Executar("DELETE FROM CartaoSenha");
        }

        private DbParameter[] Parametros(CartaoSenha cartaoSenha)
        {
            return new DbParameter[] { ValidaInteiro("@CodigoDispositivo", cartaoSenha.CodigoDispositivo),
                ValidaString("@Cartao", RetornaNumeroLong(cartaoSenha.Cartao).ToString(), 32), ValidaString("@Senha", cartaoSenha.Senha, 32) };
        }
    }
}
