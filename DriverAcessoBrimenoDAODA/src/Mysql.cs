using System.Collections.Generic;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;
using MySql.Data.MySqlClient;
using System.Data.SqlTypes;
using System;
using System.IO;
using System.Text;
using DriverAcessoBrimeno.DAO.DA;

namespace DriverAcessoBrimeno.DAO.DA
{
    /// <summary>
    /// MySQL provider: builds connections, commands and parameters, and creates the database from a
    /// script file.
    /// </summary>
    public class Mysql : AbstractProvedor
    {
        /// <summary>
        /// Caminho do banco
        /// </summary>
        string caminhoBanco = "";

        /// <summary>
        /// Construtor padrão sem parametro
        /// </summary>
        public Mysql()
            : base()
        {
        }

        /// <summary>
        /// Construtor para definir o caminho do banco
        /// </summary>
        /// <param name="caminho">Caminho do banco</param>
        public Mysql(string caminho)
        {
            this.caminhoBanco = caminho;
        }

        /// <summary>
        ///  Abre uma nova conexão com o servidor
        /// </summary>
        public override DbConnection Conexao(Registro reg)
        {
            string strConn = MontarString(reg.ServidorBanco, reg.Banco, reg.Usuario, reg.Senha, reg.portaBanco);
            DbConnection cn = new MySqlConnection(strConn);
            return cn;
        }

        private string MontarString(string local, string nomeBanco, string usuario, string senha, string portaBanco)
        {
            // As in Oracle, an empty or zero port falls back to the server's default, 3306.
            int porta = (portaBanco == null || portaBanco.Trim().Equals("")) ? 0 : Convert.ToInt32(portaBanco);
            // The whitespace and line breaks inside the verbatim string become part of the
            // connection string between the key/value pairs.
            string strConn = string.Format(@"Persist Security Info=False;                                               
                                                       server={0};
                                                       database={1};                                               
                                                       uid={2};
                                                       pwd={3};
                                                       port={4};", local, nomeBanco, usuario, senha, porta != 0 ? porta : 3306);
            return strConn;
        }

        public override DbCommand Comando(string query, DbConnection conexao)
        {
            // Every '@' in the query is rewritten to '?', MySQL Connector/NET's parameter prefix,
            // so a literal '@' in the SQL text is changed too.
            DbCommand Comando = new MySqlCommand(query.Replace("@", "?"), (MySqlConnection)conexao);
            return Comando;
        }

        public override DbParameter Parametro()
        {
            MySqlParameter Parametro = new MySqlParameter();
            return Parametro;
        }

        public override DbParameter Parametro(string parameterName, object value)
        {
            // Parameter names get the same '@' to '?' rewrite so they match the rewritten command
            // text.
            MySqlParameter Parametro = new MySqlParameter(parameterName.Replace("@", "?"), value);
            return Parametro;
        }

        public override DbParameter[] Parametro(int array)
        {
            MySqlParameter[] Parametro = new MySqlParameter[array];
            return Parametro;
        }

        public override bool CriarBanco(string caminhoScript, string local, string usuario, string senha)
        {
            // Throws when the script file is missing, before any connection is opened.
            ValidarCaminhoScript(caminhoScript);

            return IniciarProcesso(caminhoScript, local, usuario, senha);
        }

        private bool IniciarProcesso(string caminhoScript, string local, string usuario, string senha)
        {
            // Connects to the built-in 'mysql' schema, since the target database may not exist
            // yet.
            using (MySqlConnection cn = ConectarBanco(local, usuario, senha))
            {
                cn.Open();

                string[] dados = MontarItensScript(caminhoScript);

                ExecutarScript(cn, dados);

                // Returns true even when individual statements failed, because those errors are
                // only written to the console.
                return true;
            }

        }

        private void ValidarCaminhoScript(string caminhoScript)
        {
            if (File.Exists(caminhoScript) == false)
            {
                throw new Exception("O script do banco de dados não existe.");
            }
        }

        private void ExecutarScript(MySqlConnection cn, string[] dados)
        {
            for (int i = 0; i < dados.Length; i++)
            {
                try
                {
                    ExecutarItemScript(cn, dados, i);
                }
                catch (Exception e)
                {
                    // A failing statement does not stop the script; the rest are still executed.
                    Console.WriteLine("Erro " + e.Message);
                }
            }
        }

        private string[] MontarItensScript(string caminhoScript)
        {
            // Lines are joined with line breaks, so a single-line comment ends at its line, and then
            // split on every ';', so a semicolon inside a string literal or comment splits a
            // statement. The trailing piece after the last ';' is usually blank and simply fails.
            string dadosArquivo = string.Join("\n", File.ReadAllLines(caminhoScript, Encoding.Default));

            string[] linhas = dadosArquivo.Split(new[] { ";" }, StringSplitOptions.None);

            return linhas;
        }

        private void ExecutarItemScript(MySqlConnection cn, string[] dados, int posicao)
        {
            using (MySqlCommand Comando = new MySqlCommand(dados[posicao], cn))
            {
                Comando.ExecuteNonQuery();
            }
        }

        private MySqlConnection ConectarBanco(string local, string usuario, string senha)
        {
            // The script's signature carries no port, so the one in the settings is used.
            return new MySqlConnection(MontarString(local, "mysql", usuario, senha, Registro.getInstance().portaBanco));
        }

        /// <summary>
        /// The file-based creation overload has no work to do for MySQL and reports success.
        /// </summary>
        public override bool CriarBanco(string caminhoScript, string caminhoArquivo)
        {
            return true;
        }

        public override bool PermiteTransacao()
        {
            return false;
        }


        /// <summary>
        /// One multi-row INSERT per 1000 entries; each entry is "device, 'card'".
        /// </summary>
        public override List<string> MontarInserirCartao(List<string> dados)
        {
            List<string> retornoLista = new List<string>();
            for (int i = 0; i < dados.Count; i += 1000)
            {
                retornoLista.Add(" INSERT INTO Cartao (CODIGODISPOSITIVO, CARTAO) VALUES (" + string.Join("), (", dados.GetRange(i, Math.Min(1000, dados.Count - i))) + ")");
            }
            return retornoLista;
        }

        public override List<string> MontarInserirBiometria(List<string> dados)
        {
            throw new NotSupportedException();
        }
    }
}
