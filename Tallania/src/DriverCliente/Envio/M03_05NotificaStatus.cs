using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    /// <summary>
    /// Tipo: 0x03, subtipo 0x05
    /// Classe 0x03 para empregados.
    /// Notifica o status de um recurso para o cliente. Contém um objeto do tipo NotificaRecurso
    /// </summary>
    public class M03_05NotificaStatus : MsgEnvioSenior
    {
        NotificaRecurso recursoAtual;

        /// <summary>
        /// Tamanho do Pacote
        /// </summary>
        uint tamanhoPacote;
        /// <summary>
        /// Número de série do dispositivo de origem do Evento
        /// </summary>
        byte[] dispositivo;
        /// <summary>
        /// Data do Evento na contabilizacao de segundos desde 01/01/2000 00:00:00
        /// </summary>
        byte[] data;
        /// <summary>
        /// Total de segundos a + no fuso atual em relação ao GMT ZERO
        /// </summary>
        byte[] gmt;

        /// <summary>
        /// 1 - ON LINE / 0 - OFFLINE
        /// </summary>
        byte online;

        /// <summary>
        /// Porcentagem de acionamento.
        /// 0=Desligado , 100=Ligado continuamente , NN=%
        /// </summary>
        byte percentual;

        /// <summary>
        /// 1=Strike , 2=Buzzer , 3=Led , 4=Anti-Pass-Back , 6=Ouvidor
        /// </summary>
        byte recurso;

        #region Propriedades

        /// <summary>
        /// Número de série do dispositivo de origem do Alarme
        /// </summary>
        public byte[] Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        /// <summary>
        /// Data do Alarme na contabilizacao de segundos desde 01/01/2000 00:00:00
        /// </summary>
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Total de segundos a + no fuso atual em relação ao GMT ZERO
        /// </summary>
        public byte[] Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }

        /// <summary>
        /// 1-ON LINE / 0-OFFLINE
        /// </summary>
        public byte Online
        {
            get { return online; }
            set { online = value; }
        }

        /// <summary>
        /// Porcentagem de acionamento.
        /// 0=Desligado , 100=Ligado continuamente , NN=%
        /// </summary>
        public byte Percentual
        {
            get { return percentual; }
            set { percentual = value; }
        }

        /// <summary>
        /// 1=Strike , 2=Buzzer , 3=Led , 4=Anti-Pass-Back , 6=Ouvidor
        /// </summary>
        public byte Recurso
        {
            get { return recurso; }
            set { recurso = value; }
        }

        #endregion Propriedades

        /// <summary>
        /// Método Construtor
        /// </summary>
        /// <param name="numero">Número da mensagem</param>
        /// <param name="recurso">Recurso cujo status será notificado</param>
        public M03_05NotificaStatus(byte numero, NotificaRecurso recurso)
            : base()
        {
            recursoAtual = recurso;
            this.Numero = numero;
            MontarMensagem(recursoAtual);
        }

        private void MontarMensagem(NotificaRecurso recurso)
        {
            // The three single-byte fields online, percentual and recurso, which are counted
            // outside the variable-length arrays.
            int bytesDiferenca = 3;
            
            this.Tipo = 0x03;
            this.Codigo = 0x05;
            // The fixed header is 9 bytes: 4 for the size, 1 each for number, type and code, and 2
            // for the header size.
            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
            // The value is cast to UInt32 so that the device field is always 4 bytes, matching the
            // offset-9, 4-byte read in ValidarMensagem.
            this.dispositivo = BitConverter.GetBytes((UInt32)recurso.Dispositivo);
            this.data = BitConverter.GetBytes((UInt32)Utils.ConverterDataParaNumero(recurso.Data));
            // The value is cast to UInt16, so the GMT field is 2 bytes and any offset outside the
            // UInt16 range wraps.
            this.gmt = BitConverter.GetBytes((UInt16)recurso.Gmt);
            this.online = recurso.Online;
            this.percentual = recurso.Porcentagem;
            this.recurso = recurso.TipoRecurso;
            // Worked example: 9 + 4 (device) + 4 (date) + 2 (gmt) + 3 = 22 bytes, which is both
            // the buffer size and the value sent in Tamanho.
            this.tamanhoPacote = (UInt32)(9 + this.dispositivo.Length + this.data.Length + this.gmt.Length + bytesDiferenca);
            this.Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        /// <summary>
        /// The byte arrays are rebuilt first because Array.Reverse below flips them in place; a
        /// second enumeration without rebuilding would emit them in the opposite order.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            MontarMensagem(recursoAtual);

            // BitConverter yields the machine's byte order, so reversing on a little-endian host
            // sends each number most significant byte first.
            Array.Reverse(this.Tamanho);
            for (int posicao = 0; posicao < this.Tamanho.Length; posicao++)
            {
                yield return this.Tamanho[posicao];
            }

            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            Array.Reverse(this.TamanhoCabecalho);
            for (int posicao = 0; posicao < this.TamanhoCabecalho.Length; posicao++)
            {
                yield return this.TamanhoCabecalho[posicao];
            }

            Array.Reverse(this.dispositivo);
            for (int posicao = 0; posicao < this.dispositivo.Length; posicao++)
            {
                yield return this.dispositivo[posicao];
            }

            Array.Reverse(this.data);
            for (int posicao = 0; posicao < this.data.Length; posicao++)
            {
                yield return this.data[posicao];
            }

            Array.Reverse(this.gmt);
            for (int posicao = 0; posicao < this.gmt.Length; posicao++)
            {
                yield return this.gmt[posicao];
            }
            
            yield return this.online;

            yield return this.percentual;
            yield return this.recurso;   
        }

        /// <summary>
        /// The packet is rebuilt before writing so that the arrays are back in BitConverter order
        /// after any earlier enumeration reversed them.
        /// </summary>
        public override byte[] Escrever()
        {
            try
            {
                MontarMensagem(recursoAtual);
                int posicao = 0;
                // The buffer length comes from tamanhoPacote, so every field appended below must
                // be counted in MontarMensagem or AcrescentarPacote will run past the end.
                byte[] buffer = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref buffer, this.Tamanho);
                AcrescentarPacote(ref posicao, ref buffer, this.Numero);
                AcrescentarPacote(ref posicao, ref buffer, this.Tipo);
                AcrescentarPacote(ref posicao, ref buffer, this.Codigo);
                AcrescentarPacote(ref posicao, ref buffer, this.TamanhoCabecalho);

                AcrescentarPacote(ref posicao, ref buffer, dispositivo);
                AcrescentarPacote(ref posicao, ref buffer, data);
                AcrescentarPacote(ref posicao, ref buffer, gmt);
                AcrescentarPacote(ref posicao, ref buffer, online);
                AcrescentarPacote(ref posicao, ref buffer, percentual);
                AcrescentarPacote(ref posicao, ref buffer, recurso);
                return buffer;
            }
            catch (Exception ex)
            {
                throw new Exception("M03_05NotificaStatus -> " + ex.Message);
            }
        }

        /// <summary>
        /// Accepts the message only when its leading 4-byte size equals the array length and the 4
        /// bytes at offset 9, just after the header, match the notified device.
        /// </summary>
        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoMsg = LerArrayBytesNumeros(array, 0, 4);
            int dispositivoMsg = LerArrayBytesNumeros(array, 9, 4);
            if (tamanhoMsg == array.Length && dispositivoMsg == this.recursoAtual.Dispositivo)
            {
                return true;
            }
            return false;
        }
    }
}
