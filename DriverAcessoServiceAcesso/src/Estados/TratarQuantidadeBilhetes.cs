/*
 * Reads the terminal's 2-byte count of stored off-line tickets and chooses the next state. A
 * positive count moves to ColetarBilhetes. A zero or negative count closes collection and moves to
 * ConfigurarOnline. Any other length goes to ValidarRetorno, and exceptions lead to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarQuantidadeBilhetes : AbstractEstados
    {
        private static TratarQuantidadeBilhetes tratar = null;

        public static TratarQuantidadeBilhetes getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarQuantidadeBilhetes();
            }

            return tratar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (innerAtual.Pacote.Length == 2)
                {
                    // Reverses in place, so innerAtual.Pacote itself changes. On a little-endian
                    // host {0x01, 0x02} becomes {0x02, 0x01} and ToInt16 reads 0x0102 = 258. A
                    // first byte of 0x80 or more gives a negative count, which takes the else
                    // branch.
                    Array.Reverse(innerAtual.Pacote);
                    innerAtual.QuantidadeBilhetesOff = BitConverter.ToInt16(innerAtual.Pacote, 0);
                    Log.GetInstance().GravarLogInner(innerAtual, (innerAtual.QuantidadeBilhetesOff + " bilhetes para coletar"), false);
                    if (innerAtual.QuantidadeBilhetesOff > 0)
                    {
                        innerAtual.AguardaColeta = DateTime.Now;
                        innerAtual.EstadoAtual = ColetarBilhetes.getInstance();
                    }
                    else
                    {
                        RegistrarFimColeta(innerAtual);
                        innerAtual.EstadoAtual = ConfigurarOnline.getInstance();
                    }
                }
                else
                {
                    ValidarRetorno(false, innerAtual, SolicitarQuantidadeBilhetes.getInstance());
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
