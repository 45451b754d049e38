using System;
using System.Collections;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    /// <summary>
    /// Tipo: 0x03, subtipo 0x04
    /// Classe 0x03 para empregados.
    /// Notifica um novo evento para o cliente.Contém um objeto do tipo NotificaEvento
    /// </summary>
    public class M03_04NotificaEvento : MsgEnvioSenior
    {
        NotificaEvento eventoAtual;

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
        /// Codigo do Evento Ocorrido.
        /// </summary>
        /// <remarks>
        /// tabela anexo X byte(s)
        /// </remarks>
        byte tipoEvento;

        /// <summary>
        /// Essa classe será definida como Singleton, neste exato momento a travé da geração do evento será consumida apenas por um cliente
        /// isso significa que estamos fazendo uma aplicação Servidor de Tallania para 1 cliente específico, caso queiram 
        /// deixaremos se não Singleton apenas um controle de concorrencia para acessar essa classe atribuída.
        /// </summary>
        static M03_04NotificaEvento _M03_04NotificaEvento;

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
        /// Codigo do Evento Ocorrido.
        /// </summary>
        /// <remarks>
        /// tabela anexo X byte(s)
        /// </remarks>
        public byte TipoEvento
        {
            get { return tipoEvento; }
            set { tipoEvento = value; }
        }

        #endregion Propriedades

        /// <summary>
        /// Segundo padrão singleton instancia essa classe para que em toda aplicação utilize apenas 1 instancia dela.
        /// </summary>
        /// <param name="numero">Número da mensagem</param>
        /// <param name="evento">Evento a ser notificado</param>
        /// <returns>Instância única da classe</returns>
        public static M03_04NotificaEvento getInstance(byte numero, NotificaEvento evento)
        {
            if (_M03_04NotificaEvento == null)
            {
                _M03_04NotificaEvento = new M03_04NotificaEvento(numero, evento);
            }
            else 
            {
                _M03_04NotificaEvento.Numero = numero;
                _M03_04NotificaEvento.eventoAtual = evento;
                // The shared instance is overwritten on every call, so a packet taken from an
                // earlier call reflects the newest event unless it was written first.
                _M03_04NotificaEvento.MontarPacote(numero, evento);
            }

            return _M03_04NotificaEvento;
        }

        /// <summary>
        /// Método Construtor
        /// </summary>
        /// <param name="numero">Número da mensagem</param>
        /// <param name="evento">Evento a ser notificado</param>
        public M03_04NotificaEvento(byte numero, NotificaEvento evento) : base()
        {
            this.Numero = numero;
            this.eventoAtual = evento;
            MontarPacote(numero, evento);
           
        }

        private void MontarPacote(byte numero, NotificaEvento evento)
        {
            eventoAtual = evento;
            // Two single-byte fields, online and tipoEvento, are added outside the arrays.
            int bytesDiferenca = 2;

            this.Numero = numero;
            this.Tipo = 0x03;
            this.Codigo = 0x04;
            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);
            // No cast is applied, so the field widths follow the declared types of
            // evento.Dispositivo and evento.Gmt, and tamanhoPacote below adapts to them.
            this.dispositivo = BitConverter.GetBytes(evento.Dispositivo);
            this.data = BitConverter.GetBytes(Utils.ConverterDataParaNumero(evento.Data));
            this.gmt = BitConverter.GetBytes(evento.Gmt);
            this.online = evento.Online;
            this.tipoEvento = evento.TipoEvento;
            // Worked example, assuming int device, uint date and short GMT: 9 + 4 + 4 + 2 + 2 = 21
            // bytes.
            this.tamanhoPacote = (UInt32)(9 + this.dispositivo.Length + this.data.Length + this.gmt.Length + bytesDiferenca);
            this.Tamanho = BitConverter.GetBytes(tamanhoPacote);
        }

        public override IEnumerator GetEnumerator()
        {
            
            // The packet is rebuilt so the in-place reversals below always start from BitConverter
            // order.
            MontarPacote(Numero, eventoAtual);
            Array.Reverse(this.Tamanho);
            for (int posicao = 0; posicao < this.Tamanho.Length; posicao++)
            {
                yield return this.Tamanho[posicao];
            }

            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            // 0x05 Cabeçalho Fixo: 9 byte(s)
            Array.Reverse(this.TamanhoCabecalho);
            for (int posicao = 0; posicao < this.TamanhoCabecalho.Length; posicao++)
            {
                yield return this.TamanhoCabecalho[posicao];
            }

            // tamanho dispositivo
            Array.Reverse(this.dispositivo);
            for (int posicao = 0; posicao < this.dispositivo.Length; posicao++)
            {
                yield return this.dispositivo[posicao];
            }

            // tamanho data evento
            Array.Reverse(this.data);
            for (int posicao = 0; posicao < this.data.Length; posicao++)
            {
                yield return this.data[posicao];
            }

            // tamanho GMT
            Array.Reverse(this.gmt);
            for (int posicao = 0; posicao < this.gmt.Length; posicao++)
            {
                yield return this.gmt[posicao];
            }

            // online
            yield return this.online;

            // TipoEvento
            yield return this.tipoEvento;         

        } 

        public override byte[] Escrever()
        {
            try
            {
                // The lock on this instance serializes writers of the shared singleton, so the
                // rebuild and the copy happen together; GetEnumerator does not take this lock.
                lock (this)
                {
                    MontarPacote(Numero, eventoAtual);
                    int posicao = 0;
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
                    AcrescentarPacote(ref posicao, ref buffer, tipoEvento);

                    return buffer;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("M03_04NotificaEvento -> " + ex.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanhoMsg = LerArrayBytesNumeros(array, 0, 4);
            // The device number is read at offset 9, right after the 9-byte header.
            int dispositivoMsg = LerArrayBytesNumeros(array, 9, 4);

            if(tamanhoMsg == array.Length && dispositivoMsg == this.eventoAtual.Dispositivo)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            try
            {
                // Falls back to the base text if formatting fails, for example when there is no
                // current event.
                return String.Format("Tamanho do Pacote {0} codigo {1}_{2} data {3} dispositivo {4}", tamanhoPacote, Codigo, Tipo, eventoAtual.Data.ToString("dd/MM/yyyy HH:mm"), eventoAtual.Dispositivo);
            }
            catch
            {
                return base.ToString();
            }
        }
    }
}
