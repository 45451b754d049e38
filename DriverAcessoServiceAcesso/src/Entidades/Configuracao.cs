/*
 * Keeps a device configuration twice: as typed properties backed by private fields, and as a
 * 50-byte image. Nearly every setter also writes its value at a fixed offset of that image, so the
 * image holds the last value set through each of those properties. Single-byte settings go
 * straight into their slot and int settings are narrowed with Convert.ToByte. The master card
 * fills seven bytes and the digit count fills two. BloquearDispositivo, DispositivoNormal and
 * DispositivoInvertido edit the image directly without touching the fields, so the fields keep the
 * saved configuration that DispositivoNormal copies back after a block or an inversion.
 */
using System;

namespace DriverAcessoService.Acesso.Entidades
{
    public class Configuracao
    {
        /// <summary>
        /// The 50-byte image exposed as Buffer100, with offsets 0 to 49 written by the setters
        /// below; it starts all zero, so a setting that is never assigned reads as 0 in the image.
        /// </summary>
        private byte[] buffer100 = new byte[50];

        private byte _modoOperacao;
        private byte _habilitaTeclado;
        /// <summary>
        /// The four actuation fields are ints, but each is stored in a single image byte, so only
        /// values 0 to 255 fit.
        /// </summary>
        private int _acionamento1;
        private int _acionamento2;
        private int _tempoAcionamento1;
        private int _tempoAcionamento2;
        private byte formatoCartao;
        private byte _valorLeitor1;
        private byte _valorLeitor2;
        private byte _empresaMenosSignificativo;
        private byte _empresaMaisSignificativo;
        private byte _nivelControleAcesso;
        private byte _senhaParaControleAcesso;
        private byte _listaParaControleAcesso;
        private byte _qtdDigitosCartao;
        private byte _capacidadeFila50;
        private byte _revistaAleatoria;
        private byte _registraAcessoNegado;
        private byte _cartaoMasterLiberaAcesso;
        private bool _logicaRele;
        private byte _bloqueioAutomatico;
        private byte _tecladoEcoaAsterisco;
        private byte _definirFuncaoDefaultLeitoresProximidade;
        private String _cartaoMaster;
        private byte _pictogramasCatracaMillenium;
        private byte _desabilitaBip;
        private byte _sensor1;
        private byte _EventoSensor2;
        private byte _EventoSensor3;
        private byte _tempoEventoSensor1;
        private byte _tempoEventoSensor2;
        private byte _tempoEventoSensor3;
        private byte _permiteCadastramentoBioVerid = 1;
        private byte _dadosOnlineComDataHora;
        private ushort numDigitosVariaveisAceitos;
        private byte _configurar2LeitoresWiegand = 0;
        private byte defaultSensorBio;
        private byte configPCIAcionamentos;
        private byte tiposEspeciaisCodigoBarras;
        private byte reconhecimentoBiometrico;
        private byte trabalhaCom16DigitosBiometria;

        /// <summary>
        /// Replacing the array sends every later setter write to the new array. Values written
        /// earlier are not carried over, and an array shorter than 50 bytes makes any later setter
        /// that writes past its end throw IndexOutOfRangeException.
        /// </summary>
        public byte[] Buffer100
        {
            get
            {
                return buffer100;
            }
            set
            {
                buffer100 = value;
            }
        }

        public byte ModoOperacao
        {
            get
            {
                return _modoOperacao;
            }
            set
            {
                _modoOperacao = value;
                buffer100[0] = Convert.ToByte(_modoOperacao);
            }
        }

        public byte HabilitaTeclado
        {
            get
            {
                return _habilitaTeclado;
            }
            set
            {
                _habilitaTeclado = value;
                buffer100[1] = Convert.ToByte(_habilitaTeclado);
            }
        }

        public int Acionamento1
        {
            get
            {
                return _acionamento1;
            }
            set
            {
                _acionamento1 = value;
                // Convert.ToByte throws OverflowException for values outside 0 to 255. The field
                // is assigned before that, so after a failed set the property returns the new
                // value while offset 2 keeps the old one; offsets 3, 4 and 5 below behave the same
                // way.
                buffer100[2] = Convert.ToByte(_acionamento1);
            }
        }

