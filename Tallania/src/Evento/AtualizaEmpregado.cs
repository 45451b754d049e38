using Tallania.Entidades;



namespace Tallania.Evento

{
    /// <summary>
    /// Event that carries an employee update for one device together with the operation asked for.
    /// </summary>
    public class AtualizaEmpregado : Evento

    {

        private int dispositivo;

        private Empregado empregado;

        private int operacao;





        /// <summary>

        /// Propriedade que retorna o dispositivo

        /// </summary>

        public int Dispositivo

        {

            get { return dispositivo; }

            set { dispositivo = value; }

        }



        /// <summary>

        /// Propriedade que retorna o empregado

        /// </summary>

        public Empregado Empregado

        {

            get { return empregado; }

            set { empregado = value; }

        }



        /// <summary>

        /// Propriedade que retorna a operação que foi rquisitada para o empregado

        /// </summary>

        public int Operacao

        {

            get { return operacao; }

            set { operacao = value; }

        }





        /// <summary>

        /// Método construtor do evento AtualizaEmpregado

        /// </summary>

        public AtualizaEmpregado(byte numero, int dispositivo, Empregado empregado, int operacao)

        {

            this.dispositivo = dispositivo;

            this.NumeroMensagem = numero;

            this.empregado = empregado;

            this.operacao = operacao;

        }
    }
}
