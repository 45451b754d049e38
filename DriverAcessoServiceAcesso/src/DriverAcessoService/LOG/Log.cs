using System;
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;

namespace DriverAcessoService.LOG
{
    /// <summary>
    /// Classe de LOG do aplicativo
    /// </summary>
    public class Log
    {
        #region "Propriedade"
        /// <summary>
        /// Variável singleton para objeto log
        /// </summary>
        private static Log logs;
        /// <summary>
        /// log Singleton
        /// </summary>
        public static Log Logs
        {
            get { return logs; }
            set { logs = value; }
        }

        #endregion

        #region "Atributos"

        /// <summary>
        /// Objeto LogGeral
        /// </summary>
        private LogGeral logGeral = null;

        /// <summary>
        /// Objeto de Log de erro
        /// </summary>
        private LogException logErro = null;

        #endregion

        #region "Métodos"

        /// <summary>
        /// The general log is written only when it is switched on in Registro. Its writer is
        /// created the first time it is needed.
        /// </summary>
        public void GravarLogGeral(string Metodo)
        {
            if (Registro.getInstance().GravarLogGeral)
            {
                if (logGeral == null)
                {
                    logGeral = new LogGeral();
                }
                logGeral.IniciarGravacao(Metodo);
            }
        }

        /// <summary>
        /// Grava LOG do Inner
        /// </summary>
        /// <param name="InnerAtual">Inner Atual</param>
        /// <param name="Mensagem">Mensagem</param>
        public void GravarLogInner(DriverAcessoService.Acesso.Entidades.AbstractInner InnerAtual, string Mensagem, bool ExibirTempo)
        {
            // A logging failure is written to the error log and never reaches the state that
            // called it.
            try
            {
                if (Registro.getInstance().GravarLogInner)
                {

                    string texto = "";
                    texto = MontarLogInner(InnerAtual, Mensagem, ExibirTempo);
                    // NumeroInner is set on each call so that each terminal's own log always
                    // carries its device number.
                    InnerAtual.InfoLog.NumeroInner = InnerAtual.Dispositivo;
                    InnerAtual.InfoLog.IniciarGravacao(texto);
                }
            }
            catch (Exception erro)
            {
                GravaLogException(erro);
            }
        }

        /// <summary>
        /// Grava um LOG com mensagem de erro
        /// </summary>
        /// <param name="erro">Mennsagem de Erro</param>
        public void GravaLogException(Exception erro)
        {
            // Failures while writing an error log are swallowed, so the error log can never throw
            // or call itself again.
            try
            {
                if (logErro == null)
                {
                    logErro = new LogException();
                }
                string texto = "Erro: " + erro.Message;
                    texto =   texto + "\r\nTrace " + erro.StackTrace;

                logErro.IniciarGravacao(texto);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Monta uma mensagem de log para encaminhar para a formatacao de log
        /// </summary>
        /// <param name="InnerAtual">Inner Atual</param>
        /// <param name="Mensagem">Mensagem </param>
        private string MontarLogInner(DriverAcessoService.Acesso.Entidades.AbstractInner InnerAtual, string Mensagem, bool ExibirTempo)
        {
            string retorno = "";
            // A null terminal gives a short fixed entry. Otherwise the state name is padded to 45
            // characters and the message to 40, so the columns line up.
            if(InnerAtual != null)
            {
                if (ExibirTempo)
                {
                    // The time shown is counted from AguardaMensagem, in seconds with three
                    // decimals. For example, 1.234 seg(s) after a denial message.
                    retorno = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Estado: " + InnerAtual.EstadoAtual.GetType().Name.ToString().PadRight(45, ' ') + " - " + Mensagem.PadRight(40, ' ') + " : " + string.Format("{0:0.000}", Math.Abs(DateTime.Now.Subtract(InnerAtual.AguardaMensagem).TotalSeconds)) + " seg(s)";
                }
                else
                {
                    retorno = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Estado: " + InnerAtual.EstadoAtual.GetType().Name.ToString().PadRight(45, ' ') + " - " + Mensagem.PadRight(40, ' ');
                }
            }
            else
            {
                retorno = "LOG:" + DateTime.Now.ToString("HH:mm:ss fff") + " Estado: Inner Alterado ";
            }
            return retorno;
        }



        /// <summary>
        /// Retorna a instancia do objeto LOG
        /// </summary>
        /// <returns>Retorna a instancia do Log</returns>
        public static Log GetInstance()
        {
            // The singleton is created lazily without a lock.
            if (Logs == null)
            {
                Logs = new Log();
            }
            return Logs;
        }


        /// <summary>
        /// Metodo usado para notifica Erro
        /// </summary>
        /// <param name="InnerID">InnerID</param>
        /// <param name="erro">Erro</param>
        public void GravaLogException(int InnerID,String Erro)
        {
            // If writing fails, the failure is passed to the other overload, which swallows its
            // own errors.
            try
            {
                if (logErro == null)
                {
                    logErro = new LogException();
                }
                logErro.IniciarGravacao("** Dispositivo: " + InnerID + " - " + Erro);
            }
            catch (Exception erro)
            {
                GravaLogException(erro);
            }
        }

        #endregion

        #region delegates

        /// <summary>
        /// Delegate responsável por encapsular o envio do objeto a ser gravado no log de Inner. 
        /// </summary>
        /// <param name="conteudo">String de conteúdo do log do inner</param>
        private delegate void DelegarLogInner(string conteudo);

        #endregion

    }
}
