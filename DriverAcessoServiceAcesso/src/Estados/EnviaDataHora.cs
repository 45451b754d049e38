/*
 * Sends command 117 with six bytes taken from AtualizacaoDataHora, then waits in AguardarComando
 * for the reply before going on to EstadoSubsequente. ValidarEnvio either stamps
 * AguardaEnvioComando, which AguardarComando times out against, or re-enters this state for
 * another try. Logging and the "Relógio atualizado" notification happen only after a successful
 * send.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using Tallania.Entidades;

namespace DriverAcessoService.Acesso.Estados {
    


public class EnviaDataHora : AbstractEstados {

	private static EnviaDataHora envia;
	

	public static EnviaDataHora getInstance() {
		if (envia == null) {
			envia = new EnviaDataHora();
		}
		return envia;
	}

	public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao) {

		try {
			// Set before sending so that ValidarEnvio can overwrite both states on failure.
			innerAtual.ProximoEstado = innerAtual.EstadoSubsequente;
			innerAtual.EstadoAtual = AguardarComando.getInstance();
			byte[] data = new byte[]{
					(byte) innerAtual.AtualizacaoDataHora.Day,
					(byte) innerAtual.AtualizacaoDataHora.Month,
					(byte) (innerAtual.AtualizacaoDataHora.Year - 2000),
					(byte) innerAtual.AtualizacaoDataHora.Hour,
					(byte) innerAtual.AtualizacaoDataHora.Minute,
					(byte) innerAtual.AtualizacaoDataHora.Second
					};
			bool retorno = comunicacao.EnviarDados(innerAtual.IP, (byte) 117,
					data, (byte) 0);
			if (ValidarEnvio(retorno, innerAtual, getInstance())) {
				Log.GetInstance().GravarLogInner(innerAtual,
						"Atualização Data/Hora - Data/Hora Enviada: " + innerAtual.AtualizacaoDataHora, false);

				NotificacaoDAO.getInstance().Adicionar(new Notificacao(innerAtual.Dispositivo, "Relógio atualizado"));
			}

		} catch (Exception e) {
			Log.GetInstance().GravaLogException(
					innerAtual.Dispositivo, e.Message + e.StackTrace);
			innerAtual.EstadoAtual = Reconectar.getInstance();
		}
	}

	public bool ValidarEnvio(bool retorno, AbstractInner innerAtual, AbstractEstados estadoAtual) {

		if (retorno) {
			innerAtual.TentativasEnvioComando = 0;
			innerAtual.AguardaEnvioComando = DateTime.Now;
		} else {
			// Post-increment: with the count at 0, failures re-enter this state three times and
			// the fourth in a row goes to Reconectar; the count is reset only on success.
			if (innerAtual.TentativasEnvioComando++ < 3) {
				innerAtual.EstadoAtual = estadoAtual;
			} else {
				innerAtual.EstadoAtual = Reconectar.getInstance();
				innerAtual.ProximoEstado = Reconectar.getInstance();
			}
		}
		return retorno;
	}
}
}
