/*
 * Polling state entered after a command is sent; it times out against AguardaEnvioComando, which a
 * successful send stamps. Past Utils.AGUARDA_COMANDO seconds it forces a reconnect; past 5 seconds
 * after a SolicitaDataHora request it records a notification and moves on to SolicitarFirmware.
 * Otherwise it leaves the state unchanged.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;

namespace DriverAcessoService.Acesso.Estados {
    


public class AguardarComando : AbstractEstados {

	private static AguardarComando aguardar;

	public static AguardarComando getInstance() {
		if (aguardar == null) {
			aguardar = new AguardarComando();
		}
		return aguardar;
	}

	public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao) {
		try {
			// Math.Abs makes a clock moved backwards count as elapsed time too.
			if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaEnvioComando).TotalSeconds) > Utils.AGUARDA_COMANDO) {
				Console.WriteLine(" Vai reconectar em Estado Anterior " + innerAtual.EstadoAnterior.GetType().Name
						+ "Estado Sobsequente " + innerAtual.EstadoSubsequente.GetType().Name);
				innerAtual.EstadoAtual = Reconectar.getInstance();
			} else {
				// Only reached while AGUARDA_COMANDO has not run out.
				if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaEnvioComando).TotalSeconds) > 5) {
					if (innerAtual.EstadoAnterior is SolicitaDataHora) {
						NotificacaoDAO.getInstance().Adicionar(new Notificacao(innerAtual.Dispositivo, "A Concentradora Senior não respondeu a solicitação de data hora."));
						innerAtual.EstadoAtual = SolicitarFirmware.getInstance();
					}
				}
			}

		} catch (Exception e) {
			Log.GetInstance().GravaLogException(
					innerAtual.Dispositivo, e.Message + e.StackTrace);
			innerAtual.EstadoAtual = Reconectar.getInstance();
		}
	}

}
}
