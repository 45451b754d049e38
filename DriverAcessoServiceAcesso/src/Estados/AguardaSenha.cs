/*
 * Checks a password typed after a card read. On each pass, unless VerificaTempoEnvioPingOnline
 * returns true, it takes the oldest ticket. Access is granted, with LiberarAcesso next, only when
 * Origem is 1, Complemento is 35 or 255 and the card digits verify against AcessoAtual.Senha; any
 * other ticket denies through AcessoNegado. With no ticket waiting, it denies once
 * TempoAguardaSenha seconds have passed since AguardaSenha.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;

namespace DriverAcessoService.Acesso.Estados
{
    public class AguardaSenha:AbstractEstados
    {

        private static AguardaSenha aguarda;

        private Criptografia tratamentoCripto = new Criptografia();

        public static AguardaSenha getInstance()
        {
            if (aguarda == null)
            {
                aguarda = new AguardaSenha();
            }

            return aguarda;
        }

        public override void Processar(AbstractInner innerAtual, ref Acesso.ComunicacaoInner comunicacao)
        {
            try
            {
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    if (innerAtual.Bilhetes.Count > 0)
                    {

                        if (innerAtual.Bilhetes[0].Origem == 1)
                        {
                            if (innerAtual.Bilhetes[0].Complemento == 35 || innerAtual.Bilhetes[0].Complemento == 255)
                            {
                                // Cartao is zero-padded to six characters before the check, e.g.
                                // "123" becomes "000123".
                                if (!tratamentoCripto.Verificar(innerAtual.Bilhetes[0].Cartao.PadLeft(6, '0'), innerAtual.AcessoAtual.Senha))
                                {
                                    AcessoNegado(innerAtual);

                                }
                                else
                                {
                                    innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.Permitido;
                                    innerAtual.EstadoAtual = LiberarAcesso.getInstance();
                                }
                            }
                            else
                            {
                                AcessoNegado(innerAtual);
                            }
                        }
                        else
                        {
                            AcessoNegado(innerAtual);

                        }

                        // The ticket is dropped whatever the outcome, so each entry is judged
                        // once.
                        innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                    }
                    else
                    {
                        // Math.Abs also counts a clock set backwards; e.g. TempoAguardaSenha 10
                        // and a start 12 seconds ago denies access.
                        if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaSenha).TotalSeconds) >= innerAtual.TempoAguardaSenha)
                        {
                            AcessoNegado(innerAtual);

                        }


                    }
                }

            }
            catch (Exception ex)
            {

                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }

        /// <summary>
        /// Plays a long beep first, then shows the denial message through EstadoSubsequente, and
        /// records NegadoSenhaInvalida with a 32-character display text.
        /// </summary>
        private static void AcessoNegado(AbstractInner innerAtual)
        {
            innerAtual.EstadoAtual = BipLongo.getInstance();
            innerAtual.EstadoSubsequente = MensagemAcessoNegado.getInstance();
            innerAtual.AcessoAtual.RetornoAcesso = SubRetornoSenior.NegadoSenhaInvalida;
            innerAtual.AcessoAtual.Mensagem = Utils.StringDisplay32("  Acesso Negado Senha Incorreta");
        }
    }
}
