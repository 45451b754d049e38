using System;


using System.Collections.Generic;


using System.Threading;

using Tallania.DriverCliente;

using Tallania.Entidades;





namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>

    /// Classe que representa a mensagem recebida R05_06 do protocolos senior

    /// </summary>

    public class M05_06DeleteCartoes : MsgRespostaSenior
    {

        /// <summary>

        /// Método construtor da classe M05_06DeleteCartoes

        /// </summary>

        public M05_06DeleteCartoes()
            : base()
        {
            // This message asks for a reply to the sender once it has been received.
            this.RespondeMensagemRecebida = true;
        }





        /// <summary>

        /// Metodo que envia uma informação para uma Thread tratar. 

        /// </summary>

        public override void FormarRetorno()
        {
            try
            {

                // Copies the message into a new object so the pool thread works on its own copy.
                M05_06DeleteCartoes msg = new M05_06DeleteCartoes();
                msg.Conteudo = this.Conteudo;
                msg.Numero = this.Numero;
                msg.BufferOriginal = this.BufferOriginal;
                msg.TamanhoCabecalho = this.TamanhoCabecalho;
                msg.Mensagem = this.Mensagem;
                msg.TamanhoMensagem = this.TamanhoMensagem;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(ExecutarThread), msg);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        /// <summary>

        /// Metodo que executa em uma Thread e chama um evento que contem suas informacoes para os clientes.

        /// Metodo que trata informacoes de uma mensagem recebida.

        /// </summary>

        /// <param name="o">Classe que contem as informações da mensagem recebida.</param>

        private void ExecutarThread(object o)
        {

            try
            {

                Thread.Sleep(1);
                M05_06DeleteCartoes mensagem = (M05_06DeleteCartoes)o;



                byte numero = mensagem.Numero;
                byte[] Conteudo = new byte[mensagem.Conteudo.Length];

                Array.Copy(mensagem.Conteudo, Conteudo, mensagem.Conteudo.Length);


                Int32 dispositivo = BitConverter.ToInt32((DeslocaArrayBytesNumeros(ref Conteudo, 4)), 0);

                // The count comes straight from the message; a count larger than the bytes present
                // makes the next 8-byte read fail.
                Int32 quantidadeCartoes = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref Conteudo, 4), 0);

                List<Cartao> cartoes = new List<Cartao>();

                for (int i = 0; i < quantidadeCartoes; i++)
                {
                    Cartao c = new Cartao();
                    // Card numbers are kept as the decimal text of a 64-bit value, so leading
                    // zeros are not kept.
                    c.NumeroCartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref Conteudo, 8), 0).ToString();
                    cartoes.Add(c);
                }

                Driver.RaiseM05_06DeleteCartoes(numero, cartoes, dispositivo);

            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M05_06DeteteCartoes -> " + ex.Message));
                // The error is logged and not propagated out of the pool thread.
            }

        }

    }

}
