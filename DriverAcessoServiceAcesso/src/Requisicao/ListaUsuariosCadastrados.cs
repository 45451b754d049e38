using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Opcional - solicitar lista de usuários cadastrados
    /// </summary>
    public class ListaUsuariosCadastrados : AbstractRequisicaoBio
    {
        /// <summary>
        /// Trata a resposta do comando de lista de usuários cadastrados.
        /// </summary>
        /// <param name="innerAtual">Inner que recebeu o comando</param>
        /// <param name="bytes">Bytes de resposta do Inner</param>
        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            // Firmware above 5.xx puts one extra byte before the result code, so every index below
            // is shifted by this offset; 5.xx itself and older read from index 0.
            int deslocamento = innerAtual.Firmware.VersaoAlta > 5 ? 1 : 0;
            if (bytes[deslocamento] == 1)
            {
                innerAtual.TentativasBio = 0;
                // Returning to SolicitarListaUsuarios keeps the page loop going after a successful
                // packet.
                innerAtual.EstadoAtual = Estados.SolicitarListaUsuarios.getInstance();

                // Packet size is big-endian over two bytes: for example 0x01 and 0x2C give 1 * 256
                // + 44 = 300.
                innerAtual.Templates.TamanhoPacoteRecebido = (bytes[deslocamento + 3] * 256) + bytes[deslocamento + 4];
                // Advancing the packet number here makes the next request ask for the following
                // page, because EnviarRequisicao sends Templates.NumeroPacote as it stands.
                innerAtual.Templates.NumeroPacote++;
                innerAtual.Templates.NumeroUltimoPacote = bytes[deslocamento + 2];
                innerAtual.TentativasBio = 0;
            }
            else
            {
                //Se retornar 0 significa que está processando, aguarde os bytes novamente...
                if (bytes[deslocamento] == 0)
                    ValidarProcessandoComando(innerAtual);
                else
                    ValidarRespostaRequisicao(innerAtual, bytes[deslocamento]);
            }
        }
        /// <summary>
        /// Envia requisição para o modo de comunicação atual do equipamento.
        /// </summary>
        /// <param name="innerAtual"></param>
        /// <param name="comunica"></param>
        /// <returns></returns>
        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            try
            {
                //Verifica se é hora de enviar o ping online.
                if (!innerAtual.EstadoAnterior.VerificaTempoEnvioPingOnline(innerAtual))
                {
                    ItemRequisicaoBio item = new ItemRequisicaoBio();
                    // Clearing old tickets first means TratarRespostaBilhete only sees answers to
                    // this request.
                    innerAtual.BilhetesBio.Clear();

                    // Below 5.xx the answer has to be polled with a separate response request;
                    // 5.xx and later answer through a bio ticket.
                    if (innerAtual.Firmware.VersaoAlta < 5)//Versões inferiores a 5.xx
                    {
                        innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
                        innerAtual.ProximoEstado = Estados.SolicitaRespostaRequisicao.getInstance();
                    }
                    else//5.xx ou superior
                    {
                        innerAtual.ProximoEstado = Estados.TratarBilheteBio.getInstance();
                    }

                    innerAtual.EstadoAtual = Estados.AguardarComando.getInstance();

                    // Starting value for the command byte, which MontarSolicitarListaUsuarios may
                    // replace through ref before it is sent.
                    byte comando = 120;

                    byte[] dados = MultBio.MontarSolicitarListaUsuarios(
                        DefinirTecnologia(innerAtual),
                        innerAtual.Templates.NumeroPacote,
                        ref comando
                        );

                    return comunica.EnviarDados(innerAtual.IP, comando, dados);
                }
                else
                {
                    // When the online ping is due, nothing is sent and true is returned, so the
                    // caller does not treat the skip as a failure.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + " " + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Trata a resposta recebida via bilhete
        /// </summary>
        /// <param name="innerAtual"></param>
        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
            if (innerAtual.BilhetesBio.Count > 0)
            {
                //1.xx.xx in BP_IO_GET_USER
                //(cmd)(res)(numPacote)(tamanhoPacote - 2 bytes)
                if (innerAtual.BilhetesBio[0].Resposta == 1)
                {
                    innerAtual.TentativasBio = 0;
                    innerAtual.EstadoAtual = Estados.SolicitarListaUsuarios.getInstance();
                    // The ticket's Retorno holds no result byte, so the packet size sits at
                    // indexes 2 and 3 (big-endian) and the last packet number at index 1.
                    innerAtual.Templates.TamanhoPacoteRecebido = (innerAtual.BilhetesBio[0].Retorno[2] * 256) + innerAtual.BilhetesBio[0].Retorno[3];
                    innerAtual.Templates.NumeroPacote++;
                    innerAtual.Templates.NumeroUltimoPacote = innerAtual.BilhetesBio[0].Retorno[1];

                    innerAtual.TentativasBio = 0;
                }
                else
                {
                    //0 – Processando, aguarde a resposta (envie apenas o comando de resposta no
                    //BP_IO_REQDATA que referencia o comando com a lógica do cmd que foi enviado)
                    //<>0 – Houve erro na requisição
                    Tratarfalha(innerAtual, innerAtual.BilhetesBio[0].Resposta);
                }

                // Only the ticket just handled is removed; any further tickets are handled on
                // later calls.
                innerAtual.BilhetesBio.RemoveAt(0);
            }
            else
            {
                // With no ticket after more than 3 seconds the request is sent again. Math.Abs
                // also covers a clock that has moved backwards.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaTempoBilhete).TotalSeconds) > 3)
                    innerAtual.EstadoAtual = Estados.RequisicaoBio.getInstance();
            }
        }
        /// <summary>
        /// Tratar falha em qualquer tipo de comunicação.
        /// </summary>
        /// <param name="innerAtual"></param>
        /// <param name="resposta"></param>
        private void Tratarfalha(AbstractInner innerAtual, byte resposta)
        {
            if (resposta == 0)
            {
                ValidarProcessandoComando(innerAtual);
            }
            else
            {
                ValidarRespostaRequisicao(innerAtual, resposta);
            }
        }
        /// <summary>
        /// Informações do comando Biometrico.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "10 (Lista de usuários cadastrados)";
        }
    }
}
