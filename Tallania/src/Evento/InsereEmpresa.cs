using System.Collections.Generic;
using Tallania.Entidades;
using Tallania.DriverCliente.Envio;
using Tallania.LOG;

namespace Tallania.Evento
{
    /// <summary>
    /// Classe responsavel pelo envio de instrução de atualização da lista de empresas ( M05.35 ).
    /// </summary>
    /// <remarks>Esta é a única classe que controla este evento. Ela herda as características da classe EVENTO e controla o evento do sistema ao M05.35</remarks>
    public class InsereEmpresa : Evento
    {
        #region Atributos

        /// <summary>
        /// These fields are set once by the constructor and passed on as they are, with no copy, so
        /// callers share the same list instance.
        /// </summary>
        private Empresa empresa;
        private List<int> dispositivo;

        #endregion

        #region Propriedade

        /// <summary>
        /// Empresa a atualizar.
        /// </summary>
        public Empresa Empresa
        {
            get
            {
                return empresa;
            }
            set
            {
                empresa = value;
            }
        }

        /// <summary>
        /// This property holds the device codes the company update applies to. It can be null if
        /// the caller passed null.
        /// </summary>
        public List<int> Dispositivo
        {
            get
            {
                return dispositivo;
            }
            set
            {
                dispositivo = value;
            }
        }
        #endregion

        /// <summary>
        /// Construtor da Classe.
        /// <remarks>
        /// Estabelecesse os valores do numero da mensagem, da empresa e da lista de dispositivos.
        /// </remarks>
        /// </summary>
        /// <param name="numero">Coloca o numero da mensagem Senior, indicando a qual mensagem será direcionado o evento.</param>
        /// <param name="empresa">Coloca a empresa para a resposta de atualização.</param>
        /// <param name="dispositivo">Coloca a lista de dispositivos.</param>
        public InsereEmpresa(byte numero, Empresa empresa, List<int> dispositivo)
        {
            // The message number tells the Senior side which message this event is routed to.
            this.NumeroMensagem = numero;
            this.empresa = empresa;
            this.dispositivo = dispositivo;
        }
    }
}
