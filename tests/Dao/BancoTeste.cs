using System;
using System.IO;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using MySql.Data.MySqlClient;

namespace DriverAcesso.Tests
{
    /// <summary>
    /// Points the DAO's settings (the registry Registro reads, under MONO_REGISTRY_PATH) at the
    /// MariaDB on this machine and (re)creates the database DriverAcesso through the
    /// project's own Mysql.CriarBanco and AtualizaBancoDAO.AtualizarBanco. For any area's tests.
    /// </summary>
    public static class BancoTeste
    {
        public const string Servidor = "127.0.0.1";
        public const string Usuario = "driveracesso";
        public const string Senha = "driveracesso";
        public const string Banco = "DriverAcesso";

        /// <summary>Selects the Mysql provider through Registro.Gravar (password stored in its "##" form), reloads the settings and starts fresh connections.</summary>
        public static void ApontarRegistro(string porta = "3306")
        {
            Registro reg = Registro.getInstance();
            reg.TipoBanco = (int)Constantes.Tipo_Banco.Mysql;
            reg.ServidorBanco = Servidor;
            reg.Banco = Banco;
            reg.Usuario = Usuario;
            reg.Senha = Senha;
            reg.portaBanco = porta;
            if (!reg.Gravar()) throw new InvalidOperationException("Registro.Gravar falhou");
            reg.Ler();
            ConexaoDao.getInstance().Dispose();
            ConexaoDao.Iniciar();
        }

        /// <summary>Drops the database, then creates it as the connection window and the service do.</summary>
        public static void Recriar()
        {
            ApontarRegistro();
            Apagar();
            new Mysql().CriarBanco(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverAcessoBrimeno.sql"), Servidor, Usuario, Senha);
            AtualizaBancoDAO.getInstance().AtualizarBanco();
        }

        public static void Apagar()
        {
            ConexaoDao.getInstance().Dispose();
            Executar("DROP DATABASE IF EXISTS " + Banco);
        }

        /// <summary>Runs one statement on the server, outside the DAO; returns the first column of the first row.</summary>
        public static object Executar(string sql)
        {
            using (var cn = new MySqlConnection("server=" + Servidor + ";port=3306;uid=" + Usuario + ";pwd=" + Senha))
            {
                cn.Open();
                using (var cm = new MySqlCommand(sql, cn)) return cm.ExecuteScalar();
            }
        }
    }
}
