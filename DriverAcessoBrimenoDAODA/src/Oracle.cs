/*
 * Adapts the shared data-access code to Oracle through System.Data.OracleClient. Every command
 * text and parameter name passes through PrepararParaOracle, which rewrites SQL Server style SQL:
 * it uppercases outside quotes, turns @ into :, drops brackets, turns TOP n into a ROWNUM filter
 * and GETDATE() into SYSDATE. Both CriarBanco overloads return true without doing anything, and
 * transactions are reported as not allowed. The insert builders turn each row into a SELECT from
 * dual, chain the rows with UNION ALL and split them into several statements.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using DriverAcessoBrimeno.DAO.Entidade;
using System.Data.OracleClient;
using System.Text;

namespace DriverAcessoBrimeno.DAO.DA
{
    public class Oracle : AbstractProvedor
    {
        public override DbConnection Conexao(Registro reg)
        {
            DbConnection conexao = new OracleConnection();
            // A missing or blank port falls back to 1521; a non-numeric port makes Convert.ToInt32
            // throw.
            int porta = (reg.portaBanco == null || reg.portaBanco.Trim().Equals("")) ? 1521 : Convert.ToInt32(reg.portaBanco);
            // A port of 0 is also replaced by 1521 in the connect descriptor.
            conexao.ConnectionString = String.Format("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SERVICE_NAME={2}))); User Id={3};Password={4};", reg.ServidorBanco, porta != 0 ? porta.ToString() : "1521", reg.Banco, reg.Usuario, reg.Senha);
            return conexao;
        }

        private string PrepararParaOracle(string query)
        {
            // Uppercasing runs first so the later keyword searches see uppercase text, while text
            // between single quotes keeps its case.
            query = MaiusculasForaDeAspas(query);
            query = query.Replace('@', ':');
            query = query.Replace("[", "");
            query = query.Replace("]", "");
            query = VerificaTop(query);
            // Any %BIO% left after uppercasing, inside or outside quotes, is written as %Bio%.
            query = query.Replace("%BIO%", "%Bio%");
            query = query.Replace("ADD COLUMN", "ADD");
            query = query.Replace("GETDATE()", "SYSDATE");
            return query;

        }

        private static string MaiusculasForaDeAspas(string texto)
        {
            StringBuilder sb = new StringBuilder(texto.Length);
            bool dentroAspas = false;
            foreach (char c in texto)
            {
                // Each single quote toggles the flag, so a doubled quote inside a literal toggles
                // twice and leaves the state unchanged.
                if (c == '\'') dentroAspas = !dentroAspas;
                sb.Append(dentroAspas ? c : char.ToUpper(c));
            }
            return sb.ToString();
        }
        public override DbCommand Comando(string query, DbConnection conexao)
        {
            query = PrepararParaOracle(query);
            // The cast requires an OracleConnection; any other connection type throws
            // InvalidCastException.
            OracleCommand retorno = new OracleCommand(query, (OracleConnection)conexao);
            return retorno;
        }

        public override DbParameter Parametro()
        {
            OracleParameter retorno = new OracleParameter();
            return retorno;
        }

        public override DbParameter Parametro(string parameterName, object value)
        {
            // The name gets the same rewrite as the command text, so @Tempo becomes :TEMPO and
            // matches the placeholder produced in the query.
            parameterName = PrepararParaOracle(parameterName);
            OracleParameter retorno = new OracleParameter(parameterName, value);
            return retorno;
        }

        public override DbParameter[] Parametro(int array)
        {
            // Returns an array of nulls of the given length for the caller to fill.
            OracleParameter[] retorno = new OracleParameter[array];
            return retorno;
        }

        public override bool CriarBanco(string caminhoScript, string caminhoArquivo)
        {
            return true;
        }

        public override bool CriarBanco(string caminhoScript, string local, string usuario, string senha)
        {
            return true;
        }

        public override bool PermiteTransacao()
        {
            // With false here, IniciarTransacao in AcessoBanco returns null for this provider.
            return false;
        }

        private string VerificaTop(string query)
        {

            string original = MaiusculasForaDeAspas(query);


            if (original.Contains(" TOP "))
            {
                // Example: "SELECT TOP 10 NOME FROM T ORDER BY NOME" gives inicio 7, inicioNum 10
                // and fimNum 13, so numero is "10" and "TOP 10" is removed; the number must be
                // followed by a space, otherwise fimNum is -1 and Substring throws.
                int inicio = original.IndexOf(" TOP ") + 1;
                int inicioNum = original.IndexOf(' ', inicio + 1);
                int fimNum = original.IndexOf(' ', inicioNum + 1);
                string numero = original.Substring(inicioNum, fimNum - inicioNum).Trim();
                original = original.Replace(original.Substring(inicio, fimNum - inicio), "");

                string ROWNUM = "";

                if (BuscarWhere(original))
                {
                    ROWNUM = " And ROWNUM <= " + numero;
                }
                else
                {
                    ROWNUM = " Where ROWNUM <= " + numero;
                }

                string GROUP = "";

                // The GROUP and ORDER tails are cut off so the ROWNUM condition can be placed
                // before them; ORDER is searched only in what remains before GROUP.
                if (original.Contains("GROUP"))
                {
                    inicio = original.IndexOf("GROUP");
                    GROUP = original.Substring(inicio, original.Length - inicio);
                    original = original.Substring(0, inicio);
                }

                string ORDER = "";

                if (original.Contains("ORDER"))
                {
                    inicio = original.IndexOf("ORDER");
                    ORDER = original.Substring(inicio, original.Length - inicio);
                    original = original.Substring(0, inicio);
                }
                if ((GROUP + ORDER).Contains("ORDER"))
                {
                    // With an ORDER BY the query is wrapped, because ROWNUM in the inner WHERE
                    // would be applied before sorting; the example above becomes SELECT * FROM
                    // (SELECT NOME FROM T ORDER BY NOME) WHERE ROWNUM <= 10.
                    original = "SELECT * FROM (" + original + " " + GROUP + " " + ORDER + ") WHERE ROWNUM <= " + numero;
                }
                else
                {
                    // Without ordering, the condition joins an existing WHERE with And or starts a
                    // new Where clause.
                    original = original + " " + ROWNUM + " " + GROUP + " " + ORDER;
                }
            }
            return original;
        }

        private static bool BuscarWhere(string retorno)
        {
            bool montar = false;
            // verificação para a query ter ou não where 
            string buscar;
            int posicaoExecucao = 0;
            // For a UNION only the text after the last closing parenthesis is searched, so a WHERE
            // inside the combined parts does not count.
            if (retorno.Contains("UNION"))
            {
                // busca o item parenteses final 
                posicaoExecucao = retorno.LastIndexOf(")");
                // A missing parenthesis (-1) or one at position 0 is clamped to 0, so the whole
                // query is searched.
                posicaoExecucao = posicaoExecucao <= 0 ? 0 : posicaoExecucao;
                buscar = retorno.Substring(posicaoExecucao);
            }
            else
            {
                buscar = retorno;
            }
            // Whichever branch runs, the result is whether buscar contains WHERE.
            if (retorno.Substring(posicaoExecucao, 1) == ")")
            {
                if (buscar.Contains("WHERE"))
                {
                    montar = true; // retorno com where no final 
                }
            }
            else
            {
                if (buscar.Contains("WHERE"))
                {
                    montar = true; // retorno com where no final 
                }

            }
            return montar;
        }

        public override List<string> MontarInserirCartao(List<string> dados)
        {
            List<string> retornoLista = new List<string>();
            StringBuilder itemScript = new StringBuilder();
            itemScript.Append("insert into  CARTAO (CODIGODISPOSITIVO, CARTAO) ");

            for (int i = 0; i < dados.Count; i++)
            {
                // Each entry is pasted unchanged as the value list of one SELECT. The row at each
                // multiple of 1000 gets no UNION ALL and closes the statement. For 2500 entries
                // that gives three statements holding 1001, 1000 and 499 rows.
                itemScript.Append(" SELECT " + dados[i] + " FROM dual " + ((i == 0 || i % 1000 != 0) && (i + 1) < dados.Count ? " UNION ALL " : ""));

                if (i > 0 && i % 1000 == 0 && (i + 1) < dados.Count)
                {
                    retornoLista.Add(itemScript.ToString());
                    itemScript = new StringBuilder();
                    itemScript.Append("insert into  CARTAO (CODIGODISPOSITIVO, CARTAO) ");
                }
            }

            // An empty list yields no statements.
            if (dados.Count > 0)
            {
                retornoLista.Add(itemScript.ToString());

            }
            return retornoLista;

        }

        public override List<string> MontarInserirBiometria(List<string> dados)
        {
            List<string> retornoLista = new List<string>();
            StringBuilder itemScript = new StringBuilder();
            itemScript.Append("INSERT INTO  TEMPLATE (CodigoDispositivo, Cartao, Enviado, Template1, Template2, TecnologiaBio) ");
            for (int i = 0; i < dados.Count; i++)
            {
                // Same batching as MontarInserirCartao, for the six TEMPLATE columns.
                itemScript.Append(" SELECT " + dados[i] + " FROM dual " + ((i == 0 || i % 1000 != 0) && (i + 1) < dados.Count ? " UNION ALL " : ""));

                if (i > 0 && i % 1000 == 0 && (i + 1) < dados.Count)
                {
                    retornoLista.Add(itemScript.ToString());
                    itemScript = new StringBuilder();
                    itemScript.Append("INSERT INTO  TEMPLATE (CodigoDispositivo, Cartao, Enviado, Template1, Template2, TecnologiaBio) ");
                }
            }

            if (dados.Count > 0)
            {
                retornoLista.Add(itemScript.ToString());

            }
            return retornoLista;
        }
    }
}
