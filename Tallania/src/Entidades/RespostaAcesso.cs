/*
 * Parses an access reply: three one-byte codes, then a smart-card block that is read past, then
 * fields chosen by subRetorno. Only subRetorno 1, 4 and 6 read further; any other value leaves the
 * remaining fields at their defaults. ItensSmart is not filled by this parse and stays an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tallania.Entidades
{
    public class RespostaAcesso : TratamentoEntidade
    {
        private Int32 tipoRetorno;
        private Int32 subRetorno;
        private Int32 tipoPessoa;
        private List<ItemSmartCard> itensSmart = new List<ItemSmartCard>();
        private DateTime dataFinalValidade;
        private DateTime dataInicioAfastamento;
        private DateTime dataFinalAfastamento;
        private String mensagemAcessoLiberado;
        private Byte nivelAtualPessoa;
        private Byte faixaCreditoAcesso;
        private Boolean verificaBiometria;
        private Byte tipoRevistaAleatoria;

        public RespostaAcesso()
        {
        }

        public RespostaAcesso(ref Byte[] array)
        {
            // Each code is one byte widened to Int32, so it ranges from 0 to 255.
            this.tipoRetorno = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            this.subRetorno = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            this.TipoPessoa = Convert.ToInt32(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
            // The smart-card block comes before the subRetorno fields in the array, so it must be
            // consumed first for those fields to line up.
            this.AtualizacaoSmartCard(ref array);
            // subRetorno 4 reads a single 8-byte validity end date.
            if (this.subRetorno == 4)
            {
                this.dataFinalValidade = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
            }
            else if (this.subRetorno == 6)
            {
                // subRetorno 6 reads two 8-byte dates, 16 bytes in all.
                this.dataInicioAfastamento = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
                this.dataFinalAfastamento = Utils.ConverterNumeroParaData(BitConverter.ToInt64(this.DeslocaArrayBytesNumeros(ref array, 8), 0));
            }
            else if (this.subRetorno == 1)
            {
                // subRetorno 1 reads a 32-byte message, with any padding kept in the string, then
                // four single bytes: 36 bytes in all. Any nonzero biometrics byte gives true.
                this.mensagemAcessoLiberado = Encoding.Default.GetString(this.DeslocaArrayBytes(ref array, 32));
                this.nivelAtualPessoa = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                this.faixaCreditoAcesso = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
                this.verificaBiometria = Convert.ToBoolean(this.DeslocaArrayBytesNumeros(ref array, 1)[0]);
                this.tipoRevistaAleatoria = this.DeslocaArrayBytesNumeros(ref array, 1)[0];
            }
        }

        /// <summary>
        /// Reads past the block. It takes a 2-byte count, then for each entry 2 discarded bytes, a
        /// 2-byte size and that many bytes. Example: count 2 with sizes 3 and 5 consumes 2 + (4 +
        /// 3) + (4 + 5) = 18 bytes. A zero or negative count reads only the count itself.
        /// </summary>
        private Byte[] AtualizacaoSmartCard(ref Byte[] array)
        {
            Int16 numeroMemoria = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
            for (int i = 0; i < numeroMemoria; i++)
            {
                this.DeslocaArrayBytesNumeros(ref array, 2);
                Int16 tamanhoMemoria = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref array, 2), 0);
                this.DeslocaArrayBytes(ref array, tamanhoMemoria);
            }
            return array;
        }

        #region Propriedades
        public Int32 TipoRetorno
        {
            get { return tipoRetorno; }
            set { tipoRetorno = value; }
        }


        public Int32 SubRetorno
        {
            get { return subRetorno; }
            set { subRetorno = value; }
        }

        public Int32 TipoPessoa
        {
            get { return tipoPessoa; }
            set { tipoPessoa = value; }
        }

        public List<ItemSmartCard> ItensSmart
        {
            get { return itensSmart; }
            set { itensSmart = value; }
        }

        public DateTime DataFinalValidade
        {
            get { return dataFinalValidade; }
            set { dataFinalValidade = value; }
        }

        public DateTime DataInicioAfastamento
        {
            get { return dataInicioAfastamento; }
            set { dataInicioAfastamento = value; }
        }

        public DateTime DataFinalAfastamento
        {
            get { return dataFinalAfastamento; }
            set { dataFinalAfastamento = value; }
        }

        public String MensagemAcessoLiberado
        {
            get { return mensagemAcessoLiberado; }
            set { mensagemAcessoLiberado = value; }
        }

        public Byte NivelAtualPessoa
        {
            get { return nivelAtualPessoa; }
            set { nivelAtualPessoa = value; }
        }

        public Byte FaixaCreditoAcesso
        {
            get { return faixaCreditoAcesso; }
            set { faixaCreditoAcesso = value; }
        }

        public Boolean VerificaBiometria
        {
            get { return verificaBiometria; }
            set { verificaBiometria = value; }
        }

        public Byte TipoRevistaAleatoria
        {
            get { return tipoRevistaAleatoria; }
            set { tipoRevistaAleatoria = value; }
        }

        #endregion
    }
}
