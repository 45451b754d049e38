/*
 * Parses a card-list reply off the caller's thread and hands the result to the driver as a list of
 * Cartao objects. FormarRetorno copies the received fields into a new instance and queues it on
 * the thread pool. ExecutarThread reads the content in a fixed field order and calls
 * Driver.RaiseM05_03ListaCartoes. A parse failure is only logged, so no event is raised for that
 * message.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;
using Tallania.LOG;
using System.Threading;


namespace Tallania.DriverCliente.Recepcao
{
    /// <summary>
    /// Tipo: 0x05, Subtipo: 0x03
    /// Classe 0x05 para Usuario.
    /// Trata a resposta da solicitação da lista de cartões de todos os usuários informado pelo 05 02.
    /// Essa resposta conterá todos os cartões do dispositivo do tipo solicitado: Não permitido(tecnologias não utilizadas) / Autorizado / Autorizado Escrow / Desativados / Pânico
    /// </summary>

    public class M05_03ListaCartoes : MsgRespostaSenior
    {
        public M05_03ListaCartoes()
            : base()
        {
            // RespondeMensagemRecebida is set to true for every instance, including the copy built
            // in FormarRetorno.
            this.RespondeMensagemRecebida = true;
        }

         /// <summary>
        /// Monta o retorno resposta a uma solicitação
        /// </summary>
        public override void FormarRetorno()
        {
            try
            {
                M05_03ListaCartoes ack = new M05_03ListaCartoes();

                ack.Conteudo = this.Conteudo;
                ack.Numero = this.Numero;
                ack.BufferOriginal = this.BufferOriginal;
                ack.TamanhoCabecalho = this.TamanhoCabecalho;
                ack.Mensagem = this.Mensagem;
                ack.TamanhoMensagem = this.TamanhoMensagem;


                // The worker gets its own instance to read, and FormarRetorno returns before any
                // parsing is done.
                ThreadPool.QueueUserWorkItem(ExecutarThread, ack);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void ExecutarThread(Object o)
        {
            try
            {
                Thread.Sleep(1);
                M05_03ListaCartoes msg = (M05_03ListaCartoes)o;
                byte numero = msg.Numero;
                // Parsing works on a copy, so the by-ref reads below change this local array and
                // leave msg.Conteudo as it was received.
                Byte[] array = new Byte[msg.Conteudo.Length];
                Array.Copy(msg.Conteudo, array, msg.Conteudo.Length);

                // The fixed part is 10 bytes: list type (1), partial flag (1), device (4) and card
                // count (4). Both 4-byte values go through DeslocaArrayBytesNumeros before
                // BitConverter.
                Int32 tipoLista = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
                Int32 parcial = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
                Int32 dispositivo = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
                Int32 quantidadeCartao = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
                List<Cartao> listaCartao = new List<Cartao>();

                for (int i = 0; i < quantidadeCartao; i++)
                {
                    // Each card takes 11 bytes plus its text: number (8 bytes, kept as a decimal
                    // string), technology (1), card type (1), text length (1), then that many text
                    // bytes, which are skipped. A card with 3 text bytes takes 14 bytes.
                    Cartao cartao = new Cartao();
                    cartao.NumeroCartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref array, 8), 0).ToString();
                    cartao.Tecnologia = DeslocaArrayBytes(ref array, 1)[0];
                    cartao.TipoCartao = DeslocaArrayBytes(ref array, 1)[0];
                    Int32 quantidadeTexto = DeslocaArrayBytes(ref array, 1)[0];
                    DeslocaArrayBytes(ref array, quantidadeTexto);
                    listaCartao.Add(cartao);
                    Thread.Sleep(1);
                } 
                Driver.RaiseM05_03ListaCartoes(numero, listaCartao, dispositivo, parcial, tipoLista);
             
            }
            catch (Exception ex)
            {
                Tallania.LOG.LOGManager.GetInstance().GravaLogException(new Exception("M05_03ListaCartoes (Rede perdendo pacotes de dados) -> " + ex.Message));
            }
        }
    }
}
