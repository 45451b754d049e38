/*
 * Represents a reader device and fills its settings from a byte stream. TratarDispositivo reads a
 * fixed block of settings and unpacks the two-byte flag field into ten booleans through
 * TratarCheckFlag. It then reads a 32-bit count and that many TipoPessoa entries, each given this
 * device's DeveciId. In the device list parser, PreencherCabecalho runs before TratarDispositivo,
 * so whatever it sets is in place when these entries are created.
 */
using System;
using System.Collections.Generic;

namespace Tallania.Entidades
{
    public class DispositivoLeitor :Dispositivo
    {
        private byte readerId;
        public byte ReaderId
        {
            get { return readerId; }
            set { readerId = value; }
        }
        

        private short nivelAnterior;
        public short NivelAnterior
        {
            get { return nivelAnterior; }
            set { nivelAnterior = value; }
        }
        private short proximoNivel;
        public short ProximoNivel
        {
            get { return proximoNivel; }
            set { proximoNivel = value; }
        }
        private byte direcao;
        public byte Direcao
        {
            get { return direcao; }
            set { direcao = value; }
        }
        /// <summary>
        /// This boolean and the nine that follow are set only by TratarCheckFlag, one flag bit
        /// each.
        /// </summary>
        private bool faixaHorariaPermissao;
        public bool FaixaHorariaPermissao
        {
            get { return faixaHorariaPermissao; }
            set { faixaHorariaPermissao = value; }
        }
        private bool faixaHorariaPessoa;
        public bool FaixaHorariaPessoa
        {
            get { return faixaHorariaPessoa; }
            set { faixaHorariaPessoa = value; }
        }
        private bool permissao;
        public bool Permissao
        {
            get { return permissao; }
            set { permissao = value; }
        }
        private bool afastamento;
        public bool Afastamento
        {
            get { return afastamento; }
            set { afastamento = value; }
        }
        private bool situacaoCracha;
        public bool SituacaoCracha
        {
            get { return situacaoCracha; }
            set { situacaoCracha = value; }
        }
        private bool validadeCracha;
        public bool ValidadeCracha
        {
            get { return validadeCracha; }
            set { validadeCracha = value; }
        }
        private bool nivel;
        public bool Nivel
        {
            get { return nivel; }
            set { nivel = value; }
        }

        private bool antiDupla;
        public bool AntiDupla
        {
            get { return antiDupla; }
            set { antiDupla = value; }
        }
        private bool interJornada;
        public bool InterJornada
        {
            get { return interJornada; }
            set { interJornada = value; }
        }
        private bool intervaloAlmoco;
        public bool IntervaloAlmoco
        {
            get { return intervaloAlmoco; }
            set { intervaloAlmoco = value; }
        }

        private byte verificaAutorizador;
        public byte VerificaAutorizador
        {
            get { return verificaAutorizador; }
            set { verificaAutorizador = value; }
        }
        private byte maximoPessoasEscoltadas;
        public byte MaximoPessoasEscoltadas
        {
            get { return maximoPessoasEscoltadas; }
            set { maximoPessoasEscoltadas = value; }
        }
        private byte tipoLeitor;
        public byte TipoLeitor
        {
            get { return tipoLeitor; }
            set { tipoLeitor = value; }
        }
        private byte tecnologia;
        public byte Tecnologia
        {
            get { return tecnologia; }
            set { tecnologia = value; }
        }
        /// <summary>
        /// Read from two bytes of the stream, so its value stays within the signed 16-bit range
        /// even though the field is an int.
        /// </summary>
        private int tempoAntidupla;
        public int TempoAntidupla
        {
            get { return tempoAntidupla; }
            set { tempoAntidupla = value; }
        }


        private byte tipoValidacaoBio;
        public byte TipoValidacaoBio
        {
            get { return tipoValidacaoBio; }
            set { tipoValidacaoBio = value; }
        }
        private byte tecnologiaBio;
        public byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }
        private byte nivelSegurancaBio;
        public byte NivelSegurancaBio
        {
            get { return nivelSegurancaBio; }
            set { nivelSegurancaBio = value; }
        }

