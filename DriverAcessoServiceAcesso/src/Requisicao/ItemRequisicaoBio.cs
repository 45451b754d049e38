using System;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.Acesso.Requisicao;



namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Classe responsável por montar os itens de requisições para o Bio
    /// </summary>
    public class ItemRequisicaoBio
    {
        #region "Atributos"


        /// <summary>
        /// Comando 1: Requisição de do Número do Modelo do Leitor Biométrico 
        /// </summary>
        public const int Modelo = 1;

        /// <summary>
        /// Comando 2: Requisição da Versão do Leitor Bio 
        /// </summary>
        public const int Versao = 2;

        /// <summary>
        /// Comando 3: Requisição da Quantidade de Usuários Registrados 
        /// </summary>
        public const int numeroUsuarios = 3;

        /// <summary>
        /// Every request is 17 bytes, with the command in byte 0. Each method builds a new array,
        /// so a returned request is not changed by later calls.
        /// </summary>
        private byte[] requisicao = new byte[17];

        /// <summary>
        /// 0x19 is 25 in decimal.
        /// </summary>
        public const int ExcluirTodos = 0x19;

        #endregion

        #region Métodos
        /// <summary>
        /// Comando 1: Requisição de do Número do Modelo do Leitor Biométrico
        /// </summary>
        public byte[] ModeloBio()
        {
            requisicao = new byte[17];
            requisicao[0] = Modelo;
            return requisicao;
        }


        /// <summary>
        /// Comando 2: Requisição da Versão do Leitor Bio 
        /// </summary>
        public byte[] VersaoBio()
        {
            requisicao = new byte[17];
            requisicao[0] = Versao;
            return requisicao;
        }

        /// <summary>
        /// Comando 3: Requisição da Quantidade de Usuários Registrados 
        /// </summary>
        public byte[] NumeroUsuariosCadastrado()
        {
            requisicao = new byte[17];
            requisicao[0] = numeroUsuarios;
            return requisicao;
        }

       
        /// <summary>
        /// Comando 10: Requisição da lista de usuários regsitrados
        /// </summary>
        public byte[] ListaUsuarioCadastrados(byte numeroPacote)
        {
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.ListaUsuariosBio;
            // The packet number picks which page of the registered-user list is returned.
            requisicao[1] = numeroPacote;
            return requisicao;
        }

        /// <summary>
        /// Cria comandos com número de usuário conforme o comando 
        /// </summary>
        /// <param name="numeroUsuario">Número do usuário</param>
        /// <param name="numeroRequisicao">Número do códigos de comando</param>
        /// <returns>Retorna a requisição correspondente</returns>
        public byte[] RequisicaoComCartao(String numeroUsuario, byte numeroRequisicao)
        {
             // The user id goes as one byte per character from byte 1 on. More than 16 characters
             // would overflow the array and throw.
             requisicao = new byte[17];
            requisicao[0] = (byte)numeroRequisicao;
            // Preenche valores do campo user id da requisição
            for (int i = 0; i < numeroUsuario.Length; i++)
            {
                requisicao[i + 1] = ((byte)Convert.ToInt32(Convert.ToChar(numeroUsuario.Substring(i, 1))));
            }
            return requisicao;
        }

        /// <summary>
        /// Comando 21: Excluir usuario do Bio
        /// </summary>
        /// <param name="numeroUsuario">Númneor de usuário</param>
        /// <returns>Retorna Requisição</returns>
        public byte[] ExcluirUsuarioBio(String numeroUsuario)
        {
            // The user id is written one byte per character from byte 1 on, and at most 16
            // characters fit.
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.ExcluirUsuario;
            // Preenche valores do campo user id da requisição
            for (int i = 0; i < numeroUsuario.Length; i++)
            {
                requisicao[i + 1] = ((byte)Convert.ToInt32(Convert.ToChar(numeroUsuario.Substring(i, 1))));
            }
            return requisicao;
        }


        /// <summary>
        /// Comando 23: Envia o usuário para o leitor biométrico
        /// </summary>
        /// <param name="numeroUsuario">Número da Usuário</param>
        /// <param name="templateSolicitado">Tipo de template</param>
        /// <returns>Retorna Requisição</returns>
        public byte[] UsuarioBioLeitor(String numeroUsuario, byte templateSolicitado)
        {
            // Byte 1 holds the template type, and bytes 2–11 hold exactly 10 id characters. A
            // shorter id throws, so pad it first, for example with FormatoCartao.
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.EnviarUsuario;
            requisicao[1] = (byte)templateSolicitado;
            // Preenche valores do campo user id da requisição
            for (int i = 0; i < 10; i++)
            {
                requisicao[2 + i] = ((byte)Convert.ToInt32(Convert.ToChar(numeroUsuario.Substring(i, 1))));
            }
            return requisicao;
        }

        /// <summary>
        /// Verificar Usuario
        /// </summary>
        /// <param name="numeroUsuario">Cartão</param>
        /// <returns>Retorna Requisição</returns>
         public byte[] VerificarUsuario(String numeroUsuario)
        {
            // The user id is written one byte per character from byte 1 on, and at most 16
            // characters fit.
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.VerificarUsuario;
            // Preenche valores do campo user id da requisição
             for (int i = 0; i < numeroUsuario.Length; i++)
             {
                 requisicao[i + 1] = ((byte)Convert.ToInt32(Convert.ToChar(numeroUsuario.Substring(i, 1))));
             }
            return requisicao;
        }

        /// <summary>
        ///  Comando 31: Identificar o Usuario
        /// </summary>
        /// <returns>Retorna  Requisição</returns>
        public byte[] IdentificacaoDoUsuario()
        {
            requisicao = new byte[17];
            // Command 31 sends only the command byte, with no user id.
            requisicao[0] = 31;
            return requisicao;
        }

        /// <summary>
        /// Comando 31: Verificar Usuario de acordo com o template cadastrado
        /// </summary>
        /// <returns>Retorna Requisição</returns>
        public byte[] VerificarUsuarioConformeTemplate()
        {

            requisicao = new byte[17];
            // This builds the same request as IdentificacaoDoUsuario.
            requisicao[0] = 31;
            return requisicao;
        }

        /// <summary>
        /// Comando 33: Receber template pelo leitor Biométrico
        /// </summary>
        /// <returns>Retorna Requisição</returns>
        public byte[] ReceberTemplatePeloLeitor()
        {
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.TrocarTemplate;
            return requisicao;
        }

        /// <summary>
        /// Configura a identificação e a verificação
        /// </summary>
        /// <param name="identificacao">Identificacao</param>
        /// <param name="verificacao">verificação</param>
        /// <returns>Retorna requisição</returns>
        public byte[] ConfiguracaoIdentificacaoVerificacao(byte identificacao, byte verificacao)
        {
            // Byte 1 holds the identification level and byte 2 the verification level.
            requisicao = new byte[17];
            requisicao[0] = (byte)Acesso.Requisicao.CodigoComandos.SecurityLevel;
            requisicao[1] = identificacao;
            requisicao[2] = verificacao;
            return requisicao;
        }

        #endregion
    }
}
