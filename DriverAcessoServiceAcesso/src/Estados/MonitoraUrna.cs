/*
 * Handles the first record of innerAtual.Bilhetes on each pass where VerificaTempoEnvioPingOnline
 * returns false, choosing by its Origem. Origin 5 sets DesistenciaAcesso, notifies in online mode
 * and moves to AguardaRespostaNotificacao. Origin 20 sets DesistenciaAcesso with the message "URNA
 * CHEIA", moves to MensagemAcessoNegado and notifies. Origin 7 moves to LiberaGiro. Exceptions are
 * logged and lead to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class MonitoraUrna : AbstractEstados
    {
        private static MonitoraUrna monitora;
        public static MonitoraUrna getInstance()
        {
            if (monitora == null)
            {
                monitora = new MonitoraUrna();
            }
            return monitora;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                if (!VerificaTempoEnvioPingOnline(innerAtual))
                {
                    if (innerAtual.Bilhetes.Count > 0)
                    {
                        // Only the first record is examined per pass; origin 6 and any other
                        // unhandled origin drop the record from the list.
                        switch (innerAtual.Bilhetes[0].Origem)
                        {
                            // Unlike every other case, this one leaves the record in Bilhetes.
                            case 5:
                                {
                                    innerAtual.AcessoAtual.RetornoAcesso = Enumeradores.SubRetornoSenior.DesistenciaAcesso;
                                    innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                                    innerAtual.EstadoAtual = AguardaRespostaNotificacao.getInstance();
                                    break;
                                }
                            // Message, next state and Origem 20 are all set before
                            // NotificarAcesso. The record is removed only after that call returns,
                            // so a throw there leaves the record in place, and the catch sets
                            // Reconectar.
                            case 20:
                                {
                                    innerAtual.AcessoAtual.RetornoAcesso = Enumeradores.SubRetornoSenior.DesistenciaAcesso;
                                    innerAtual.AcessoAtual.Mensagem = "URNA CHEIA";
                                    innerAtual.EstadoAtual = MensagemAcessoNegado.getInstance();
                                    innerAtual.AcessoAtual.Origem = 20;
                                    innerAtual.NotificarAcesso(Enumeradores.modoComunicacao.MODO_ON_LINE);
                                    innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                                    break;
                                }
                            // Sends no notification; only the state changes and the record is
                            // dropped.
                            case 7:
                                {
                                    innerAtual.EstadoAtual = LiberaGiro.getInstance();
                                    innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                                    break;
                                }
                            case 6:
                            default:
                                {
                                    innerAtual.Bilhetes.Remove(innerAtual.Bilhetes[0]);
                                    break;
                                }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
