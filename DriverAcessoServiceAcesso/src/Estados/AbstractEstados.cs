using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DriverAcessoService;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.LOG;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;

namespace DriverAcessoService.Acesso.Estados
{
    /// <summary>
    /// Base for the terminal states; each state is a singleton and a terminal moves between them by
    /// setting EstadoAtual and ProximoEstado.
    /// </summary>
    public abstract class AbstractEstados
    {
        public abstract void Processar(AbstractInner dispositivo, ref ComunicacaoInner comunicacao);

        /// <summary>
        /// On success resets the retry count and restarts the command wait timer. On failure the
        /// same state is kept for another try; since the count is read before the increment, the
        /// state repeats while the count is 0, 1 or 2, and the fourth failure sends the terminal to
        /// Reconectar. The input flag is returned unchanged.
        /// </summary>
        public virtual bool ValidarRetorno(bool retorno, AbstractInner innerAtual, AbstractEstados estadoAtual)
        {
            if (retorno)
            { 
                innerAtual.TentativasEnvioComando = 0;
                innerAtual.AguardaEnvioComando = DateTime.Now;
            }
            else
            {
                if (innerAtual.TentativasEnvioComando++ < 3)
                { 
                    innerAtual.EstadoAtual = estadoAtual;
                }
                else
                {
                    innerAtual.EstadoAtual = Reconectar.getInstance();
                    innerAtual.ProximoEstado = Reconectar.getInstance();
                }
            }
            return retorno;
        }

