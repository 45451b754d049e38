/*
 * Handles a device waiting for its next ticket. When tickets are queued, the first one is checked
 * against the accepted origin and complement codes. An accepted ticket, still in the queue, is
 * passed to SolicitarAcesso.CarregarInformacoesAcesso, and any other ticket is rejected as an
 * incorrect procedure. With no ticket, access is denied once TempoAguardaAcessoFuncao seconds have
 * passed since AguardaAcessoFuncao. Any exception is logged and sends the device to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardandoAcessoFuncao : AbstractEstados
    {
        private static AguardandoAcessoFuncao aguarda;
        /// <summary>
        /// One SolicitarAcesso instance, held by the singleton, serves every device that reaches
        /// this state.
        /// </summary>
        SolicitarAcesso solicita = new SolicitarAcesso();

        public static AguardandoAcessoFuncao getInstance()
        {
            if (aguarda == null)
            {
                aguarda = new AguardandoAcessoFuncao();
            }
            return aguarda;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (VerificaTempoEnvioPingOnline(innerAtual))
                {
                    return;
                }

                if (innerAtual.Bilhetes.Count > 0)
                {


                    bool comandoCorreto = true;



                    // The accepted combinations are origin 1 with complement 0x23; complement
                    // 0xFF, 0x42 or 0x43 with any origin; and origin 2, 3 or 0x0C with any
                    // complement. The empty branches only keep comandoCorreto true.
                    if (innerAtual.Bilhetes[0].Origem == 1 && innerAtual.Bilhetes[0].Complemento == 0x23)
                    {

                    }

                    else if (innerAtual.Bilhetes[0].Complemento == 0xFF)
                    {

                    }
                    else if (innerAtual.Bilhetes[0].Complemento == 0x42)
                    {

                    }
                    else if (innerAtual.Bilhetes[0].Complemento == 0x43)
                    {

                    }

                    else if (innerAtual.Bilhetes[0].Origem == 2)
                    {

                    }

                    else if (innerAtual.Bilhetes[0].Origem == 3)
                    {

                    }

                    else if (innerAtual.Bilhetes[0].Origem == 0x0C)
                    {
                    }


                    else
                    {

                        AcessoNegado(innerAtual, "  PROCEDIMENTO      INCORRETO");
                        innerAtual.AcessoAtual.FuncaoSelecionada = 0;
                        // AcessoNegado has already set TIMEOUT and removed the ticket. This line
                        // overrides the status, so a wrong ticket ends with Nenhum while a timeout
                        // keeps TIMEOUT.
                        innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.Nenhum;

                        comandoCorreto = false;
                    }

                    if (comandoCorreto)
                    {
                        solicita.CarregarInformacoesAcesso(innerAtual, comunicacao);
                    }
                }
                else
                {

                    if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaAcessoFuncao).TotalSeconds) >= innerAtual.TempoAguardaAcessoFuncao)
                    {
                        AcessoNegado(innerAtual, "Tempo Esgotado");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }

        }

        /// <summary>
        /// Chains BipLongo and then MensagemAcessoNegado, stamps AguardaMensagem with the current
        /// time and drops the first ticket if there is one.
        /// </summary>
        private void AcessoNegado(AbstractInner innerAtual, string mensagem)
        {
            innerAtual.EstadoAtual = BipLongo.getInstance();
            innerAtual.EstadoSubsequente = MensagemAcessoNegado.getInstance();
            innerAtual.AcessoAtual.EstatusLiberacao = Enumeradores.FLiberaAcesso.TIMEOUT;
            innerAtual.AguardaMensagem = DateTime.Now;
            innerAtual.AcessoAtual.Mensagem = mensagem;
            if (innerAtual.Bilhetes.Count > 0)
            {
                innerAtual.Bilhetes.RemoveAt(0);
            }
        }
    }
}
