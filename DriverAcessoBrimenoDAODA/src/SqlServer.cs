/*
 * Adapts the data-access code to SQL Server through System.Data.SqlClient, passing SQL text and
 * parameter names through unchanged. Conexao uses a SQL login when a user name is given and
 * integrated security otherwise, with MultipleActiveResultSets enabled. CriarBanco with a server
 * reads a script file, splits it into batches at GO lines and runs each batch against master,
 * ignoring batch errors. The file-path overload returns false. Transactions are reported as not
 * allowed, and the insert builders chain SELECT rows with UNION ALL in batches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Text;
using System.IO;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class SqlServer : AbstractProvedor
    {
        public override DbConnection Conexao(Registro reg)
        {
            DbConnection conexao = new SqlConnection();

            string conexaoBanco = "";
            // reg.Usuario must not be null, since Trim would throw; reg.portaBanco is not read by
            // this method.
            if (!reg.Usuario.Trim().Equals(""))
                conexaoBanco = String.Format("Data Source={0}; Initial Catalog={1};User id={2};Password={3};;MultipleActiveResultSets=True", reg.ServidorBanco, reg.Banco, reg.Usuario, reg.Senha);
            else
                conexaoBanco = String.Format("Data Source={0}; Initial Catalog={1};Integrated Security=SSPI;;MultipleActiveResultSets=True", reg.ServidorBanco, reg.Banco);

            conexao.ConnectionString = conexaoBanco;
            return conexao;
        }

        public override DbCommand Comando(string query, DbConnection conexao)
        {
            // The cast requires a SqlConnection; any other connection type throws
            // InvalidCastException.
            DbCommand retorno = new SqlCommand(query, (SqlConnection)conexao);
            return retorno;
        }

        public override DbParameter Parametro()
        {
            DbParameter retorno = new SqlParameter();
            return retorno;
        }

        public override DbParameter Parametro(string parameterName, object value)
        {
            DbParameter retorno = new SqlParameter(parameterName, value);
            return retorno;
        }

        public override DbParameter[] Parametro(int array)
        {
            // Returns an array of nulls of the given length for the caller to fill.
            DbParameter[] retorno = new SqlParameter[array];
            return retorno;
        }

        public override bool CriarBanco(string caminhoScript, string caminhoArquivo)
        {
            return false;
        }

        public override bool CriarBanco(string caminhoScript, string local, string usuario, string senha)
        {
            // A missing script file throws here, before any connection is opened.
            ValidarCaminhoScript(caminhoScript);
            return IniciarProcesso(caminhoScript, local, usuario, senha);
        }

        private bool IniciarProcesso(string caminhoScript, string local, string usuario, string senha)
        {
            // A failed Open throws to the caller. Once the connection is open, true is returned
            // even if some batches failed, because ExecutarScript swallows their errors.
            using (SqlConnection cn = ConectarBanco(local, usuario, senha))
            {
                cn.Open();
                string[] lista = MontarItensScript(caminhoScript);
                ExecutarScript(cn, lista);
                return true;
            }

        }

        private void ValidarCaminhoScript(string caminhoScript)
        {
            if (!File.Exists(caminhoScript))
            {
                throw new Exception("O script do banco de dados não existe.");
            }
        }

        private void ExecutarScript(SqlConnection cn, string[] dados)
        {
            for (int i = 0; i < dados.Length; i++)
            {
                try
                {
                    // Each batch runs on its own, so an error in one is printed to the console and
                    // the next batch still runs.
                    ExecutarItemScript(cn, dados, i);
                }
                catch (Exception erro)
                {
                    // ignore na criação do banco.
                    Console.WriteLine("Erro " + erro.Message);
                }
            }

        }

        private string[] MontarItensScript(string caminhoScript)
        {
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core.
            string[] linhas = File.ReadAllLines(caminhoScript, Encoding.Default);
            List<string> items = new List<string>();
            StringBuilder lote = new StringBuilder();
            foreach (string linha in linhas)
            {
                // A line holding only GO, in any case and with surrounding spaces, ends a batch
                // and is itself dropped, because GO is a client-side separator the server does not
                // accept; consecutive GO lines add an empty batch.
                if (linha.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    items.Add(lote.ToString());
                    lote = new StringBuilder();
                }
                else
                    lote.AppendLine(linha);
            }
            // Text after the last GO is kept only if it has non-blank content.
            if (lote.ToString().Trim().Length > 0)
                items.Add(lote.ToString());
            return items.ToArray();
        }

        private void ExecutarItemScript(SqlConnection cn, string[] dados, int posicao)
        {
            using (SqlCommand sqlComando = new SqlCommand(dados[posicao], cn))
            {
                sqlComando.ExecuteNonQuery();
            }
        }

        private SqlConnection ConectarBanco(string local, string usuario, string senha)
        {
            SqlConnection cn = null;
            // An empty user name selects Windows authentication and a null one throws; both
            // connection strings open the master database.
            if (usuario.Equals(""))
                cn = new SqlConnection(string.Format("Server = {0} ;Database={1};Trusted_Connection=True;MultipleActiveResultSets=True", local, "master"));
            else
                cn = new SqlConnection(string.Format("Server={0};Database={1};User Id={2}; Password={3};MultipleActiveResultSets=True", local, "Master", usuario, senha));
            return cn;
        }

        public override bool PermiteTransacao()
        {
            // With false here, IniciarTransacao in AcessoBanco returns null for this provider.
            return false;
        }


        public override List<string> MontarInserirCartao(List<string> dados)
        {
            List<string> retornoLista = new List<string>();
            StringBuilder itemScript = new StringBuilder();
            itemScript.Append(" Insert into Cartao (CODIGODISPOSITIVO, CARTAO)  ");

            for (int i = 0; i < dados.Count; i++)
            {
                // SQL Server needs no FROM clause, so each entry becomes a bare Select. The row at
                // each multiple of 999 gets no UNION ALL and closes the statement. For 2500
                // entries that gives three statements holding 1000, 999 and 501 rows.
                itemScript.Append(" Select " + dados[i] + "  " + ((i % 999 != 0 || i == 0) && (i + 1) < dados.Count ? " UNION ALL " : ""));

                if (i > 0 && i % 999 == 0 && (i + 1) < dados.Count)
                {
                    retornoLista.Add(itemScript.ToString());
                    itemScript = new StringBuilder();
                    itemScript.Append(" Insert into Cartao (CODIGODISPOSITIVO, CARTAO)  ");
                }
            }

            // The last statement is added only if it holds at least one row, so an empty list
            // yields no statements.
            if (itemScript.ToString().Contains(" Select "))
            {
                retornoLista.Add(itemScript.ToString());

            }
            return retornoLista;

        }

        public override List<string> MontarInserirBiometria(List<string> dados)
        {
            List<string> retornoLista = new List<string>();
            StringBuilder itemScript = new StringBuilder();
            itemScript.Append(" INSERT INTO TEMPLATE (CodigoDispositivo, Cartao, Enviado, Template1, Template2, TecnologiaBio)  ");
            for (int i = 0; i < dados.Count; i++)
            {
                // Same batching as MontarInserirCartao, for the six TEMPLATE columns.
                itemScript.Append(" Select " + dados[i] + "  " + ((i % 999 != 0 || i == 0) && (i + 1) < dados.Count ? " UNION ALL " : ""));

                if (i > 0 && i % 999 == 0 && (i + 1) < dados.Count)
                {
                    retornoLista.Add(itemScript.ToString());
                    itemScript = new StringBuilder();
                    itemScript.Append(" INSERT INTO TEMPLATE (CodigoDispositivo, Cartao, Enviado, Template1, Template2, TecnologiaBio)  ");
                }
            }

            if (itemScript.ToString().Contains(" Select "))
            {
                retornoLista.Add(itemScript.ToString());

            }
            return retornoLista;


        }
    }
}