        /// <summary>
        /// Returns true when the ping interval has passed and the state was changed, so the caller
        /// must skip its own work for this cycle.
        /// </summary>
        public bool VerificaTempoEnvioPingOnline(AbstractInner innerAtual)
        {
            // Math.Abs makes a clock set backwards count as elapsed time too.
            if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaPingOnLine).TotalSeconds) >= Utils.AGUARDA_PING_ONLINE)
            {
                // Once the silence reaches TEMPO_MUDANCA_ON_OFF minus one second, the terminal is
                // treated as needing a fresh start from SolicitarFirmware instead of a plain ping.
                if (Math.Abs(DateTime.Now.Subtract(innerAtual.AguardaPingOnLine).TotalSeconds) >= Utils.TEMPO_MUDANCA_ON_OFF - 1)
                {
                    innerAtual.TentativasEnvioComando = 0;
                    innerAtual.EstadoAtual = SolicitarFirmware.getInstance();
                    innerAtual.AguardaPingOnLine = DateTime.Now;
                    return true;
                }
                else
                { 
                    // Saves the current state so the ping can come back to it.
                    innerAtual.EstadoSubsequentePingOnLine = innerAtual.EstadoAtual;
                    innerAtual.TentativasEnvioComando = 0;
                    innerAtual.EstadoAtual = PingOnline.getInstance();
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Monta as configurações do inner a partir das informações que estão no objeto Inner vindas da plataforma utilizando a versão de firmware disponibilizada no
        /// objeto Inner
        /// </summary>
        /// <param name="innerAtual">Objeto Inner com as informações que devem ser utilizadas para montar a configuração</param>
        public void MontaConfiguracaoInner(DriverAcessoService.Acesso.Entidades.AbstractInner innerAtual, Enumeradores.modoComunicacao modo)
        {
            #region Informações de hardware do inner
            // Offline mode writes 0 and every other mode writes 1 into ModoOperacao.
            if (modo == Enumeradores.modoComunicacao.MODO_OFF_LINE)
            {
                innerAtual.Configuracao.ModoOperacao = 0;
            }
            else
            {
                innerAtual.Configuracao.ModoOperacao = 0x01;
            }
            #region Versao de firmware pré 5.0
            // From firmware 5 on, 16-digit biometric IDs are enabled; below 4, Wiegand without
            // separator is forced to format 3 with 10 digits.
            if (innerAtual.Firmware.VersaoAlta >= 5)         //Diferenciamento a partir da versão 5
            {
                innerAtual.Configuracao.TrabalhaCom16DigitosBiometria = (byte)1;
            }
            else if (innerAtual.FormatoCartao == Enumeradores.FormatoCartao.WiegandSemSeparador && innerAtual.Firmware.VersaoAlta < 4)
            {
                innerAtual.Configuracao.FormatoCartao = 3;
                innerAtual.Configuracao.QtdDigitosCartao = 10;
            }
            #endregion
            //Habilitação ou não do Teclado
            innerAtual.Configuracao.HabilitaTeclado = Convert.ToByte(innerAtual.tecladoHabilitado);

            //se o cartão for padrão Brimeno então não precisa de configuração de Empresa e Local
            if (innerAtual.PadraoCartao == 0)
            {
                // Both company bytes set to 0xFF when PadraoCartao is 0.
                innerAtual.Configuracao.EmpresaMenosSignificativo = 0xFF;
                innerAtual.Configuracao.EmpresaMaisSignificativo = 0xFF;
            }

            #region Compatibilidade novo modelo
            // Runs after the fields above are set, so it sees the mode, format and keypad values
            // already in place.
            innerAtual.MontaConfiguracaoEquipamento();
            #endregion

            #endregion

            #region Informações comportamentais do Inner
            //registra acesso negado (novo para o pré 4)
            innerAtual.Configuracao.RegistraAcessoNegado = 0x01;

            //Verificar nível biométrico
            innerAtual.DefinirFuncaoDefaultLeitorBio();

            //Define se o Inner vai manter uma comunicação continua on-line com dados de data hora
            innerAtual.Configuracao.DadosOnlineDataHora = Convert.ToByte(Enumeradores.Opcao.SIM);

            //Envia Configurações de Botão Externo
            innerAtual.Configuracao.BotaoExterno = (byte)innerAtual.BotaoExterno;

            // Resets the template configuration state so it starts over after a new configuration.
            innerAtual.ConfigAutomaticasTemplates = Enumeradores.ConfigRecebidas.NENHUM;

            #endregion
        }

        /// <summary>
        /// Monta a lista de cartões de acesso a partir do padrão já verificado no método CalculaPrioridadeLista
        /// e envia para a plataforma caso a lista esteja vazia a plataforma é notificada e é carregada 
        /// uma lista com o cartão inexistente
        /// </summary>
        /// <param name="innerAtual">Objeto com as informações do inner atual</param>
        public void MontarListaCartoesAcesso(AbstractInner innerAtual)
        {
            // TratarQtdCartoes gives the maximum card count for the digit count, or 0 when the
            // digit count is not supported, in which case no list is built.
            int qtdCartoes = 0;
            qtdCartoes = TratarQtdCartoes(innerAtual.ListaCartoes.Count, innerAtual);
            if (innerAtual.Numero == 1)
                Console.Write("Opa");
            if (qtdCartoes > 0)
            {
                List<CartaoAcesso> listaUsuariosTemporaria = new List<CartaoAcesso>();
                // Keeps only the first qtdCartoes entries; Take returns fewer when the list is
                // shorter, so the list is trimmed in place.
                listaUsuariosTemporaria.AddRange(innerAtual.ListaCartoes.Take(qtdCartoes));
                innerAtual.ListaCartoes.Clear();
                innerAtual.ListaCartoes.AddRange(listaUsuariosTemporaria);
                // Only PadraoCartao 0 and 1 build a package; any other value leaves
                // PacoteListaOffLine as it was.
                if (innerAtual.PadraoCartao == 1)
                {
                    ListaPadraoLivre(innerAtual);
                }
                else if (innerAtual.PadraoCartao == 0)
                {
                    ListaPadraoBrimeno(innerAtual);
                }
            }
        }

        /// <summary>
        /// Monta a lista de cartões no padrão Brimeno 2.15 para inner de cartões até 65.000
        /// </summary>
        /// <param name="innerAtual">Objeto com as informações do inner atual</param>
        private void ListaPadraoBrimeno(AbstractInner innerAtual)
        {
            // Fixed 45000-byte package of 3-byte records: two little-endian bytes for the card
            // number plus a marker byte 101; cards above 65000 are skipped. The space left over is
            // filled with 0xFF. Example: card 300 becomes 2C 01 65.
            int posGravado = 0;
            byte[] byteCartao = new byte[3];
            int lenghtDestino = 3;
            byte[] dados = null;
            dados = new byte[45000];
            foreach (CartaoAcesso cartao in innerAtual.ListaCartoes)
            {
                if (Utils.RetornaNumero(cartao.cartao) <= 65000)
                {
                    // Convert.ToUInt16 throws for text that is not a number within 0 to 65535.
                    byteCartao = BitConverter.GetBytes(Convert.ToUInt16(cartao.cartao));
                    Array.Resize(ref byteCartao, 3);
                    byteCartao[2] = 101;
                    Array.Copy(byteCartao, 0, dados, posGravado, lenghtDestino);
                    posGravado += lenghtDestino;
                }
            }
            int i;
            for (i = posGravado; i < dados.Length; i++)
            {
                dados[i] = 0xFF;
            }
            innerAtual.PacoteListaOffLine = dados;
        }

        /// <summary>
        /// Monta a lista de cartões em vários padrões podendo os mesmos terem tamanhos diferentes de acordo com o
        /// padrão de cartão
        /// </summary>
        /// <param name="innerAtual">Objeto com as informações do inner atual</param>
        private void ListaPadraoLivre(AbstractInner innerAtual)
        {
            int PosGravado = 0;
            byte[] byteCartao = null;
            byte[] tamanhoBuffer = null;
            // Bytes per card record. For 10 digits, (10/2)+0.4 is 5.4, which rounds to 5, plus 1
            // gives 6. Integer division means an odd count gives the same size as the even count
            // below it.
            int qtdBytesCartaoHorario = Convert.ToInt32((innerAtual.Configuracao.QtdDigitosCartao / 2) + 0.4) + 1;
            byte[] dados = null;

            #region Definindo o tamanho da lista
            // The order matters: the buffer is allocated first, then the 2-byte length header is
            // written, then the cards start after the header.
            dados = DefinirTamanhoDaLista(innerAtual, dados);
            #endregion

            #region Definindo o tamanho do buffer a ser enviado
            DefinirTamanhoDoBuffer(innerAtual, ref PosGravado, ref tamanhoBuffer, dados);
            #endregion

            #region tratamento dos cartões

            MontarLista(innerAtual, ref PosGravado, ref byteCartao, qtdBytesCartaoHorario, dados);

            #endregion

            dados = RecalcularLista(innerAtual, PosGravado, dados);
        }

        /// <summary>
        /// Below 40000 bytes the package is cut to the bytes actually written; otherwise it keeps
        /// full size with the unused tail set to 0xFF.
        /// </summary>
        private byte[] RecalcularLista(AbstractInner innerAtual, int PosGravado, byte[] dados)
        {
            if (PosGravado < 40000)
            {
                Array.Resize(ref dados, PosGravado);
                innerAtual.PacoteListaOffLine = dados;
            }
            else
            {
                for (int i = PosGravado; i < dados.Length; i++)
                {
                    dados[i] = 0xFF;
                }
                innerAtual.PacoteListaOffLine = dados;
            }
            return dados;
        }

        private void MontarLista(AbstractInner innerAtual, ref int PosGravado, ref byte[] byteCartao, int qtdBytesCartaoHorario, byte[] dados)
        {
            // Cards are written from the last to the first. A card that throws is logged and
            // skipped, so the package holds only the cards that converted.
            for (int i = innerAtual.ListaCartoes.Count - 1; i >= 0; i--)
            {
                try
                {
                    ValidarListaWiegandFCSemSeparadorInnerNet(innerAtual, i);
                    // The BCD buffer has (digits/2)+1 bytes, and qtdBytesCartaoHorario of them are
                    // copied.
                    byteCartao = Utils.ConverterCartaoParaBCD(innerAtual.ListaCartoes[i].cartao, (innerAtual.Configuracao.QtdDigitosCartao / 2 + 1));

                    Array.Copy(byteCartao, 0, dados, PosGravado, qtdBytesCartaoHorario);
                    PosGravado = PosGravado + qtdBytesCartaoHorario;
                }
                catch (Exception e)
                {
                    LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, e.Message);
                }
            }

        }

        /// <summary>
        /// On firmware below 4 with Wiegand without separator, card numbers of 6 to 9 characters
        /// get a '0' inserted before the last five digits. This changes the card string stored in
        /// ListaCartoes itself.
        /// </summary>
        private void ValidarListaWiegandFCSemSeparadorInnerNet(AbstractInner innerAtual, int i)
        {
            if (innerAtual.FormatoCartao == Enumeradores.FormatoCartao.WiegandSemSeparador && innerAtual.Firmware.VersaoAlta < 4)
            {
                if (innerAtual.ListaCartoes[i].cartao.Length > 5 && innerAtual.ListaCartoes[i].cartao.Length < 10)
                {
                    innerAtual.ListaCartoes[i].cartao = innerAtual.ListaCartoes[i].cartao.Substring(0, (innerAtual.ListaCartoes[i].cartao.Length - 5)) + "0" + innerAtual.ListaCartoes[i].cartao.Substring(innerAtual.ListaCartoes[i].cartao.Length - 5);
                }
            }
        }

        /// <summary>
        /// Writes a big-endian 2-byte header holding the whole buffer length at offset 0 and moves
        /// the write position past it. The header is skipped only on InnerAcesso firmware when the
        /// list reaches 40000 bytes.
        /// </summary>
        private void DefinirTamanhoDoBuffer(AbstractInner innerAtual, ref int PosGravado, ref byte[] tamanhoBuffer, byte[] dados)
        {
            if ((((innerAtual.Configuracao.QtdDigitosCartao / 2) + 1) * innerAtual.ListaCartoes.Count) < 40000 || !innerAtual.Firmware.InnerAcesso)
            {
                // The cast to short wraps a 131072-byte buffer to 0; 45002 fits.
                tamanhoBuffer = BitConverter.GetBytes((short)dados.Length);
                Array.Reverse(tamanhoBuffer);
                Array.Copy(tamanhoBuffer, PosGravado, dados, 0, 2);
                PosGravado = PosGravado + 2;
            }
        }

        /// <summary>
        /// InnerAcesso firmware gets a 128 KiB buffer. Other firmware gets 45002 bytes, which is
        /// also stored in PacoteListaOffLine right away.
        /// </summary>
        private byte[] DefinirTamanhoDaLista(AbstractInner innerAtual, byte[] dados)
        {
            if (innerAtual.Firmware.InnerAcesso)
            {
                dados = new byte[131072];
            }
            else
            {
                dados = innerAtual.PacoteListaOffLine = new byte[45002];
            }
            return dados;
        }

        /// <summary>
        /// Método responsavel por validar quantidade de cartões que deve ser enviado para o equipamento em relação ao formato de cartões
        /// </summary>
        /// <param name="QtdCartoes">Quantidade de cartões atualmente capturados no banco de dados</param>
        /// <returns>Quantidade de cartões que deve ser enviada obedecendo uma validação prévia de quantidade de cartões</returns>
        private static int TratarQtdCartoes(int QtdCartoes, AbstractInner innerAtual)
        {
            StringBuilder strErro = new StringBuilder();
            DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao;
            // InnerAcesso firmware, or card format 0, allows up to 15000, limited by how many
            // records of the digit count fit in the list buffer.
            if (innerAtual.Firmware.InnerAcesso || innerAtual.Configuracao.FormatoCartao == 0)
            {
                int limite = 15000;
                if (innerAtual.PadraoCartao == 1)
                {
                    int tamanhoRegistro = (innerAtual.Configuracao.QtdDigitosCartao / 2) + 1;
                    limite = Math.Min(limite, ((innerAtual.Firmware.InnerAcesso ? 131072 : 45002) - 2) / tamanhoRegistro);
                }
                if (QtdCartoes > limite)
                {
                    strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                    strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros " + limite + " cartões");
                    notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                    NotificacaoDAO.getInstance().Adicionar(notificacao);
                }
                return limite;
            }
            switch (innerAtual.Configuracao.QtdDigitosCartao)
            {
                case 2:
                case 4:
                    if (QtdCartoes > 15000)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 15000 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 15000;
                case 6:
                    if (QtdCartoes > 11250)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 11250 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 11250;
                case 8:
                    if (QtdCartoes > 9000)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 9000 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 9000;
                case 10:
                    if (QtdCartoes > 7500)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 7500 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 7500;
                case 12:
                    if (QtdCartoes > 6425)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " são enviados até 6425 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 6425;
                case 14:
                    if (QtdCartoes > 5625)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 5625 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 5625;
                case 16:
                    if (QtdCartoes > 5000)
                    {
                        strErro.Append("Você tentou enviar " + QtdCartoes + " cartões. Para a quantidade ");
                        strErro.Append("de digitos igual a " + innerAtual.Configuracao.QtdDigitosCartao + " serão enviados os primeiros 5000 cartões");
                        notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
                        NotificacaoDAO.getInstance().Adicionar(notificacao);
                    }
                    return 5000;
                default:
                    break;
            }
            // Reached for odd digit counts or counts outside 2 to 16.
            strErro.Append("Não é permitido a quantidade de dígitos impar");
            strErro.Append("Verifique o manual do Driver Acesso BrimeNo!");
            notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, strErro.ToString());
            NotificacaoDAO.getInstance().Adicionar(notificacao);
            return 0;
        }

        /// <summary>
        /// Método responsavel pelo processamento das mensagens personalizadas do sistema
        /// </summary>
        /// <param name="mensagem">Mensagem digitada pelo usuáriop</param>
        /// <returns></returns>
        public byte[] MontarMensagemPadrao(string mensagem, bool  dataHora)
        {
            byte[] msg = new byte[33];
            MontarMensagemUtilizada(mensagem, ref msg, 0, 31,dataHora);
            msg[32] = 0xFF;
            return msg;
        }

        /// <summary>
        /// Monta uma mensagem que não será utilizada utilizando o limitador(0xFF), espaços
        /// e o código de controle(ASC2 = 32)
        /// </summary>
        /// <param name="msg">Mensagem que deve ser editada</param>
        /// <param name="inicio">Endereço para inicio da edição</param>
        /// <param name="fim">Endereço para o fim da edição</param>
        public void MontarMensagemNaoUtilizada(ref byte[] msg, int inicio, int fim)
        {
            msg[inicio] = 0xFF;
            inicio++; //Posiciona para o próximo byte

            for (int i = inicio; i <= fim; i++)
            {
                msg[i] = 0x20; //Quantidades de espaços = 32 ASC2
            }
        }

        /// <summary>
        /// Monta uma mensagem que será utilizada utilizando o limitador(0xFF), espaços
        /// e o código de controle(ASC2 = 32)
        /// </summary>
        /// <param name="msgEntrada">mensagem de entrada com as informações que serão editadas</param>
        /// <param name="msg">Mensagem que deve ser editada</param>
        /// <param name="inicio">Endereço para inicio da edição</param>
        /// <param name="fim">Endereço para o fim da edição</param>
        public void MontarMensagemUtilizada(string msgEntrada, ref byte[] msg, int inicio, int fim, bool exibeDataHora)
        {
            if (exibeDataHora)
            {
                msg[inicio] = 0xFE;
                for (int i = inicio + 1; i <= (inicio + 17); i++)
                {
                    msg[i] = 0x20; //Quantidades de espaços = 32 ASC2
                }
                inicio = inicio + 16;
            }
            char[] charMensagem = msgEntrada.ToString().ToCharArray();
            int contChar = 0;

            for (int i = inicio; i <= fim; i++)
            {
                // Convert.ToByte throws for chars above 255.
                msg[i] = Convert.ToByte(charMensagem.Length > contChar ? charMensagem[contChar] : 32);
                contChar++; //Próxima Letra
            }
        }

        /// <summary>
        /// Método responsavel por montar a configuração de forma de entrada onde será configurado a utilização do teclado
        /// botão externo e porta entrada, molinete e catraca a partir do sentido do inner, só será realizada novas configurações
        /// caso haja alguma mudança de parâmetro
        /// </summary>
        /// <param name="innerAtual">Objeto com os dados do inner atual</param>
        public int ConfiguraFormaEntrada(AbstractInner innerAtual, bool mudancaonoff)
        {
            string Configuracao = "";
            if (!innerAtual.Biometrico)
            {
                Configuracao = FormaEntradaLeitorNaoBio(innerAtual, Configuracao);
            }
            else
            {
                //caso tenha sido definido algum botão externo o mesmo não deve inverter o sentido (caso a situação seja catraca o sentido deve ser invertido)
                if ((innerAtual.Configuracao.Buffer100[8] == 0 || (innerAtual.Configuracao.Buffer100[7] == 4 && mudancaonoff == true)) && innerAtual.Sentido == Enumeradores.Sentido.Esquerda)  //Leitor Saida Invertida
                {
                    Configuracao = FormaEntradaSaidaInvertidaBioEsquerda(innerAtual, Configuracao);
                }
                else
                {
                    if (innerAtual is Torniquete && innerAtual.Sentido == Enumeradores.Sentido.Esquerda)
                    {
                        Configuracao = FormaEntradaTorniqueteBioEsquerda(innerAtual, Configuracao);
                    }
                    else
                    {
                        Configuracao = FormaEntradaLeitorBiometrico(innerAtual, Configuracao);
                    }
                }

            }
            // Example: "01100011" becomes 99.
            return BinarioParaDecimal(Configuracao);
        }

        /// <summary>
        /// Monta a forma de entrada para o leitor não biometrico
        /// </summary>
        /// <param name="Configuracao"> configuração anterior enviada </param>
        /// <param name="innerAtual">objeto inner com os dados atuais</param>
        /// <returns></returns>
        private static string FormaEntradaLeitorNaoBio(AbstractInner innerAtual, string Configuracao)
        {
            // Layout: leading 1, then 3 bits for Buffer100[8], then 3 bits for Buffer100[7], then
            // the keypad digit. Values outside 1 to 4 become 000.
            Configuracao = "1";
            switch (innerAtual.Configuracao.Buffer100[8])
            {
                case 1:
                    Configuracao += "001";
                    break;
                case 2:
                    Configuracao += "010";
                    break;
                case 3:
                    Configuracao += "011";
                    break;
                case 4:
                    Configuracao += "100";
                    break;
                default:
                    Configuracao += "000";
                    break;
            }
            switch (innerAtual.Configuracao.Buffer100[7])
            {
                case 1:
                    Configuracao += "001";
                    break;
                case 2:
                    Configuracao += "010";
                    break;
                case 3:
                    Configuracao += "011";
                    break;
                case 4:
                    Configuracao += "100";
                    break;
                default:
                    Configuracao += "000";
                    break;
            }
            // Buffer100[1] is appended as decimal text, so it must be 0 or 1 to remain one bit.
            Configuracao += innerAtual.Configuracao.Buffer100[1].ToString();//teclado
            return Configuracao;
        }

        /// <summary>
        /// Monta a configuração para o leitor biométrico(catraca e molinete na posição sentido direita)
        /// </summary>
        /// <param name="Configuracao"> configuração anterior enviada </param>
        /// <param name="innerAtual">objeto inner com os dados atuais</param>
        /// <returns></returns>
        private static string FormaEntradaLeitorBiometrico(AbstractInner innerAtual, string Configuracao)
        {
            Configuracao = "01" + (innerAtual.Identificacao ? "1" : "0") + (innerAtual.Verificacao ? "1" : "0") + "0"
                       + (innerAtual.Configuracao.Buffer100[7] == 0 ? "0" : "1") + (innerAtual.Configuracao.Buffer100[8] == 0 ? "0" : "1") + innerAtual.Configuracao.Buffer100[1].ToString();
            return Configuracao;
        }

        /// <summary>
        /// Monta a configuração para o leitor biométrico(catraca na posição sentido esquerda sau excessão do leitor bio não configurado com opção 
        /// de Sentido = 1 e Configuração de Catraca = 04) 
        /// </summary>
        /// <param name="Configuracao"> configuração anterior enviada </param>
        /// <param name="innerAtual">objeto inner com os dados atuais</param>
        /// <returns></returns>
        private static string FormaEntradaSaidaInvertidaBioEsquerda(AbstractInner innerAtual, string Configuracao)
        {
            Configuracao = "01" + (innerAtual.Identificacao ? "1" : "0") + (innerAtual.Verificacao ? "1" : "0") + "100" + innerAtual.Configuracao.Buffer100[1].ToString();
            return Configuracao;
        }

        /// <summary>
        /// Monta a configuração para o leitor biométrico catraca molinete na posição sentido esquerda
        /// </summary>
        /// <param name="Configuracao"> configuração anterior enviada </param>
        /// <param name="innerAtual">objeto inner com os dados atuais</param>
        /// <returns></returns>
        private string FormaEntradaTorniqueteBioEsquerda(AbstractInner innerAtual, string Configuracao)
        {
            Configuracao = "01" + (innerAtual.Identificacao ? "1" : "0") + (innerAtual.Verificacao ? "1" : "0") + "000" + innerAtual.Configuracao.Buffer100[1].ToString();
            return Configuracao;
        }

        /// <summary>
        /// Converte o formato binario do byte de configuração para o decimal para o envio ao equipamento
        /// </summary>
        /// <param name="valorBinario">valor binario a ser convertido em decimal</param>
        /// <returns></returns>
        public int BinarioParaDecimal(string valorBinario)
        {
            int i = 0;
            int intBinario;
            int decResult = 0;
            string InverterString = this.InverterString(valorBinario);
            for (int y = 0; y < InverterString.Length; y++)
            {
                intBinario = Convert.ToInt32(InverterString.Substring(y, 1));
                decResult += intBinario * (int)Math.Pow(2.00, i);
                i++;
            }
            return decResult;
        }

        /// <summary>
        /// Inverte a sequencia de um texto(Conceito de little indian)
        /// </summary>
        /// <param name="str">texto a ser invertido</param>
        /// <returns></returns>
        private string InverterString(string str)
        {
            int length = str.Length;
            char[] charArray = new Char[length];
            for (int i = 0; i < length; i++)
            {
                charArray[i] = str[length - 1 - i];
            }
            return new string(charArray);
        }

        /// <summary>
        /// Verifica se há alguma mensagem personalizada do driver, caso não exista será exibida a mensagem de passe o cartão ou
        /// acesso liberado e bloqueado
        /// </summary>
        /// <param name="innerAtual">inner que deve exibir a mensagem</param>
        /// <returns></returns>
        public string VerificaMensagemPadrao(AbstractInner innerAtual, bool onLine)
        {
            // A trailing dot marks offline mode, so the offline message ends with two dots unless
            // a custom message is used. Emergency and blocked texts are returned without the dot.
            string mensagem = onLine ? "Passe o cartao" : "Passe o cartao.";
            if (innerAtual.ConfigAutomaticas == Enumeradores.ConfigAutomaticas.EMERGENCIA)
            {
                return "Acesso Liberado!";
            }
            else if (innerAtual.ConfigAutomaticas == Enumeradores.ConfigAutomaticas.BLOQUEADO)
            {
                return "Acesso Bloqueado";
            }
            else
            {
                mensagem = innerAtual.StrMensagemPadrao == null || innerAtual.StrMensagemPadrao == "" ? mensagem : innerAtual.StrMensagemPadrao;
            }
            return mensagem + (onLine ? "" : ".");
        }

        /// <summary>
        /// Registra notificação de fim de coleta do inner tanto no banco de dados como no log em arquivo
        /// </summary>
        /// <param name="innerAtual">inner que finalizou a coleta</param>
        public void RegistrarFimColeta(AbstractInner innerAtual)
        {
            DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, "Fim da coleta de bilhetes");
            NotificacaoDAO.getInstance().Adicionar(notificacao);
            LOG.Log.GetInstance().GravarLogInner(innerAtual, "Fim da coleta de bilhetes", false);
        }

        /// <summary>
        /// Método responsavel por notificar o inner como on-line a partir do momento que o mesmo voltou a se comunicar com o Driver
        /// </summary>
        /// <param name="innerAtual"> objeto inner que deve ser notificado </param>
        public void NotificarInnerOnLine(AbstractInner innerAtual)
        {
            // The status is written to the database before Conectado is set and the event is sent.
            DriverAcessoBrimeno.DAO.DA.DispositivoDao.getInstance().AtualizarStatus(innerAtual.Dispositivo, true);
            innerAtual.Conectado = true;
            Senior.getInstance().NotificarEvento(innerAtual, 2);
            DriverAcessoBrimeno.DAO.Entidade.Notificacao notificacao = new DriverAcessoBrimeno.DAO.Entidade.Notificacao(innerAtual.Dispositivo, "Dispositivo conectado");
            NotificacaoDAO.getInstance().Adicionar(notificacao);
        }

        /// <summary>
        /// Método responsável por definir o próximo estado para envio de dados de template
        /// </summary>
        /// <param name="innerAtual"> objeto que representa o inner atual </param>
        public void DefinirProximoEstadoEnvioBio(AbstractInner innerAtual)
        {
            // Priority: pending templates first, then cards without fingerprint when verification
            // is on, otherwise entry configuration.
            if (innerAtual.Templates.TemplatesEnvio.Count > 0)
            {
                innerAtual.EstadoAtual = InserirTemplate.getInstance();
            }
            else if (innerAtual.Verificacao && innerAtual.Templates.CartoesSemDigital.Count > 0)
            {
                innerAtual.EstadoAtual = DriverAcessoService.Acesso.Estados.ListaUsuarioSemDigital.getInstance();
            }
            else
            {
                innerAtual.EstadoAtual = ConfigurarEntradas.getInstance();
            }
        }
    }
}
