using System;
using System.Collections.Generic;
using System.Collections;
using Tallania.LOG;
using Tallania.DriverCliente.Recepcao;
using Tallania.DriverCliente.Envio;
using Tallania.Entidades;

namespace Tallania
{
    /// <summary>
    /// Classe com métodos utilitários, tabela de mensagens recebidas e tipos de dispositivos.
    /// </summary>
    public class Utils
    {

        #region Variaveis Estaticas

        /// <summary>
        /// Nome do sistema.
        /// </summary>
        private static string nomeSistema = "DriverAcessoBrimeno";

        /// <summary>
        /// Variavel com o tempo de timeout do keep alive.
        /// </summary>
        public const int TEMPO_MAXIMO_OCIOSIDADE = 60;

        /// <summary>
        /// Protocolo Senior.
        /// </summary>
        public const byte PROTOCOLO_SENIOR = 7;

        /// <summary>
        /// Tamanho do cabecalho de autenticacao.
        /// </summary>
        public const UInt16 TAMANHO_CABECALHO_AUTENTICACAO = 10;

        /// <summary>
        /// Tamanho do cabecalho padrao.
        /// </summary>
        public const UInt16 TAMANHO_CABECALHO = 9;

        /// <summary>
        /// Resposta do Driver Senior
        /// </summary>
        private static IDictionary<int, MsgRespostaSenior> resposta;

        /// <summary>
        /// Categoria do Dispositivo
        /// </summary>
        public enum CategoriaDispositivo
        {
            /// <summary>
            /// Values start at 1 and the rest follow in order, so ModuloControlador is 2 and
            /// DispositivoSaida is 5; incoming category bytes must use these numbers.
            /// </summary>
            DispositivoGerenciador = 1, ModuloControlador, LeitoraUnidadeIdentificacao, DispositivoEntrada, DispositivoSaida
        }

        /// <summary>
        /// tipo de operação
        /// </summary>
        public enum Operacao
        {
            /// <summary>
            /// Excluir is 2. A decoded byte that is neither 1 nor 2 still casts to this enum but
            /// matches no named value.
            /// </summary>
            InserirAtualizar = 1, Excluir

        }

        /// <summary>
        /// Tipo da mensagem (byte 5 do pacote).
        /// </summary>
        public enum TipoMensagem
        {
            SeniorControle = 0, Acionamentos = 4
        }

        /// <summary>
        /// Código da mensagem (byte 6 do pacote).
        /// </summary>
        public enum CodigoMensagem
        {
            Nack = 1, SolicitaDataHora = 4
        }

        public enum TipoAcesso
        {
            /// <summary>
            /// The values are sparse (1, 4, 6), so casting any other number gives an unnamed value
            /// instead of an error.
            /// </summary>
            Permitido = 1, NegadoValidade = 4, NegadoAfastamento = 6
        }

        #endregion

        #region Propriedades
        public static string NomeSistema
        {
            get
            {
                return Utils.nomeSistema;
            }
            set
            {
                Utils.nomeSistema = value;
            }
        }
        #endregion

        #region Métodos Estáticos