        public int Acionamento2
        {
            get
            {
                return _acionamento2;
            }
            set
            {
                _acionamento2 = value;
                buffer100[3] = Convert.ToByte(_acionamento2);
            }
        }

        public int TempoAcionamento1
        {
            get
            {
                return _tempoAcionamento1;
            }
            set
            {
                _tempoAcionamento1 = value;
                buffer100[4] = Convert.ToByte(_tempoAcionamento1);
            }
        }

        public int TempoAcionamento2
        {
            get
            {
                return _tempoAcionamento2;
            }
            set
            {
                _tempoAcionamento2 = value;
                buffer100[5] = Convert.ToByte(_tempoAcionamento2);
            }
        }

        public byte FormatoCartao
        {
            get
            {
                return formatoCartao;
            }
            set
            {
                formatoCartao = value;
                buffer100[6] = formatoCartao;
            }
        }

        public byte ValorLeitor1
        {
            get
            {
                return _valorLeitor1;
            }
            set
            {
                _valorLeitor1 = value;
                buffer100[7] = Convert.ToByte(_valorLeitor1);
            }
        }

        public byte ValorLeitor2
        {
            get
            {
                return _valorLeitor2;
            }
            set
            {
                _valorLeitor2 = value;
                buffer100[8] = Convert.ToByte(_valorLeitor2);
            }
        }

        public byte EmpresaMenosSignificativo
        {
            get
            {
                return _empresaMenosSignificativo;
            }
            set
            {
                _empresaMenosSignificativo = value;
                // The company number is split over two bytes, the low part at offset 9 and the
                // high part at offset 10; for 258 (0x0102), EmpresaMenosSignificativo is 0x02 and
                // EmpresaMaisSignificativo is 0x01.
                buffer100[9] = value;

            }
        }

        public byte EmpresaMaisSignificativo
        {
            get
            {
                return _empresaMaisSignificativo;
            }
            set
            {
                _empresaMaisSignificativo = value;
                buffer100[10] = value;
            }
        }

        public byte NivelControleAcesso
        {
            get
            {
                return _nivelControleAcesso;
            }
            set
            {
                _nivelControleAcesso = value;
                buffer100[11] = _nivelControleAcesso;
            }
        }

        public byte SenhaParaControleAcesso
        {
            get
            {
                return _senhaParaControleAcesso;
            }

            set
            {
                _senhaParaControleAcesso = value;
                buffer100[12] = value;
            }
        }

        public byte ListaParaControleAcesso
        {
            get
            {
                return this._listaParaControleAcesso;
            }
            set
            {
                this._listaParaControleAcesso = value;
                this.buffer100[13] = value;
            }
        }

        public byte QtdDigitosCartao
        {
            get
            {
                return _qtdDigitosCartao;
            }
            set
            {
                this._qtdDigitosCartao = value;
                this.buffer100[14] = value;
            }
        }

        public byte CapacidadeFila50
        {
            get
            {
                return _capacidadeFila50;
            }
            set
            {
                this._capacidadeFila50 = value;
                this.buffer100[15] = value;
            }
        }

        public byte RevistaAleatoria
        {
            get
            {
                return _revistaAleatoria;
            }
            set
            {
                this._revistaAleatoria = value;
                this.buffer100[16] = value;
            }

        }

        public byte RegistraAcessoNegado
        {
            get
            {
                return _registraAcessoNegado;
            }
            set
            {
                _registraAcessoNegado = value;
                buffer100[17] = value;
            }

        }

        public byte CartaoMasterLiberaAcesso
        {
            get
            {
                return _cartaoMasterLiberaAcesso;
            }
            set
            {
                _cartaoMasterLiberaAcesso = value;
                buffer100[18] = value;
            }
        }

        public bool LogicaRele
        {
            get
            {
                return _logicaRele;
            }
            set
            {
                _logicaRele = value;
                // Convert.ToByte on a bool stores true as 1 and false as 0 at offset 19.
                buffer100[19] = Convert.ToByte(value);
            }
        }

