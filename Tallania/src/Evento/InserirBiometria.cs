using System;
using System.Collections.Generic;
using Tallania.Entidades;
using Tallania.DriverCliente;

namespace Tallania.Evento
{
    /// <summary>
    /// Evento que será passado para o EnviaQueue, para este gerar a mensagem e enviar ao servidor
    /// </summary>
    public class InserirBiometria : Evento
    {
        /// <summary>
        /// Variável que recebe a lista de objetos da classe PessoasCartaoBio.
        /// </summary>
        List<PessoasCartaoBio> pessoasComBio;
        /// <summary>
        /// 0x00 para adicionar biometrias sem sobreescrever as já existentes
        /// 0x01 para sobreescrever as biometrias, substituindo todas as gravadas anteriormente
        /// </summary>
        bool sobreescreve;
        /// <summary>
        /// Código do Dispositivo/Terminal na qual será realizado o cadastro das biometrias.
        /// </summary>
        int dispositivo;

        #region Propriedades

        public List<PessoasCartaoBio> PessoasComBio
        {
            get { return pessoasComBio; }
            set { pessoasComBio = value; }
        }

        public bool Sobreescreve
        {
            get { return sobreescreve; }
            set { sobreescreve = value; }
        }

        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// Método Construtor.
        /// </summary>
        /// <param name="numero">Número da mensagem</param>
        /// <param name="pessoasComBio">Pessoas com as biometrias a serem cadastradas</param>
        /// <param name="sobreescreve">Indica se as biometrias existentes serão substituídas</param>
        /// <param name="dispositivo">Código do dispositivo de destino</param>
        public InserirBiometria(Byte numero, List<PessoasCartaoBio> pessoasComBio, Boolean sobreescreve, int dispositivo)
        {
            // The list reference is stored as given, so later changes to that list by the caller
            // are visible in this event.
            this.NumeroMensagem = numero;
            this.pessoasComBio = pessoasComBio;
            // When true the terminal replaces every stored biometric template; when false the
            // templates are added alongside the existing ones.
            this.sobreescreve = sobreescreve;
            this.dispositivo = dispositivo;
        }
        #endregion Metodos

    }
}
