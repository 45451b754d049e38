/*
 * Reads device settings from a list of PropriedadesExtensiveis entries and turns them into typed
 * values, and picks a device manager's child devices out by category. Most lookups match an entry
 * whose Identificacao equals an IdentificacaoPropriedades name, ignoring case, then convert its
 * Valor text; when no entry matches, the number is out of range or the conversion throws, the
 * method returns a fixed default instead. The class has no fields, so each call stands alone and
 * the caller supplies the list each time. Two of the methods also write into the AbstractInner or
 * the child devices passed in.
 */
using System;
using System.Collections.Generic;
using Tallania.Entidades;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using Acionamento = DriverAcessoService.Acesso.Estados.Enumeradores.Acionamento;
using static Tallania.Utils;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Entidades
{
    /// <summary>
    /// Each lookup takes the first entry that List.Find returns in list order, so if an
    /// identification appears twice, the later one is ignored.
    /// </summary>
    public class TratadorPropriedadesExtensiveis
    {

        /// <summary>
        /// Unlike the other lookups, this matches any Identificacao that contains the enum name
        /// rather than one equal to it. So a longer identification that merely includes the name
        /// also counts, and the first such entry in the list wins.
        /// </summary>
        public int BuscarTempoAcionamento(List<PropriedadesExtensiveis> propriedades, Acesso.Estados.Enumeradores.IdentificacaoPropriedades tempoacionamento, byte padrao)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower().Contains(tempoacionamento.ToString().ToLower()));
                if (propriedade == null)
                {
                    return padrao;
                }

                // Only whole numbers from 1 to 60 are accepted: "0" or "61" give padrao. Text such
                // as "1.5" or a value beyond Int16 throws, and the catch also returns padrao.
                if (Convert.ToInt16(propriedade.Valor) < 1 || Convert.ToInt16(propriedade.Valor) > 60)
                {
                    return padrao;
                }

                return Convert.ToInt32(propriedade.Valor);
            }
            catch (Exception)
            {
                return padrao;
            }
        }

        public int BuscarAguardaSenha(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Tempo_Aguarda_Senha.ToString().ToLower());
                if (propriedade == null)
                {
                    return 10;
                }
                // The accepted range is 10 to 60 inclusive. For example, "5" and "90" both fall
                // back to 10, and "30" returns 30.
                if (Convert.ToInt32(propriedade.Valor.ToString()) >= 10 && Convert.ToInt32(propriedade.Valor.ToString()) <= 60)
                {
                    return Convert.ToInt32(propriedade.Valor.ToString());
                }
                return 10;
            }
            catch (Exception)
            {
                return 10;
            }

        }

        public string BuscarCartaoMaster(List<PropriedadesExtensiveis> propriedades) 
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Cartao_Master.ToString().ToLower());
                if (propriedade == null)
                {
                    return "0";
                }
                // Missing entries and any exception give the text "0". Otherwise the value goes
                // through Utils.RetornaNumeroLong and is returned as a string.
                return Utils.RetornaNumeroLong(propriedade.Valor).ToString();
            }
            catch (Exception)
            {
                return "0";
            }
        }

        #region "CatraBrimeno"
        public string BuscarFuncoes(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.FUNCOES.ToString().ToLower());
                if (propriedade == null)
                {
                    return ""; 
                }
                // Returns the raw text unchanged; an empty string marks a missing entry or an
                // error.
                return propriedade.Valor.ToString();

            }
            catch (Exception)
            {
                return "";
            }
        }

        public int BuscarAguardaFuncoes(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.AGUARDA_FUNCAO.ToString().ToLower());
                if (propriedade == null)
                {
                    return 10;
                }
                // uint.Parse throws on a negative or non-numeric value, which the catch turns into
                // 10. Values up to 60 pass, including 0, and anything above 60 becomes 10: "0"
                // gives 0, "75" gives 10, "-5" gives 10.
                return Convert.ToInt32(uint.Parse(propriedade.Valor.ToString()) <= 60 ? uint.Parse(propriedade.Valor.ToString()) : 10);

            }
            catch (Exception)
            {
                return 10;
            }
        }

        public bool BuscarUmaDigitalPorPessoa(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.UmaDigitalPorPessoa.ToString().ToLower());
                if (propriedade == null)
                {
                    return false;
                }
                // The number that Utils.RetornaNumero extracts is handed to Convert.ToBoolean. A
                // missing entry or any exception yields false.
                return Convert.ToBoolean(Utils.RetornaNumero(propriedade.Valor.ToString()));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public FormatoCartao BuscarFormatoCartao(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Formato_Cartao.ToString().ToLower());
                if (propriedade == null)
                {
                    return FormatoCartao.CodigoBarras;
                }
                // The integer is cast straight to FormatoCartao with no membership check. Text
                // that is not an integer throws and yields CodigoBarras.
                return (FormatoCartao)Convert.ToInt32(propriedade.Valor.ToString());
            }
            catch (Exception)
            {
                return FormatoCartao.CodigoBarras;
            }
        }

        /// <summary>
        /// Writes into innerAtual.Configuracao instead of returning a value. A missing entry sets
        /// RevistaAleatoria to 0 and leaves Acionamento2 as it was.
        /// </summary>
        public void BuscarPercentualRevistaAleatoria(AbstractInner innerAtual, List<PropriedadesExtensiveis> propriedades)
        {
            try
            {
                PropriedadesExtensiveis propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Percentual_Revista.ToString().ToLower());
                if (propriedade == null)
                {
                    innerAtual.Configuracao.RevistaAleatoria = 0;
                    return;
                }

                // Convert.ToByte runs before Acionamento2 is assigned. A value like "300" or "abc"
                // throws here, so the catch resets RevistaAleatoria to 0 and Acionamento2 stays
                // unchanged.
                innerAtual.Configuracao.RevistaAleatoria = Convert.ToByte(propriedade.Valor.ToString());
                innerAtual.Configuracao.Acionamento2 = 5; //Recolher
            }
            catch (Exception)
            {
                innerAtual.Configuracao.RevistaAleatoria = 0;
            }
        }

        public byte BuscarQuantidadeDigitos(AbstractInner innerAtual, int dispositivo, List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                // Only the bar-code card format reads the property; every other format returns 14
                // without looking at the list.
                if (innerAtual.FormatoCartao == Acesso.Estados.Enumeradores.FormatoCartao.CodigoBarras)
                {
                    propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Quantidade_Digitos.ToString().ToLower());
                    if (propriedade == null)
                    {
                        
                        // The exception object is built only to carry the message text to the log;
                        // it is never thrown. After logging, 12 is returned.
                        Exception ex = new Exception(string.Format("Dispositivo {0} configurado com o Formato Código de Barras, mas a propriedade Extensível {1} não foi inserida ou não possui um valor válido, ficará inserido o valor padrão 12 dígitos, mas não garantimos o correto funcionamento.", dispositivo, IdentificacaoPropriedades.Quantidade_Digitos.ToString()));
                        LOG.Log.GetInstance().GravaLogException(dispositivo,ex.Message);
                        return 12;
                    }
                    return Convert.ToByte(propriedade.Valor.ToString());
                }

                return 14;
            }
            catch (Exception ex)
            {
                // Any conversion failure also lands here, for example "abc" or a number above 255
                // for a byte. It logs under the same device number and returns 12.
                ex = new Exception(string.Format("Dispositivo configuradado com o Formato Código de Barras, mas a propriedade Extensível {0} não foi inserida ou não possui um valor válido, ficará inserido o valor padrão 12 dígitos, mas não garantimos o correto funcionamento "
                                                            , IdentificacaoPropriedades.Quantidade_Digitos.ToString()
                                                            ));
                LOG.Log.GetInstance().GravaLogException(dispositivo, ex.Message);
                return 12;
            }
        }

        /// <summary>
        /// Returns the manager's own child objects rather than copies, after setting ValorDefault
        /// to 0 on each one. The reset is therefore visible through the manager as well.
        /// </summary>
        public List<DispositivoEntrada> BuscarDspEntrada(DispositivoGerenciador dispositivo)
        {
            List<DispositivoEntrada> entradas = new List<DispositivoEntrada>();
            for (int i = 0; i < dispositivo.DispositivoFilho.Count; i++)
            {
                if (dispositivo.DispositivoFilho[i].Categoria == (Tallania.Utils.CategoriaDispositivo.DispositivoEntrada))
                {
                   ((DispositivoEntrada)dispositivo.DispositivoFilho[i]).ValorDefault = 0;
                    entradas.Add((DispositivoEntrada)dispositivo.DispositivoFilho[i]);
                }
            }

            return entradas;

        }

        /// <summary>
        /// Same pattern as BuscarDspEntrada, for output children: each matching child has
        /// ValorDefault set to 0 and is added in the manager's order.
        /// </summary>
        public List<DispositivoSaida> BuscarDspSaida(DispositivoGerenciador dispositivo)
        {
            List<DispositivoSaida> saidas = new List<DispositivoSaida>();
            for (int i = 0; i < dispositivo.DispositivoFilho.Count; i++)
            {
                if (dispositivo.DispositivoFilho[i].Categoria == (Tallania.Utils.CategoriaDispositivo.DispositivoSaida))
                {
                    ((DispositivoSaida)dispositivo.DispositivoFilho[i]).ValorDefault = 0;
                    saidas.Add((DispositivoSaida)dispositivo.DispositivoFilho[i]);

                }
            }

            return saidas;
        }

        /// <summary>
        /// Collects reader children in the manager's order, without resetting any of their values.
        /// </summary>
        public List<DispositivoLeitor> BuscarLeitores(DispositivoGerenciador dispositivo)
        {

            List<DispositivoLeitor> dspLeitores = new List<DispositivoLeitor>();
            for (int i = 0; i < dispositivo.DispositivoFilho.Count; i++)
            {
                if (dispositivo.DispositivoFilho[i].Categoria == (Tallania.Utils.CategoriaDispositivo.LeitoraUnidadeIdentificacao))
                    dspLeitores.Add((DispositivoLeitor)dispositivo.DispositivoFilho[i]);
            }
            return dspLeitores;
        }

        public byte BuscarPadraoCartao(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Padrao_Cartao.ToString().ToLower());
                if (propriedade == null)
                {
                    return Convert.ToByte(PadraoCartao.LIVRE);
                }
                // Convert.ToByte accepts "0" to "255". Anything else throws and yields the LIVRE
                // value converted to a byte.
                return Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return Convert.ToByte(PadraoCartao.LIVRE);
            }
        }


        /// <summary>
        /// Returns 1 when the entry is missing or its value does not convert to a byte.
        /// </summary>
        public byte BuscarChave(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.ChaveTLM.ToString().ToLower());
                if (propriedade == null)
                {
                    return Convert.ToByte(1);
                }
                return Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return Convert.ToByte(1);
            }
        }

        /// <summary>
        /// Same rule as BuscarChave for a different identification: the parsed byte, or 1 when
        /// missing or invalid.
        /// </summary>
        public byte BuscarBloco(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.BlocoTLM.ToString().ToLower());
                if (propriedade == null)
                {
                    return Convert.ToByte(1);
                }
                return Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return Convert.ToByte(1);
            }
        }


        /// <summary>
        /// Expects exactly 12 hexadecimal characters and turns each pair into one byte, giving six
        /// bytes. Any other length returns six zero bytes.
        /// </summary>
        public byte[] BuscarchaveAcesso(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.ChaveAcessoTLM.ToString().ToLower());
                if (propriedade == null || propriedade.Valor.Length != 12)
                {
                    return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                }

                byte[] chave = new byte[6];
                int j = 0;
                // i moves two characters at a time and j moves one byte at a time, so j ends at 6
                // once i reaches 12. For example, the pair "FF" parses in base 16 to 255.
                for (int i = 0; i < propriedade.Valor.Length; i+=2)
                {
                    chave[j] = (byte)Convert.ToInt16(propriedade.Valor.Substring(i, 2), 16);
                    j++;
                }
                return chave;
            }
            catch (Exception)
            {
                // A character that is not hexadecimal makes Convert.ToInt16 throw, and the
                // six-byte zero array is returned instead of a partly filled one.
                return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            }
        }


        public byte BuscarCartaoEspecial(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Cartao_Especial.ToString().ToLower());
                // A missing entry returns 0, while a conversion failure returns the LIVRE value as
                // a byte. These two defaults come from different sources.
                if (propriedade == null)
                {
                    return Convert.ToByte(0);
                }
                return Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return Convert.ToByte(PadraoCartao.LIVRE);
            }
        }

        public Sentido BuscarSentido(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Sentido.ToString().ToLower());
                if (propriedade == null)
                {
                    return Sentido.Direita;
                }
                // The byte is cast to Sentido without checking it against the enum's members.
                // Missing or unparsable text gives Direita.
                return (Sentido)Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return Sentido.Direita;
            }
        }

        public SolicitarSenha BuscarSolicitarSenha(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Solicitar_Senha.ToString().ToLower());
                if (propriedade == null)
                {
                    return SolicitarSenha.NAO_SOLICITAR;
                }
                // Convert.ToByte throws on negative text, so only 0, 1 and 2 reach the cast. For
                // example, "3" gives NAO_SOLICITAR.
                if (Convert.ToByte(propriedade.Valor) <= 2)
                {
                    return (SolicitarSenha)Convert.ToByte(propriedade.Valor);
                }
                return SolicitarSenha.NAO_SOLICITAR;
            }
            catch (Exception)
            {
                return SolicitarSenha.NAO_SOLICITAR;
            }
        }

        public bool BuscarNegarAcessoRevista(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Negar_Acesso_revista.ToString().ToLower());
                if (propriedade == null)
                {
                    return false;
                }
                // Only the exact text "1" counts as true, compared ordinally: "01", " 1" or "true"
                // all give false.
                return Convert.ToBoolean(propriedade.Valor.Equals("1"));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int BuscarTempoNegarAcessoRevista(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.TempoMSG_Neg_Revista.ToString().ToLower());
                if (propriedade == null)
                {
                    return 10;
                }
                // There is no range check, so any Int32 is passed through, including 0 or negative
                // values. Non-numeric text gives 10.
                return Convert.ToInt32(propriedade.Valor);
            }
            catch (Exception)
            {
                return 10;
            }
        }
  
        public AcionarRele BuscarAcionamentoRele(List<PropriedadesExtensiveis> propriedades)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Aciona_Rele.ToString().ToLower());
                if (propriedade == null)
                {
                    return AcionarRele.Nenhum;
                }
                // The byte is cast to AcionarRele unchecked. A missing entry or a conversion
                // failure gives Nenhum.
                return (AcionarRele)Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return AcionarRele.Nenhum;
            }
        }

        /// <summary>
        /// The identification to look up comes from the caller, so one method serves several
        /// relay-activation properties. Each property has its own default passed in padrao.
        /// </summary>
        public Acionamento BuscarAcionamento(List<PropriedadesExtensiveis> propriedades, Acionamento padrao, IdentificacaoPropriedades acionamento)
        {
            PropriedadesExtensiveis propriedade;
            try
            {
                propriedade = propriedades.Find(a => a.Identificacao.ToLower() == acionamento.ToString().ToLower());
                if (propriedade == null)
                {
                    return padrao;
                }

                return (Acionamento)Convert.ToByte(propriedade.Valor);
            }
            catch (Exception)
            {
                return padrao;
            }
        }
        #endregion

        /// <summary>
        /// Returns 0 when the entry is missing, when no listed value survives
        /// CarregarDigitosVariaveis, or when an exception escapes.
        /// </summary>
        public UInt16 BuscarDigitosVariaveis(List<PropriedadesExtensiveis> propriedades)
        {
            UInt16 digitosEnviar=0;
            try
            {
                PropriedadesExtensiveis propriedade = propriedades.Find(a => a.Identificacao.ToLower() == IdentificacaoPropriedades.Digitos_Variaveis.ToString().ToLower());
                if (propriedade != null)
                {
                    List<double> chaves = CarregarDigitosVariaveis(propriedade.Valor);
                    digitosEnviar = FormarDigitosVariaveis(chaves);
                    return digitosEnviar;
                }
            }
            catch (Exception)
            {

            }

            return digitosEnviar;
        }

        /// <summary>
        /// Sets bit (n − 1) for each value n and adds the results. For example, [1, 3, 16] gives 1
        /// + 4 + 32768 = 32773. A 0 or a negative n yields a power below 1, which the cast
        /// truncates to 0, and fractions are truncated too: 2.5 gives 2. Repeated values are summed
        /// rather than merged, so [1, 1] gives 2, which is bit 1. Callers that want a clean mask
        /// should pass distinct values, as CarregarDigitosVariaveis does.
        /// </summary>
        public UInt16 FormarDigitosVariaveis(List<double> valores)
        {
            UInt16 chaveFinal = 0;
            for (int i = 0; i < valores.Count; i++)
            {
                chaveFinal += (UInt16)Math.Pow(2, valores[i] - 1);
            }
            return chaveFinal;
        }

        private List<double> CarregarDigitosVariaveis(string valor)
        {
            List<double> chaves = new List<double>();
            try
            {
                string[] valores = valor.Split(',');
                for (int i = 0; i < valores.Length; i++)
                {
                    try
                    {
                        // The inner try makes a bad entry skip only itself, so the remaining
                        // entries are still read.
                        if (chaves.FindAll(a => a == Convert.ToDouble(valores[i])).Count == 0 && Convert.ToDouble(valores[i]) <= 16)
                        {
                            chaves.Add(Convert.ToDouble(valores[i]));
                        }
                    }
                    catch (Exception)
                    {
                        LOG.Log.GetInstance().GravaLogException(0, "Foi cadastrado um valor inválido para os parâmetros de dígitos variáveis, por favor, verifique!");
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the split itself fails, for example when valor is null. The stack
                // trace is logged and the list is returned as it stands, which is empty in that
                // case.
                LOG.Log.GetInstance().GravaLogException(0, e.StackTrace);
            }

            return chaves;
        }
    }
}
