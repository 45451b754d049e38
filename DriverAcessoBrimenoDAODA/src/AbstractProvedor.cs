/*
 * Declares the provider contract the data-access code goes through. Each subclass builds a
 * connection from a Registro, builds commands and parameters for its own client, and says whether
 * transactions are allowed. It also creates the database from a script and builds batched card and
 * template inserts.
 */
using System.Collections.Generic;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public abstract class AbstractProvedor
    {
        public bool SomenteLeitura { get; set; }
        public abstract DbConnection Conexao(Registro reg);
        public abstract DbCommand Comando(string query, DbConnection conexao);
        public abstract DbParameter Parametro();
        public abstract DbParameter Parametro(string parameterName, object value);
        public abstract DbParameter[] Parametro(int array);
        public abstract bool CriarBanco(string caminhoScript, string caminhoArquivo);
        public abstract bool CriarBanco(string caminhoScript, string local, string usuario, string senha);
        public abstract bool PermiteTransacao();
        public abstract List<string> MontarInserirCartao(List<string> dados);
        public abstract List<string> MontarInserirBiometria(List<string> dados);
    }
}
