/*
 * Sends command 107 with a five-byte payload and arms AguardaSenha to handle the reply through
 * AguardarComando, unless VerificaTempoEnvioPingOnline returns true. The states are set before
 * sending so ValidarRetorno can replace them on a failed send; any exception leads to Reconectar.
 */
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using System;

namespace DriverAcessoService.Acesso.Estados {
    


public class ConfigurarEntradasSenha : AbstractEstados {

	private const byte QUANTIDADE = 6;
	private const byte POSICAO_CURSOR = 23;
	private static ConfigurarEntradasSenha config;
	/// <summary>
	/// The singleton rebuilds both fields on every send, so their values never carry between calls.
	/// </summary>
	private int iEntradas = 0;
	private byte[] dados = new byte[5];

	public static ConfigurarEntradasSenha getInstance() {
		if (config == null) {
			config = new ConfigurarEntradasSenha();
		}
		return config;
	}

	public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao) {
		try {
			bool retorno = false;
			if (!VerificaTempoEnvioPingOnline(innerAtual)) {
				innerAtual.ProximoEstado = AguardaSenha.getInstance();
				innerAtual.EstadoAtual = AguardarComando.getInstance();
				iEntradas = 1;
				dados = new byte[]{
						QUANTIDADE,
						(byte) 2,
						(byte) iEntradas,
						(byte) 15,
						POSICAO_CURSOR
				};
				retorno = comunicacao.EnviarDados(
						innerAtual.IP, (byte) 107, dados, (byte) 0);
				if (ValidarRetorno(retorno, innerAtual, getInstance())) {
					// Stamps the time the password wait began only after a send ValidarRetorno
					// accepts.
					innerAtual.AguardaSenha = System.DateTime.Now;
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
