using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoBrimeno.DAO.DA
{
    public abstract class AcessoBanco
    {
        global::Entidade.LogException logErro;

        // Abstratos para implementação nas subclasses.

        public abstract bool Adicionar(Object objeto);
        public abstract bool Excluir(int codigo);
        public abstract bool Excluir();
        public abstract bool Atualizar(Object objeto);

        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido na string e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <param name="tamanho"></param>
        /// <returns></returns>
        public DbParameter ValidaString(string campo, string conteudo, int tamanho)
        {
            DbParameter parameter = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            parameter.Size = tamanho;
            if (conteudo == null)
            {
                parameter.Value = "";

            }
            else
            {
                // Text longer than the column is cut to its size, as SqlParameter.Size does; other
                // providers (MySQL in strict mode) would reject it instead.
                parameter.Value = conteudo.Length > tamanho ? conteudo.Substring(0, tamanho) : conteudo;
            }
            return parameter;

        }
        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido no inteiro e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaInteiro(string campo, int conteudo)
        {
            DbParameter Parm = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            if (conteudo == Int32.MinValue)
            {
                Parm.Value = (object)DBNull.Value;
            }
            else
            {
                Parm.Value = conteudo;
            }
            return Parm;
        }
        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor booleano na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaBIT(string campo, bool conteudo)
        {
            DbParameter Parm = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            Parm.DbType = DbType.Boolean;
            Parm.Value = conteudo;
            return Parm;
        }
        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido no inteiro e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaSmallInt(string campo, int conteudo)
        {
            DbParameter Parm = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            Parm.DbType = DbType.Int16;
            if (conteudo == Int16.MinValue)
            {
                Parm.Value = (object)DBNull.Value;
            }
            else
            {
                Parm.Value = conteudo;
            }
            return Parm;
        }
        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido na data e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaData(string campo, DateTime conteudo)
        {
            DbParameter Parm = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            Parm.DbType = DbType.DateTime;
            if (conteudo == DateTime.MinValue)
            {
                Parm.Value = DBNull.Value;
            }
            else
            {
                Parm.Value = conteudo;
            }
            return Parm;
        }

        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido no binary e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaBinary(string campo, byte[] conteudo)
        {
            DbParameter Parm = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            Parm.DbType = DbType.Binary;
            Parm.Size = conteudo.Length;
            if (conteudo.Length <= 0)
            {
                Parm.Value = DBNull.Value;
            }
            else
            {
                Parm.Value = conteudo;
            }
            return Parm;
        }
        /// <summary>
        /// Método usado pelos métodos SALVE para atribuir um valor contido na DateTime e na coluna desejada.
        /// </summary>
        /// <param name="campo"></param>
        /// <param name="conteudo"></param>
        /// <returns></returns>
        public DbParameter ValidaTime(string campo, TimeSpan conteudo)
        {
            DbParameter parameter = ConexaoDao.getInstance().Provedor.Parametro(campo, conteudo);
            parameter.DbType = DbType.Time;
            if (conteudo == TimeSpan.MinValue)
            {
                parameter.Value = DBNull.Value;

            }
            else
            {
                parameter.Value = conteudo;
            }
            return parameter;
        }

        /// <summary>
        /// Método executa o sql e verifica se tem algum item na consulta.
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExecutaSQL(string sql)
        {
            try
            {
                using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql,
                    ConexaoDao.getInstance().ConexaoLeitura()))
                {
                    using (DbDataReader Dados = Comando.ExecuteReader())
                    {
                        return (Dados.Read());
                    }
                }
            }
            catch (Exception erro)
            {
                GravaLogException(erro);
                return false;
            }
        }
        /// <summary>
        /// Método sonumeros procura números dentro de uma string</summary>
        /// <param name="texto"></param>
        /// <returns></returns>
        public String Sonumeros(String texto)
        {
            String retorno = "";
            if (texto == null)
            {
                return "";
            }
            else
            {
                for (int i = 0; i < texto.Length; i++)
                {
                    String guardaCaracter = texto.Substring(i, 1);
                    for (int j = 0; j <= 9; j++)
                    {
                        if (guardaCaracter == Convert.ToString(j))
                        {
                            retorno += guardaCaracter;
                        }
                    }
                }
                return retorno;
            }
        }

        /// <summary>
        /// Método responsável por retornar apenas os números da string
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public int RetornaNumero(string valor)
        {
            try
            {
                if (valor != null && valor.Length > 0)
                {
                    String temp = "";
                    if (valor.Substring(0, 1).Equals("-"))
                    {
                        temp = "-";
                    }
                    valor = Sonumeros(valor);
                    if (valor.Equals(""))
                    {
                        return 0;
                    }
                    else
                    {
                        return Convert.ToInt32(temp + valor);
                    }

                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }

        }
        /// <summary>
        /// Método responsável por retornar apenas os números da string
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        public long RetornaNumeroLong(string valor)
        {
            try
            {
                if (valor.Length > 0)
                {
                    String temp = "";
                    if (valor.Substring(0, 1).Equals("-"))
                    {
                        temp = "-";
                    }
                    valor = Sonumeros(valor);
                    if (valor.Equals(""))
                    {
                        return 0;
                    }
                    else
                    {
                        return Convert.ToInt64(temp + valor);
                    }

                }
                else
                {
                    return 0;
                }
            }
            catch
            {
                return 0;
            }


        }
        /// <summary>
        /// Este método serve apenas para formatar a hora, minutos no formato 00:00:00
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public TimeSpan ConverterStringHorario(string txt)
        {
            string[] palavras = txt.Split(':');
            TimeSpan hora = new TimeSpan(RetornaNumero(palavras[0].Replace(' ', '0').PadLeft(2, '0')), RetornaNumero(palavras[1].Replace(' ', '0').PadLeft(2, '0')), 0);
            return hora;
        }
        /// <summary>
        /// Método testaConexao.
        /// </summary>
        /// <param name="local"></param>
        /// <param name="usuario"></param>
        /// <param name="senha"></param>
        /// <param name="banco"></param>
        /// <returns></returns>
        public static bool TestarConexao(string local, string usuario, string senha, string banco, int porta, AbstractProvedor provedor)
        {
            try
            {
                ConexaoDao.getInstance().Provedor = provedor;
                Registro reg = new Registro();
                reg.ServidorBanco = local;
                reg.Usuario = usuario;
                reg.Senha = senha;
                reg.Banco = banco;
                reg.portaBanco = porta.ToString();
                using (DbConnection sqlcon = ConexaoDao.getInstance().Provedor.Conexao(reg))
                {
                    sqlcon.Open();
                    if (sqlcon.State == System.Data.ConnectionState.Open)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one write on the write connection; an error is logged and returns false.
        /// </summary>
        protected bool Executar(string sql, params DbParameter[] parametros)
        {
            using (DbCommand Comando = ConexaoDao.getInstance().Provedor.Comando(sql, ConexaoDao.getInstance().ConexaoEscrita()))
            {
                Comando.Parameters.AddRange(parametros);
                try
                {
                    Comando.ExecuteNonQuery();
                    return true;
                }
                catch (Exception ex)
                {
                    GravaLogException(ex);
                    return false;
                }
            }
        }

        internal DbTransaction IniciarTransacao()
        {
            try
            {
                DbTransaction retorno = null;
                if (ConexaoDao.getInstance().Provedor.PermiteTransacao())
                    retorno = ConexaoDao.getInstance().ConexaoEscrita().BeginTransaction(IsolationLevel.ReadCommitted);
                return retorno;
            }
            catch (Exception erro)
            {
                GravaLogException(erro);
                return null;
            }
        }

        /// <summary>
        /// Método GravaLogException.
        /// </summary>
        /// <param name="erro"></param>
        public void GravaLogException(Exception erro)
        {
            try
            {
                if (logErro == null)
                {
                    logErro = new global::Entidade.LogException();
                }
                string msg = "Erro: " + erro.Message;
                msg = msg + "\r\nTrace " + erro.StackTrace;

                logErro.IniciarGravacao((msg));
            }
            catch { }
        }
        /// <summary>
        /// Método ValidarData.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public DateTime ValidarData(DbDataReader rd, string ordinal)
        {
            if (!rd.IsDBNull(rd.GetOrdinal(ordinal)))
            {
                return rd.GetDateTime(rd.GetOrdinal(ordinal));
            }
            else
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Método ValidarBinary.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public byte[] ValidarBinary(DbDataReader rd, string ordinal)
        {
            if (!rd.IsDBNull(rd.GetOrdinal(ordinal)))
            {
                // foi preciso converter pq no banco de dados oracle retorna o byte junto com o valor.
                return (byte[])rd.GetValue(rd.GetOrdinal(ordinal));
            }
            return new byte[0];

        }
        /// <summary>
        /// Método ValidarNulo.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public string ValidarNulo(DbDataReader rd, string ordinal)
        {
            if (!rd.IsDBNull(rd.GetOrdinal(ordinal)))
            {
                return rd.GetString(rd.GetOrdinal(ordinal));
            }
            return "";
        }
        /// <summary>
        /// Método ValidaInteiro.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public int ValidaInteiro(DbDataReader rd, string ordinal)
        {
            if (!rd.IsDBNull(rd.GetOrdinal(ordinal)))
            {
                return Convert.ToInt32(rd.GetValue(rd.GetOrdinal(ordinal)));
            }
            return 0;
        }
        /// <summary>
        /// Método Validabyte.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public byte Validabyte(DbDataReader rd, string ordinal)
        {
            if (!rd.IsDBNull(rd.GetOrdinal(ordinal)))
            {
                return Convert.ToByte(rd.GetValue(rd.GetOrdinal(ordinal)));
            }
            return 0;
        }
        /// <summary>
        /// Método ValidaBool.
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="ordinal"></param>
        /// <returns></returns>
        public bool ValidaBool(DbDataReader rd, string ordinal)
        {
            return (!rd.IsDBNull(rd.GetOrdinal(ordinal))) && Convert.ToBoolean(rd.GetValue(rd.GetOrdinal(ordinal)));
        }
    }
}
