/*
 * Picks a card reader from a device's reader list for a given reader number and passing direction,
 * turns that choice into the byte BuscarValorLeitor returns, and copies biometric and card-format
 * settings onto an AbstractInner. Technology codes 1–3 mark card readers and code 4 the reader
 * CarregarDadosBiometricos uses. Between two card readers, the choice goes first by a shared
 * Direcao of 0 and ReaderId, then by a 'leitor' extensible property, then by direction.
 * Extensible-property lookups go through one TratadorPropriedadesExtensiveis field.
 * BuscarUtilizaUrna, BuscarLeitorCartao, BuscarLeitorBiometrico and BuscarValorLeitor swallow
 * exceptions and return false, null or 0.
 */
using DriverAcessoService.Acesso.Estados;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace DriverAcessoService.Acesso.Entidades {
    


public class TratadorDispositivo {

	private TratadorPropriedadesExtensiveis tratarExtensiveis = new TratadorPropriedadesExtensiveis();

	/// <summary>
	/// Returns true when any reader has SensorUrna above zero; an exception such as a null list is
	/// reported as false.
	/// </summary>
	public bool BuscarUtilizaUrna(List<DispositivoLeitor> leitores) {
		try {
			var dispUrna1 = leitores.Find(a => a.SensorUrna > 0);
			if (dispUrna1 != null) {
				return true;
			}
			return false;
		} catch (Exception) {
			return false;
		}
	}

	/// <summary>
	/// A null or empty reader list makes BuscarLeitorBiometrico return null, so Biometrico is false
	/// and the biometric fields keep their previous values.
	/// </summary>
	public void CarregarDadosBiometricos(
			AbstractInner innerAtual, DispositivoGerenciador dispositivo) {
		var bio = BuscarLeitorBiometrico(innerAtual.Leitores);
		innerAtual.Biometrico = bio != null;
		if (innerAtual.Biometrico) {
			// TipoValidacaoBio 0 sets Identificacao and 1 sets Verificacao; any other value leaves
			// both false.
			innerAtual.Identificacao = bio.TipoValidacaoBio == 0;
			innerAtual.Verificacao = (bio.TipoValidacaoBio == 1 ? true : false);
			innerAtual.Configuracao.CartaoMaster = tratarExtensiveis.BuscarCartaoMaster(dispositivo.PropriedadesExtensiveis);
			innerAtual.Configuracao.PermiteCadastramentoBioNoEquipamento = 0;
			innerAtual.TecnologiaBio = bio.TecnologiaBio;
			innerAtual.UmaDigitalPorPessoa = tratarExtensiveis.BuscarUmaDigitalPorPessoa(dispositivo.PropriedadesExtensiveis);
		}
		// Funcao and its wait time are loaded whether or not a biometric reader was found.
		innerAtual.Funcao = tratarExtensiveis.BuscarFuncoes(dispositivo.PropriedadesExtensiveis);
		innerAtual.TempoAguardaAcessoFuncao = tratarExtensiveis.BuscarAguardaFuncoes(dispositivo.PropriedadesExtensiveis);
	}

	public DispositivoLeitor BuscarLeitorCartao(List<DispositivoLeitor> leitores) {
		try {
			var disp = leitores.Find(a => a.Tecnologia == 1 || a.Tecnologia == 2 || a.Tecnologia == 3);
			return disp;
		} catch (Exception) {
			return null;
		}
	}

	public DispositivoLeitor BuscarLeitorBiometrico(List<DispositivoLeitor> leitores) {
		try {
			var disp = leitores.Find(a => a.Tecnologia == 4);
			return disp;
		} catch (Exception) {
			return null;
		}
	}

	/// <summary>
	/// Chooses the card reader for reader number 2. Example: two readers, both with Direcao 0 and
	/// ReaderIds 5 and 3, give the one with ReaderId 5, while DefinirLeitor1 gives the one with 3.
	/// Fewer than two card readers, without that pair, return null.
	/// </summary>
	public DispositivoLeitor DefinirLeitor2(Sentido sentido, List<DispositivoLeitor> leitoresCracha) {
		leitoresCracha = leitoresCracha.FindAll(
				a => (a.Tecnologia == 1 || a.Tecnologia == 2 || a.Tecnologia == 3));
		// Right maps to direction 2 here and left to 1, the reverse of DefinirLeitor1.
		byte direcaoUnica = 0;
		if (sentido == Sentido.Direita) {
			direcaoUnica = 2;
		} else {
			direcaoUnica = 1;
		}
		var direcao = leitoresCracha.FindAll(a => a.Direcao == 0);
		if (direcao.Count == 2) {
			// Ambos os leitores configurados como 'A' ou seja ambos os sentidos.
			// Pega os leitores e verifica qual e o 'Maior', caso PODEROSO nao
			// tenha substituido
			if (direcao[0].ReaderId > direcao[1].ReaderId) {
				return direcao[0];
			} else {
				return direcao[1];
			}

		} else {
			if (leitoresCracha.Count >= 2) {
				// Only the first two card readers are checked for a 'leitor' property equal to
				// "2"; the name match ignores case.
				if (leitoresCracha[0].PropriedadesExtensiveis.Find(
						a => a.Identificacao.ToLower() == "leitor" && a.Valor == "2") != null) {// Leitor
					// 2 foi
					// configurado
					// como 2 na
					// propriedade
					// extensivel
					// 'Leitor'
					return leitoresCracha[0];
				} else if (leitoresCracha[1].PropriedadesExtensiveis.Find(
						a => a.Identificacao.ToLower() == "leitor" && a.Valor == "2") != null) {// Leitor
					// 1
					// foi
					// configurado
					// como
					// 2
					// na
					// propriedade
					// extensivel
					// 'Leitor'
					return leitoresCracha[1];
				} else {// Caso nenhum dos dois leitores foram configurados na
						// propriedade exensivel
					return leitoresCracha.Find(a => a.Direcao == direcaoUnica);
				}

			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// Mirror of DefinirLeitor2 for reader number 1: the smaller ReaderId wins a Direcao-0 pair,
	/// the 'leitor' value sought is "1", and the final search also accepts a Direcao-0 reader.
	/// </summary>
	public DispositivoLeitor DefinirLeitor1(Sentido sentido, List<DispositivoLeitor> leitoresCracha) {
		leitoresCracha = leitoresCracha.FindAll(
				a => (a.Tecnologia == 1 || a.Tecnologia == 2 || a.Tecnologia == 3));
		byte direcaoUnica = 0;
		if (sentido == Sentido.Direita) {
			direcaoUnica = 1;
		} else {
			direcaoUnica = 2;
		}
		var direcao = leitoresCracha.FindAll(a => a.Direcao == 0);
		if (direcao.Count == 2) {
			// Ambos os leitores configurados como 'A' ou seja ambos os sentidos.
			// Pega os leitores e verifica qual e o 'Maior', caso PODEROSO nao
			// tenha substituido
			if (direcao[0].ReaderId > direcao[1].ReaderId) {
				return direcao[1];
			} else {
				return direcao[0];
			}
		} else {
			if (leitoresCracha.Count >= 2) {
				if (leitoresCracha[0].PropriedadesExtensiveis.Find(
						a => a.Identificacao.ToLower() == "leitor" && a.Valor == "1") != null) {// Leitor
					// 1
					// foi
					// configurado
					// como
					// 1
					// na
					// propriedade
					// extensivel
					// 'Leitor'
					return leitoresCracha[0];
				} else if (leitoresCracha[1].PropriedadesExtensiveis.Find(
						a => a.Identificacao.ToLower() == "leitor" && a.Valor == "1") != null) {// Leitor
					// 2
					// foi
					// configurado
					// como
					// 1
					// na
					// propriedade
					// extensivel
					// 'Leitor'
					return leitoresCracha[1];
				} else {// Caso nenhum dos dois leitores foram configurados na
						// propriedade exensivel
					return leitoresCracha.Find(a => a.Direcao == 0 || a.Direcao == direcaoUnica);
				}
			} else {// Caso so possua leitor, o mesmo sera utilizado
				// With no card readers this index throws; inside BuscarValorLeitor that ends as 0.
				return leitoresCracha[0];
			}
		}
	}

	public void DefinirFormatarCartao(AbstractInner innerAtual, DispositivoGerenciador dispositivo) {
		innerAtual.FormatoCartao = tratarExtensiveis.BuscarFormatoCartao(dispositivo.PropriedadesExtensiveis);
		// The digit count is set only when NumDigitosVariaveisAceitos is 0 and the format is
		// neither DMP nor BarrasSerial: CodigoBarras reads it from extensible properties, other
		// formats use the fixed table below.
		if (innerAtual.Configuracao.NumDigitosVariaveisAceitos == 0 && innerAtual.FormatoCartao != DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.DMP && innerAtual.FormatoCartao != DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.BarrasSerial) {
			if (innerAtual.FormatoCartao == DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.CodigoBarras || innerAtual.FormatoCartao == DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.DMP) {
				innerAtual.Configuracao.QtdDigitosCartao = tratarExtensiveis.BuscarQuantidadeDigitos(innerAtual, dispositivo.DeveciId, dispositivo.PropriedadesExtensiveis);
			} else {
				innerAtual.Configuracao.QtdDigitosCartao = QuantidadeDigitosApartirCartao(innerAtual.FormatoCartao);
			}
		} else {
			// Any other case fixes 16 digits; accepted variable lengths are filled only for DMP or
			// BarrasSerial, otherwise the existing NumDigitosVariaveisAceitos stays.
			innerAtual.Configuracao.QtdDigitosCartao = 16;
			DefinirTodosDigitosVariaveis(innerAtual);
		}
	}

	private void DefinirTodosDigitosVariaveis(AbstractInner innerAtual) {
		if (innerAtual.FormatoCartao == DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.DMP || innerAtual.FormatoCartao == DriverAcessoService.Acesso.Estados.Enumeradores.FormatoCartao.BarrasSerial) {
			// Passes the even lengths 4 to 16 to FormarDigitosVariaveis.
			var digitosVariaveis = new List<double>();
			digitosVariaveis.Add(4.0);
			digitosVariaveis.Add(6.0);
			digitosVariaveis.Add(8.0);
			digitosVariaveis.Add(10.0);
			digitosVariaveis.Add(12.0);
			digitosVariaveis.Add(14.0);
			digitosVariaveis.Add(16.0);
			innerAtual.Configuracao.NumDigitosVariaveisAceitos = tratarExtensiveis.FormarDigitosVariaveis(digitosVariaveis);
		}
	}

	/// <summary>
	/// Returns 0 if anything throws. Exactly one card reader goes to ValidarSomente1Leitor; zero,
	/// two or more go to Validar2Leitores.
	/// </summary>
	public byte BuscarValorLeitor(List<DispositivoLeitor> leitores, int numeroLeitorCartao, Sentido sentido, bool Urna) {
		try {
			List<DispositivoLeitor> leitoresCracha = leitores.FindAll(
					a => CarregarTecnologiasLeitorCracha().Contains(a.Tecnologia));
			if (leitoresCracha.Count == 1) {
				return ValidarSomente1Leitor(numeroLeitorCartao, sentido, leitoresCracha, Urna);

			} else {
				return Validar2Leitores(numeroLeitorCartao, sentido, Urna, leitoresCracha);
			}
		} catch (Exception) {
			return 0;
		}
	}

	private byte Validar2Leitores(int numeroLeitorCartao, Sentido sentido, bool Urna, List<DispositivoLeitor> leitoresCracha) {
		// Caso Possua 2 ou mais leitores.
		DispositivoLeitor leitorCracha = null;
		// With Urna set no reader is looked up: reader 1 gives 3 for right and 4 for left, any
		// other reader number gives 2.
		if (numeroLeitorCartao == 1) {
			if (!Urna) {
				leitorCracha = DefinirLeitor1(sentido, leitoresCracha);
			} else {
				if (sentido == Sentido.Direita) {
					return (byte) 3;
				} else {
					return (byte) 4;
				}
			}
		} else {
			if (!Urna) {
				leitorCracha = DefinirLeitor2(sentido, leitoresCracha);
			} else {
				return (byte) 2;
			}
		}
		if (leitorCracha != null) {
			// The inverted flag is taken from all card readers, not only the chosen one.
			return ValorLeitorCracha(leitorCracha.Direcao, sentido, TemPropriedadeInvertida(leitoresCracha));
		} else {
			return (byte) 0;
		}
	}

	/// <summary>
	/// True if any reader has an 'invertido' property (name compared case-insensitively) equal to
	/// "1".
	/// </summary>
	private bool TemPropriedadeInvertida(List<DispositivoLeitor> leitoresCracha) {
		try {
			for (int i = 0; i < leitoresCracha.Count; i++) {
				if (leitoresCracha[i].PropriedadesExtensiveis.
							Find(a => a.Identificacao.ToLower() == "invertido" && a.Valor == "1") != null) {//propriedade invertido
					return true;
				}
			}
			return false;
		} catch {
			return false;
		}
	}

	/// <summary>
	/// Direcao 0 yields 3 or 4 by direction; 1 and 2 swap when inverted, so Direcao 1 with
	/// inversion yields 2; other values yield 0.
	/// </summary>
	private byte ValorLeitorCracha(byte direcao, Sentido sentido, bool propriedadeInvertida) {
		switch (direcao) {
			case 0: // Leitor sentido A
				return LeitorAmbosSentidos(sentido);

			case 1: // Leitor Direita
				return (byte) (propriedadeInvertida ? 2 : 1);

			case 2: // Leitor Esquerda
				return (byte) (propriedadeInvertida ? 1 : 2);

			default:
				return 0;
		}
	}

	private byte ValidarSomente1Leitor(int numeroLeitorCartao, Sentido sentido, List<DispositivoLeitor> leitoresCracha, bool Urna) {
		// Equivalent to (reader 1 and no Urna) or (reader 2 and Urna). Example: reader 2 with Urna
		// uses the single reader's direction; reader 1 with Urna on the left falls through to 4.
		if (!((numeroLeitorCartao != 1 || Urna) && (numeroLeitorCartao != 2 || !Urna))) {
			return ValorLeitorCracha(leitoresCracha[0].Direcao, sentido, TemPropriedadeInvertida(leitoresCracha));
		} else {
			if (Urna && sentido == Sentido.Esquerda) {// Caso possua leitor de urna
														// e e cartao de saída
				return (byte) 4;
			} else {
				return 0;
			}
		}
	}

	private static byte LeitorAmbosSentidos(Sentido sentido) {
		if (sentido == Sentido.Direita) {
			return (byte) 3;
		} else {
			return (byte) 4;
		}
	}

	public List<byte> CarregarTecnologiasLeitorCracha() {
		return new List<byte>() { 1, 2, 3 };
	}

	/// <summary>
	/// Maps a card format to its fixed digit count, e.g. Wiegand to 6; formats not listed,
	/// including CodigoBarras and DMP, give 0.
	/// </summary>
	public byte QuantidadeDigitosApartirCartao(FormatoCartao formato) {
		switch (formato) {
			case FormatoCartao.Wiegand:
				return 6;
			case FormatoCartao.HIDAbatrackII:
			case FormatoCartao.WiegandSemSeparador:
				return 8;
			case FormatoCartao.WiegandFaciliteCode:
			case FormatoCartao.MotorolaAbatrackII:
			case FormatoCartao.SmartCardAbatrack:
			case FormatoCartao.SmartCard:
				return 10;
			case FormatoCartao.AcuraAbatrack:
			case FormatoCartao.TopProx:
				return 14;
			case FormatoCartao.BarrasSerial:
				return 16;

			default:
				return 0;
		}
	}
}
}