        /// <summary>
        /// Método Responsável em Fornecer a Lista das Classes que se comunicam com o Driver Senior
        /// </summary>
        /// <returns></returns>
        public static IDictionary<int, MsgRespostaSenior> GetRespostaSenior()
        {
            // The table is built lazily on first call and then shared. The null check is not
            // locked, so two threads calling at once can each build a table and one replaces the
            // other.
            if (resposta == null)
            {
                // Keys are message codes. Add throws on a duplicate key, so each code may appear
                // only once in this list.
                resposta = new Dictionary<int, MsgRespostaSenior>();
                resposta.Add(0x00, new R00_00Ack());
                resposta.Add(0x01, new R00_01Nack());
                resposta.Add(0x04, new R00_04ListaDispositivos());
                resposta.Add(0x06, new R00_06ComandoDesconhecido());
                resposta.Add(0x2C, new R04_04RespostaDataHora());
                resposta.Add(0xB, new R01_01DriverAutenticado());
                resposta.Add(0x16, new R02_02RespostaValidacao());
                resposta.Add(0x204, new R05_16RespostaRequisicaoBio());

                // This key is written in decimal, unlike its neighbours; 23 is the same as 0x17.
                resposta.Add(23, new M02_03TimeoutAutorizador());
                resposta.Add(0x29, new M04_01SolicitaDataHora());
                resposta.Add(0x2E, new M04_06DriveAlive());

                #region Manutenção

                resposta.Add(0x33, new M05_01ListaDePermissoesHorarios());
                resposta.Add(0x35, new M05_03ListaCartoes());
                resposta.Add(0x36, new M05_04DeletarListaPermissoesHorarios());
                resposta.Add(0x37, new M05_05ExcluirFeriados());
                resposta.Add(0x38, new M05_06DeleteCartoes());
                resposta.Add(0x3B, new M05_09StatusListaCartao());
                resposta.Add(0x213, new M05_31AtualizaPessoa());
                resposta.Add(0x214, new M05_32ListaCartoesRep());
                resposta.Add(0x215, new M05_33AtualizaListaDispositivo());
                resposta.Add(0x216, new M05_34AtualizaTecnologiaBio());
                resposta.Add(0x217, new M05_35InsereDeleteEmpresa());
                resposta.Add(0x218, new M05_36AtualizaInsereBio());
                resposta.Add(0x219, new M05_37ExcluiBiometria());
                resposta.Add(0x21B, new M05_39ListaSenhasPessoas());
                resposta.Add(0x21C, new M05_40DeletaListaSenhas());

                #endregion


                resposta.Add(0x3D, new M06_01SolicitaStatus());
                resposta.Add(0x3E, new M06_02BloqueiaDispositivo());
                resposta.Add(0x3F, new M06_03DesbloqueiaDispositivo());
                resposta.Add(0x40, new M06_04AtivaEmergencia());
                resposta.Add(0x41, new M06_05DesativaEmergencia());
                resposta.Add(0x42, new M06_06LiberarAcesso());
                resposta.Add(0x43, new M06_07Disable_Digital_Output());
                resposta.Add(0x44, new M06_08_Digital_Input_Status());
                resposta.Add(0x45, new M06_09ColetaEventos());
                resposta.Add(0x269, new M06_17ColetaBio());
                // This entry is added last but is read by key, so its position in the list has no
                // effect on lookup.
                resposta.Add(0x34, new M05_02ListaFeriados());


            }

            return resposta;
        }

        /// <summary>
        /// Método Responsável em Fornecer a Lista de tipos de dispositivos que se comunicam com o Driver Senior
        /// </summary>
        /// <returns></returns>
        public static IDictionary<Utils.CategoriaDispositivo, Dispositivo> GetDispositivo()
        {
            // A new dictionary with new device instances is built on every call, so callers never
            // share device objects through this method.
            IDictionary<Utils.CategoriaDispositivo, Dispositivo> dispositi = new Dictionary<Utils.CategoriaDispositivo, Dispositivo>();
            dispositi.Add(Utils.CategoriaDispositivo.DispositivoGerenciador,
                          new DispositivoGerenciador());
            dispositi.Add(Utils.CategoriaDispositivo.LeitoraUnidadeIdentificacao,
                          new DispositivoLeitor());
            dispositi.Add(Utils.CategoriaDispositivo.DispositivoEntrada,
                          new DispositivoEntrada());
            dispositi.Add(Utils.CategoriaDispositivo.DispositivoSaida,
                          new DispositivoSaida());
            dispositi.Add(Utils.CategoriaDispositivo.ModuloControlador,
                          new DispositivoModuloControlador());

            return dispositi;
        }

