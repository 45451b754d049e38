/*
 * Serializes one access notification into a packet with Tipo 2 and Codigo 1, and checks the reply
 * to it. MontarPacote copies the NotificacaoAcesso fields into byte arrays and single bytes, and
 * computes the total size. The constructor, GetEnumerator and Escrever all call MontarPacote, so
 * each output starts from freshly built arrays. GetEnumerator yields the bytes one at a time with
 * the multi-byte numeric fields reversed, while Escrever appends the same fields in the same order
 * to a buffer of the computed size. The NSR and PIS text fields are present only when the
 * notification's Rep flag is set. ValidarMensagem matches a reply by its length and its reader
 * code.
 */
using System;
using System.Collections;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class M02_01NotificaAcesso : MsgEnvioSenior
    {
        /// <summary>
        /// Keeps the source notification so that MontarPacote can rebuild every field before each
        /// enumeration or write.
        /// </summary>
        private NotificacaoAcesso notificacaoAtual;

        /// <summary>
        /// Total byte count computed by MontarPacote; Escrever sizes its buffer from it, and the
        /// same value is stored in Tamanho.
        /// </summary>
        UInt32 tamanhoPacote;    

        private Byte[] leitor;
		public Byte[] Leitor
		{
            get { return leitor; }
            set { leitor = value; }
        }

        private Byte[] dataEvento;
        public Byte[] DataEvento
        {
            get { return dataEvento; }
            set { dataEvento = value; }
        }

        private Byte[] gmt;
        public Byte[] Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        private Byte funcao;
        public Byte Funcao
        {
            get { return funcao; }
            set { funcao = value; }
        }

        private Byte direcao;
        public Byte Direcao
        {
            get { return direcao; }
            set { direcao = value; }
        }

        private Byte online;
        public Byte Online
        {
            get { return online; }
            set { online = value;  }
        }

        private Byte[] cartao;
        public Byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }

        private Byte tipoEvento;
        public Byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }

        private Byte nivel;
        public Byte Nivel
        {
            get { return nivel; }
            set { nivel = value; }
        }

        private Byte faixaCredito;
        public Byte FaixaCredito
        {
            get { return faixaCredito; }
            set { faixaCredito = value; }
        }

        private Byte atualizaCartao;
        public Byte AtualizaCartao
        {
            get { return atualizaCartao; }
            set { atualizaCartao = value; }
        }

        private Byte[] nsr;
        public Byte[] Nsr
        {
            get { return nsr; }
            set { nsr = value; }
        }

        private Byte[] pis;
        public Byte[] Pis
        {
            get { return pis; }
            set { pis = value; }
        }
        
        /// <summary>
        /// Construtor com a notificação do acesso a ser montada.
        /// </summary>
        /// <param name="numero">Número do pacote.</param>
        /// <param name="notificacao">Notificação do acesso no leitor.</param>
        public M02_01NotificaAcesso(Byte numero, NotificacaoAcesso notificacao)
        {
            this.notificacaoAtual = notificacao;
            this.Numero = numero;
            // Building the packet here means Tamanho and the field arrays are ready before any
            // other call.
            MontarPacote(numero, notificacao);
        }

        /// <summary>
        /// Copied from the notification's Rep flag; when true the NSR and PIS text fields are
        /// appended to the packet, otherwise they are empty arrays and are left out.
        /// </summary>
        private bool rep;

		private void MontarPacote(Byte numero, NotificacaoAcesso notificacao)
        {
            notificacaoAtual = notificacao;
            rep = notificacao.Rep;
            // Seven covers the single-byte fields funcao, direcao, online, tipoEvento, nivel,
            // faixaCredito and atualizaCartao.
            UInt32 tamanho = 7;
            Numero = numero;
            Tipo = 2;
            Codigo = 1;
            // The header is nine bytes: four for Tamanho, one each for Numero, Tipo and Codigo,
            // and two for TamanhoCabecalho.
            TamanhoCabecalho = BitConverter.GetBytes(Convert.ToUInt16(9));
            // BitConverter produces the host's byte order; GetEnumerator reverses these numeric
            // arrays before emitting them.
            leitor = BitConverter.GetBytes(notificacao.Leitor);
            dataEvento = BitConverter.GetBytes(Utils.ConverterDataParaNumero(notificacao.Data));
            gmt = BitConverter.GetBytes(notificacao.Gmt);
            funcao = notificacao.Funcao;
            direcao = notificacao.Direcao;
            online = notificacao.Online;
            cartao = BitConverter.GetBytes(notificacao.Cartao);

            tipoEvento = notificacao.TipoEvento;
            nivel = notificacao.Nivel;
            faixaCredito = notificacao.FaixaCredito;
            atualizaCartao = notificacao.AtualizaCartao;
            if (rep)
            {
                // NSR and PIS are left-padded with zeros to at least 9 and 12 characters, so an
                // NSR of "1234" becomes "000001234"; longer values are kept whole, and their full
                // length counts toward the packet size.
                nsr = System.Text.Encoding.Default.GetBytes(notificacao.Nsr.PadLeft(9, '0'));
                pis = System.Text.Encoding.Default.GetBytes(notificacao.Pis.PadLeft(12, '0'));
            }
            else
            {
                // Empty arrays add nothing to the size sum below and are skipped on output.
                nsr = new byte[0];
                pis = new byte[0];
            }

            // With rep false the size is 9, plus the widths of the leitor, dataEvento, gmt and
            // cartao arrays, plus 7; with rep true and 9- and 12-byte NSR and PIS it grows by 21.
            tamanhoPacote = Convert.ToUInt32(9 + leitor.Length + dataEvento.Length + gmt.Length + 
                cartao.Length + nsr.Length + pis.Length) + tamanho;

            Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        public override IEnumerator GetEnumerator()
        {
            // Rebuilding first gives fresh arrays, because the Array.Reverse calls below flip
            // Tamanho, TamanhoCabecalho, Leitor, dataEvento, gmt and cartao in place; without it a
            // second enumeration would flip them back to host order.
            MontarPacote(Numero, notificacaoAtual);

            Array.Reverse(Tamanho);
            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
                yield return Tamanho[posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;
            Array.Reverse(TamanhoCabecalho);
            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
                yield return TamanhoCabecalho[posicao];

            Array.Reverse(Leitor);
            for (int posicao = 0; posicao < Leitor.Length; posicao++)
                yield return Leitor[posicao];

            Array.Reverse(dataEvento);
            for (int posicao = 0; posicao < dataEvento.Length; posicao++)
                yield return dataEvento[posicao];

            Array.Reverse(gmt);
            for (int posicao = 0; posicao < gmt.Length; posicao++)
                yield return gmt[posicao];

            yield return funcao;
            yield return direcao;
            yield return online;

            Array.Reverse(cartao);
            for (int posicao = 0; posicao < cartao.Length; posicao++)
                yield return cartao[posicao];

            yield return tipoEvento;
            yield return nivel;
            yield return faixaCredito;
            yield return atualizaCartao;
            // NSR and PIS are emitted in character order, with no reversal.
            if (rep)
            {
                for (int posicao = 0; posicao < nsr.Length; posicao++)
                    yield return nsr[posicao];

                for (int posicao = 0; posicao < pis.Length; posicao++)
                    yield return pis[posicao];
            } 
        }

        public override byte[] Escrever()
        {
            try
            {
                // Rebuilding here replaces any arrays that an earlier enumeration left reversed.
                MontarPacote(Numero, notificacaoAtual);
                Int32 posicao = 0;
                // The buffer is exactly tamanhoPacote long, so every field appended below must
                // also be counted in MontarPacote's sum.
                Byte[] retorno = new Byte[Convert.ToInt32(tamanhoPacote)];

                AcrescentarPacote(ref posicao, ref retorno, Tamanho);
                AcrescentarPacote(ref posicao, ref retorno, Numero);
                AcrescentarPacote(ref posicao, ref retorno, Tipo);
                AcrescentarPacote(ref posicao, ref retorno, Codigo);
                AcrescentarPacote(ref posicao, ref retorno, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref retorno, leitor);
                AcrescentarPacote(ref posicao, ref retorno, dataEvento);
                AcrescentarPacote(ref posicao, ref retorno, Gmt);
                AcrescentarPacote(ref posicao, ref retorno, funcao);
                AcrescentarPacote(ref posicao, ref retorno, direcao);
                AcrescentarPacote(ref posicao, ref retorno, online);
                AcrescentarPacote(ref posicao, ref retorno, cartao);
                AcrescentarPacote(ref posicao, ref retorno, tipoEvento);
                AcrescentarPacote(ref posicao, ref retorno, nivel);
                AcrescentarPacote(ref posicao, ref retorno, faixaCredito);
                AcrescentarPacote(ref posicao, ref retorno, atualizaCartao);
                if (rep)
                {
                    AcrescentarPacoteString(ref posicao, ref retorno, nsr);
                    AcrescentarPacoteString(ref posicao, ref retorno, pis);
                }
                return retorno;
            }
            catch (Exception ex)
            {
                // The class name is prefixed to the message to identify which packet type failed;
                // only the message text is carried over.
                throw new Exception("M02_01NotificaAcesso -> " + ex.Message);
            }            
        }   
        
        /// <summary>
        /// Tratar o retorno do comando.
        /// </summary>
        /// <param name="array">Array contendo retorno.</param>
        /// <returns>Retornando se a operação foi concluida com exito.</returns>
        public override bool ValidarMensagem(Byte[] array)
        {
            // The reply's first four bytes hold its declared length, and the four bytes after the
            // nine-byte header hold the reader code. The reply is accepted only when the declared
            // length equals the received length and the reader matches the one in the notification
            // sent.
            int arrayLength = LerArrayBytesNumeros(array, 0, 4);
            int codigoLeitor = LerArrayBytesNumeros(array, 9, 4);
            if (arrayLength == array.Length && notificacaoAtual.Leitor == codigoLeitor)
                return true;

			return false;
        }

        /// <summary>
        /// Retornar informações básicas do comando.
        /// </summary>
        /// <returns>Retornar informações básicas do comando.</returns>
        public override string ToString()
        {
            string retorno;
            try
            {
                retorno = string.Format("Tamanho do Pacote {0} codigo {1}_{2} data {3} leitor {4}",
                    this.tamanhoPacote, 
                    Codigo, 
                    this.Tipo, 
                    notificacaoAtual.Data.ToString("dd/MM/yyyy HH:mm"),
                    notificacaoAtual.ToString());
            }
            catch
            {
                // If formatting fails, the base class text is returned instead of an exception
                // being thrown.
                retorno = base.ToString();
            }
                
            return retorno;
        }
	}
}
