/*
 * Holds fourteen values as get/set properties, each only reading or writing its backing field,
 * with no validation or conversion.
 */
using System;

namespace Tallania.Entidades
{
    /// <summary>
    /// Until set, Data is DateTime.MinValue, the numeric fields are 0, Nsr and Pis are null and Rep
    /// is false.
    /// </summary>
    public class NotificacaoAcesso
    {
        private int leitor;

        public int Leitor
        {
            get { return leitor; }
            set { leitor = value; }
        }
       
        private DateTime data;

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// A signed 16-bit value, so negative values can be held.
        /// </summary>
        private short gmt;

        public short Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }
        /// <summary>
        /// Funcao, Direcao and Online are raw bytes, so any value from 0 to 255 is kept as given.
        /// </summary>
        private byte funcao;

        public byte Funcao
        {
            get { return funcao; }
            set { funcao = value; }
        }

        private byte direcao;

        public byte Direcao
        {
            get { return direcao; }
            set { direcao = value; }
        }
        private byte online;

        public byte Online
        {
            get { return online; }
            set { online = value; }
        }

        /// <summary>
        /// A signed 64-bit value, the same width as the 8-byte numbers the message classes read.
        /// </summary>
        private long cartao;

        public long Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        private byte tipoEvento;

        public byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }

        private byte nivel;

        public byte Nivel
        {
            get { return nivel; }
            set { nivel = value; }
        }

        private byte faixaCredito;

        public byte FaixaCredito
        {
            get { return faixaCredito; }
            set { faixaCredito = value; }
        }

        private byte atualizaCartao;

        public byte AtualizaCartao
        {
            get { return atualizaCartao; }
            set { atualizaCartao = value; }
        }

        /// <summary>
        /// Nsr and Pis are kept as strings, so their content is stored exactly as assigned.
        /// </summary>
        private string nsr;

        public string Nsr
        {
            get { return nsr; }
            set { nsr = value; }
        }
        private string pis;

        public string Pis
        {
            get { return pis; }
            set { pis = value; }
        }
        private bool rep;
        public bool Rep
        {
            get { return rep; }
            set { rep = value; }
        }
    }
}