        /// <summary>
        /// Converte valor de data para formato em segundos a partir de 01/01/1970
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Valores de data convertida em segundos</returns>
        public static DateTime ConverterNumeroParaData_s(Int64 data)
        {
            DateTime dataF;
            try
            {
                // DateTime.Parse uses the current culture; "1/1/1970" reads the same in day-first
                // and month-first cultures. The result has Kind Unspecified, so no time zone is
                // applied.
                DateTime dataGeracaoDesconto = DateTime.Parse("1/1/1970");
                // Zero and negative inputs both map to the epoch itself. For example, 86400 gives
                // 02/01/1970 00:00:00.
                if (data > 0)
                {
                    dataF = dataGeracaoDesconto.AddSeconds(data);
                }
                else
                {
                    dataF = dataGeracaoDesconto;
                }
                return dataF;
            }
            catch (Exception e)
            {
                // An overflow from AddSeconds on a very large value lands here and returns
                // DateTime.MinValue, not the epoch.
                LOGManager.GetInstance().GravaLogException(e);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converte valor de data para formato em milesegundos a partir de 01/01/1970
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Valores de data convertida em milesegundos</returns>
        public static DateTime ConverterNumeroParaData(Int64 data)
        {
            DateTime dataF;
            try
            {
                DateTime dataGeracaoDesconto = DateTime.Parse("1/1/1970");
                // Same rule as the seconds version, but in milliseconds. For example, 1500 gives
                // 1970-01-01 00:00:01.5.
                if (data > 0)
                {
                    dataF = dataGeracaoDesconto.AddMilliseconds(data);
                }
                else
                {
                    dataF = dataGeracaoDesconto;
                }
                return dataF;
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converte valor de data para formato em segundos a partir de 01/01/1970
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Valores de data convertida em segundos</returns>
        public static DateTime ConverterNumeroParaData(Int32 data)
        {
            DateTime dataF;
            try
            {
                DateTime dataGeracaoDesconto = DateTime.Parse("1/1/1970");
                // Unlike the Int64 overloads, negative values are not clamped here, so -60 gives
                // 31/12/1969 23:59:00.
                dataF = dataGeracaoDesconto.AddSeconds(data);
                return dataF;
            }
            catch (Exception e)
            {
                LOGManager.GetInstance().GravaLogException(e);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converte valor de data formato numerico a partir de 01/01/1970
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Valores de data convertida em numerico inteiro a partir de 01/01/1970</returns>
        public static int ConverterDataParaNumero(DateTime data)
        {

            TimeSpan timeSpan;
            try
            {
                timeSpan = new TimeSpan(DateTime.Parse("01/01/1970").Ticks);
                // Dates at or before the epoch return 0.
                if (data.Subtract(DateTime.Parse("01/01/1970")).TotalSeconds > 0)
                {
                    // Subtracting the epoch's ticks as a TimeSpan gives a DateTime whose Ticks
                    // equal the elapsed time. For example, 02/01/1970 gives 86400.
                    DateTime timeSpan1 = data.Subtract(timeSpan);
                    // The cast to int overflows without an error once the date passes roughly
                    // 2038, and the result wraps to a negative number. Despite its name, this
                    // variable holds seconds, not days.
                    int dias = (int)(timeSpan1.Ticks / TimeSpan.TicksPerSecond);
                    return dias;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// Converte valor de data formato numerico a partir de 01/01/1970
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Valores de data convertida em numerico inteiro a partir de 01/01/1970</returns>
        public static Int64 ConverterDataParaNumeroLong(DateTime data)
        {
            TimeSpan timeSpan;
            try
            {
                // There is no epoch guard here. A date before 1970 makes Subtract throw, and the
                // catch returns 0.
                timeSpan = new TimeSpan(DateTime.Parse("01/01/1970").Ticks);
                DateTime timeSpan1 = data.Subtract(timeSpan);
                Int64 dias = (Int64)(timeSpan1.Ticks / TimeSpan.TicksPerSecond);
                return dias;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Converte Valor de numerico para hora
        /// </summary>
        /// <param name="numero"></param>
        /// <returns></returns>
        public static TimeSpan ConverterNumeroParaHora(short numero)
        {
            // The input is in minutes from midnight. The days part is dropped, so 1500 (25h) gives
            // 01:00:00. A negative value makes AddMinutes throw, because it would go before
            // DateTime.MinValue.
            DateTime dt = new DateTime();
            dt = dt.AddMinutes(numero);
            TimeSpan time = new TimeSpan(dt.Hour, dt.Minute, dt.Second);

            return time;
        }
        #endregion
    }
}