        public byte BloqueioAutomatico
        {
            get
            {
                return this._bloqueioAutomatico;
            }
            set
            {
                this._bloqueioAutomatico = value;
                this.buffer100[20] = value;
            }
        }

        public byte TecladoEcoaAsterisco
        {
            get
            {
                return this._tecladoEcoaAsterisco;
            }
            set
            {
                this._tecladoEcoaAsterisco = value;
                // This setting sits at offset 23; no member here writes offsets 21 and 22.
                this.buffer100[23] = value;
            }
        }

        public byte DefinirFuncaoDefaultLeitoresProximidade
        {
            get
            {
                return this._definirFuncaoDefaultLeitoresProximidade;
            }
            set
            {
                this._definirFuncaoDefaultLeitoresProximidade = value;
                this.buffer100[24] = value;
            }
        }

        public String CartaoMaster
        {
            get
            {
                return this._cartaoMaster;
            }
            set
            {
                this._cartaoMaster = value;
                // The card string is left-padded with zeros to 14 characters and passed to
                // Utils.ConverterNumeroCartaoParaBCD with a length of 7, and the 7 bytes returned
                // are copied into offsets 25 to 31. A null value throws at value.ToString() after
                // the field is already assigned, and a result shorter than 7 bytes makes
                // Array.Copy throw.
                Array.Copy(Utils.ConverterNumeroCartaoParaBCD(value.ToString().PadLeft(14, '0'), 7), 0, this.buffer100, 25, 7);
            }
        }

        public byte PictogramasCatracaMillenium
        {
            get
            {
                return this._pictogramasCatracaMillenium;
            }
            set
            {
                this._pictogramasCatracaMillenium = value;
                this.buffer100[32] = value;
            }
        }

        public byte DesabilitaBip
        {
            get
            {
                return this._desabilitaBip;
            }
            set
            {
                this._desabilitaBip = value;
                this.buffer100[33] = value;
            }
        }

        /// <summary>
        /// Reads and writes the field named _sensor1, stored at offset 34 just before the
        /// EventoSensor2 and EventoSensor3 offsets.
        /// </summary>
        public byte BotaoExterno
        {
            get
            {
                return this._sensor1;
            }
            set
            {
                this._sensor1 = value;
                this.buffer100[34] = value;
            }
        }

        public byte EventoSensor2
        {
            get
            {
                return this._EventoSensor2;
            }
            set
            {
                this._EventoSensor2 = value;
                this.buffer100[35] = value;
            }
        }

        public byte EventoSensor3
        {
            get
            {
                return this._EventoSensor3;
            }
            set
            {
                this._EventoSensor3 = value;
                this.buffer100[36] = value;
            }
        }

        public byte TempoEventoSensor1
        {
            get
            {
                return this._tempoEventoSensor1;
            }
            set
            {
                this._tempoEventoSensor1 = value;
                this.buffer100[37] = value;
            }
        }

        public byte TempoEventoSensor2
        {
            get
            {
                return this._tempoEventoSensor2;
            }
            set
            {
                this._tempoEventoSensor2 = value;
                this.buffer100[38] = value;
            }
        }

        public byte TempoEventoSensor3
        {
            get
            {
                return this._tempoEventoSensor3;
            }
            set
            {
                this._tempoEventoSensor3 = value;
                this.buffer100[39] = value;
            }
        }

        public byte PermiteCadastramentoBioNoEquipamento
        {
            get
            {
                return this._permiteCadastramentoBioVerid;
            }
            set
            {
                this._permiteCadastramentoBioVerid = value;
                this.buffer100[40] = value;
            }
        }

        public byte DadosOnlineDataHora
        {
            get
            {
                return this._dadosOnlineComDataHora;
            }
            set
            {
                this._dadosOnlineComDataHora = value;
                this.buffer100[41] = value;
            }
        }

        public ushort NumDigitosVariaveisAceitos
        {
            get
            {
                return numDigitosVariaveisAceitos;
            }
            set
            {
                numDigitosVariaveisAceitos = value;
                // The ushort is written high byte first. BitConverter.GetBytes returns host byte
                // order, so on a little-endian host index 1 is the high byte: for 300 (0x012C),
                // offset 42 gets 0x01 and offset 43 gets 0x2C.
                buffer100[42] = BitConverter.GetBytes(value)[1];
                buffer100[43] = BitConverter.GetBytes(value)[0];
            }
        }