        private byte validaCreditoAcesso;
        public byte ValidaCreditoAcesso
        {
            get { return validaCreditoAcesso; }
            set { validaCreditoAcesso = value; }
        }
        private byte utilizaDisplay;
        public byte UtilizaDisplay
        {
            get { return utilizaDisplay; }
            set { utilizaDisplay = value; }
        }
        /// <summary>
        /// Both urna values are read from the stream as 32-bit integers.
        /// </summary>
        private int sensorUrna;
        public int SensorUrna
        {
            get { return sensorUrna; }
            set { sensorUrna = value; }
        }
        private int tempoSensorUrna;
        public int TempoSensorUrna
        {
            get { return tempoSensorUrna; }
            set { tempoSensorUrna = value; }
        }
        /// <summary>
        /// TratarDispositivo appends to this list without clearing it, so parsing the same object
        /// twice adds the entries again.
        /// </summary>
        private List<TipoPessoa> tipoPessoa = new List<TipoPessoa>();

        public List<TipoPessoa> TipoPessoa
        {
            get { return tipoPessoa; }
            set { tipoPessoa = value; }
        }


        public override void TratarDispositivo(ref byte[] array)
        {
            // Fields are read in this exact order. The widths are 1, 2, 2, 1 and 2 (the flags),
            // then four single bytes, a 2-byte antidupla time, five single bytes, two 4-byte
            // values and the 4-byte count, 31 bytes in all; changing any width shifts every later
            // field.
            readerId = DeslocaArrayBytes(ref array, 1)[0];
            nivelAnterior = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            proximoNivel = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            direcao = (DeslocaArrayBytesNumeros(ref array, 1))[0];
            TratarCheckFlag(BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0));

            verificaAutorizador = DeslocaArrayBytes(ref array, 1)[0];
            maximoPessoasEscoltadas = DeslocaArrayBytes(ref array, 1)[0];
            tipoLeitor = DeslocaArrayBytes(ref array, 1)[0];
            tecnologia = DeslocaArrayBytes(ref array, 1)[0];
            tempoAntidupla = BitConverter.ToInt16(DeslocaArrayBytesNumeros(ref array, 2), 0);
            tipoValidacaoBio = DeslocaArrayBytes(ref array, 1)[0];
            tecnologiaBio = DeslocaArrayBytes(ref array, 1)[0];
            nivelSegurancaBio = DeslocaArrayBytes(ref array, 1)[0];
            validaCreditoAcesso = DeslocaArrayBytes(ref array, 1)[0];
            utilizaDisplay=DeslocaArrayBytes(ref array, 1)[0];
            sensorUrna = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            tempoSensorUrna = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);

            var qtdTipoPessoas = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            // The count is checked against the bytes left before the loop; a negative or larger
            // value throws.
            if (qtdTipoPessoas < 0 || qtdTipoPessoas > array.Length)
                throw new ArgumentOutOfRangeException("array", "Quantidade de tipos de pessoa inválida: " + qtdTipoPessoas);
            for (int i = 0; i < qtdTipoPessoas; i++)
            {
                // Each TipoPessoa reads its own bytes from the array and receives this device's
                // DeveciId.
                tipoPessoa.Add(new TipoPessoa(ref array,DeveciId));
            }
        }

        /// <summary>
        /// Renders the flag as a binary string padded to 15 digits and reads the ten lowest bits
        /// from the right. For example, flag 5 becomes "000000000000101", so faixaHorariaPermissao
        /// and permissao are true and faixaHorariaPessoa is false. Bits above bit 9 are ignored. A
        /// negative flag gives a 16-digit two's-complement string, and counting from the end still
        /// selects the same bits.
        /// </summary>
        private void TratarCheckFlag(short flag)
        {
            String bitflag = Convert.ToString(flag, 2).PadLeft(15, '0');
            // Bit 0 is the last character; each following line moves one position left, up to bit
            // 9 for intervaloAlmoco.
            faixaHorariaPermissao = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring(bitflag.Length - 1, 1)));
            faixaHorariaPessoa = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 2, 1)));
            permissao = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 3, 1)));
            afastamento = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 4, 1)));
            situacaoCracha = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 5, 1)));
            validadeCracha = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 6, 1)));
            nivel = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 7, 1)));
            antiDupla = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 8, 1)));
            interJornada = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 9, 1)));
            intervaloAlmoco = Convert.ToBoolean(Convert.ToInt32(bitflag.Substring((bitflag.Length) - 10, 1)));
        }
    }
}
