/*
 * Asks a terminal for its biometric user list with command 222, expecting a reply of the length
 * held in Templates.TamanhoPacoteRecebido. The terminal then waits in AguardarComando, with
 * TratarListaUsuarioBio set to handle the data that comes back. Any exception is logged and moves
 * the terminal to Reconectar.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.Acesso.ModeloBio;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class SolicitarListaUsuarios : AbstractEstados
    {
        private static SolicitarListaUsuarios solicita;

        public static SolicitarListaUsuarios getInstance()
        {
            if (solicita == null)
            {
                solicita = new SolicitarListaUsuarios();
            }
            return solicita;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                innerAtual.EstadoAtual = AguardarComando.getInstance();
                innerAtual.ProximoEstado = TratarListaUsuarioBio.getInstance();
                // ReceberDados gets the opcode and the expected packet length. Its result goes to
                // ValidarRetorno with this state.
                base.ValidarRetorno(comunicacao.ReceberDados(innerAtual.IP, 222, innerAtual.Templates.TamanhoPacoteRecebido), innerAtual, this);
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