        public byte Configurar2LeitoresWiegand
        {
            get
            {
                return this._configurar2LeitoresWiegand;
            }
            set
            {
                // Only the field is stored here; offset 44 is written by Habilitar2Leitores.
                this._configurar2LeitoresWiegand = value;
            }
        }

        /// <summary>
        /// Encodes the two flags as a two-bit value at offset 44, with bit 0 for tipoWiegand and
        /// bit 1 for msgSegundoLeitor. false/false gives 0, true/false gives 1, false/true gives 2
        /// and true/true gives 3. The four branches cover every combination, so the byte is always
        /// written.
        /// </summary>
        public void Habilitar2Leitores(bool tipoWiegand, bool msgSegundoLeitor)
        {
            if (tipoWiegand == false && msgSegundoLeitor == false)
            {
                buffer100[44] = 0;
            }
            else if (tipoWiegand && msgSegundoLeitor == false)
            {
                buffer100[44] = 1;
            }
            else if (tipoWiegand == false && msgSegundoLeitor)
            {
                buffer100[44] = 2;
            }
            else if (tipoWiegand && msgSegundoLeitor)
            {
                buffer100[44] = 3;
            }
        }

        /// <summary>
        /// These five settings take the last offsets, 45 to 49, which fill out the 50-byte image.
        /// </summary>
        public byte DefaultSensorBio { get => defaultSensorBio; set { defaultSensorBio = value; buffer100[45] = value; } }
        public byte ConfigPCIAcionamentos { get => configPCIAcionamentos; set { configPCIAcionamentos = value; buffer100[46] = value; } }
        public byte TiposEspeciaisCodigoBarras { get => tiposEspeciaisCodigoBarras; set { tiposEspeciaisCodigoBarras = value; buffer100[47] = value; } }
        public byte ReconhecimentoBiometrico { get => reconhecimentoBiometrico; set { reconhecimentoBiometrico = value; buffer100[48] = value; } }
        public byte TrabalhaCom16DigitosBiometria { get => trabalhaCom16DigitosBiometria; set { trabalhaCom16DigitosBiometria = value; buffer100[49] = value; } }

        /// <summary>
        /// Zeroes the keyboard byte, both actuation bytes and both reader bytes (offsets 1, 2, 3, 7
        /// and 8) in the image only. The properties keep their values, so DispositivoNormal can
        /// restore them; offsets 4 and 5 are left as they are.
        /// </summary>
        public void BloquearDispositivo()
        {
            this.Buffer100[1] = 0;
            this.Buffer100[2] = 0;
            this.Buffer100[3] = 0;
            this.Buffer100[7] = 0;
            this.Buffer100[8] = 0;
        }

        /// <summary>
        /// Copies the stored keyboard, actuation, actuation-time and reader settings back into
        /// offsets 1 to 5, 7 and 8. In an unchecked context the (byte) casts truncate instead of
        /// throwing, so an int field holding 300 writes 44 here.
        /// </summary>
        public void DispositivoNormal()
        {
            this.Buffer100[1] = this.HabilitaTeclado;
            this.Buffer100[2] = (byte)this.Acionamento1;
            this.Buffer100[3] = (byte)this.Acionamento2;
            this.Buffer100[4] = (byte)this.TempoAcionamento1;
            this.Buffer100[5] = (byte)this.TempoAcionamento2;
            this.Buffer100[7] = this.ValorLeitor1;
            this.Buffer100[8] = this.ValorLeitor2;
        }

        /// <summary>
        /// Overwrites only the two reader bytes with the given values and leaves ValorLeitor1 and
        /// ValorLeitor2 unchanged, so a later DispositivoNormal puts the configured reader values
        /// back.
        /// </summary>
        public void DispositivoInvertido(byte valorL1, byte valorL2)
        {
            this.Buffer100[7] = valorL1;
            this.Buffer100[8] = valorL2;
        }
    }

}
