/*
 * Builds the client authentication request as a 10-byte header followed by the 2-byte driver id
 * and the raw certificate. The header holds a 4-byte total size, the message number, protocol,
 * type, code and a 2-byte header size. The constructor fixes every size and header value.
 * GetEnumerator yields the fields in the same order that Escrever appends them. ValidarMensagem
 * checks a received buffer against its own leading size field.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

namespace Tallania.DriverCliente.Envio {
    public class M01_01Autenticacao : MsgEnvioSenior {
        #region Atributos
        /// <summary>
        /// Total packet length in bytes, which also sizes the buffer in Escrever; it is set only in
        /// the constructor, and the Certificado and Driver setters leave it unchanged.
        /// </summary>
        uint tamanhoPacote;
        byte protocolo;
        byte[] certificado;
        byte[] driver;

        public byte Protocolo {
            get {
                return protocolo;
            }

            set {
                protocolo = value;
            }
        }

        public byte[] Certificado {
            get {
                return certificado;
            }

            set {
                certificado = value;
            }
        }

        public byte[] Driver {
            get {
                return driver;
            }

            set {
                driver = value;
            }
        }
        #endregion

        #region Construtores
        /// <summary>
        /// certificado must not be null, since its Length is read below.
        /// </summary>
        public M01_01Autenticacao(byte numero, ushort driver, byte[] certificado) {
            // A ushort always gives 2 bytes, in the host's byte order.
            this.driver = BitConverter.GetBytes(driver);
            this.certificado = certificado;

            // The header is 10 bytes; for example, a 20-byte certificate gives 10 + 2 + 20 = 32.
            tamanhoPacote = (uint)(10 + this.driver.Length +
                             this.certificado.Length);
            Tamanho = BitConverter.GetBytes(tamanhoPacote);

            Numero = numero;
            protocolo = 7;
            Tipo = 1;
            Codigo = 1;
            TamanhoCabecalho = BitConverter.GetBytes((ushort)10);
        }
        #endregion

        #region Métodos
        #region Implementando GetEnumerator da interface IEnumerable
        public override IEnumerator GetEnumerator() {
            // The numeric fields are read backwards, big-endian, and left as they are, so every
            // enumeration and Escrever see the same bytes.
            for (int posicao = Tamanho.Length - 1; posicao >= 0; posicao--) {
                yield return Tamanho[posicao];
            }

            yield return Numero;
            yield return protocolo;
            yield return Tipo;
            yield return Codigo;

            for (int posicao = TamanhoCabecalho.Length - 1; posicao >= 0; posicao--) {
                yield return TamanhoCabecalho[posicao];
            }

            for (int posicao = driver.Length - 1; posicao >= 0; posicao--) {
                yield return driver[posicao];
            }

            // The certificate is yielded in its given order, unlike the numeric fields.
            for(int posicao = 0; posicao < certificado.Length; posicao++) {
                yield return certificado[posicao];
            }
        }
        #endregion

        #region Escrever()
        /// <summary>
        /// Retorna uma mensagem, no primeiro índice do array está o byte
        /// mais significativo.
        /// </summary>
        /// <returns>Retorna a requisição</returns>
        public override byte[] Escrever() {
            try {
                // Running write position, passed by ref to each append, so the order of the calls
                // below fixes the byte layout.
                int tamanho = 0;
                byte[] vetorEnvio = new byte[tamanhoPacote];

                AcrescentarPacote(ref tamanho, ref vetorEnvio, Tamanho);

                AcrescentarPacote(ref tamanho, ref vetorEnvio, Numero);
                AcrescentarPacote(ref tamanho, ref vetorEnvio, protocolo);
                AcrescentarPacote(ref tamanho, ref vetorEnvio, Tipo);
                AcrescentarPacote(ref tamanho, ref vetorEnvio, Codigo);

                AcrescentarPacote(ref tamanho, ref vetorEnvio,
                TamanhoCabecalho);

                AcrescentarPacote(ref tamanho, ref vetorEnvio, driver);
                AcrescentarPacoteString(ref tamanho, ref vetorEnvio,
                                        certificado);

                return vetorEnvio;
            }

            catch(Exception e) {
                // Only the message is kept, prefixed with the class name; the inner exception's
                // type and stack trace are not carried over.
                throw new Exception("M01_01Autenticacao -> " + e.Message);
            }
        }
        #endregion

        #region ValidarMensagem(byte[] array)
        public override bool ValidarMensagem(byte[] array) {
            // Reads the 4-byte size field at offset 0.
            int myTam = LerArrayBytesNumeros(array, 0, 4);

            // The message is valid only when the declared size equals the received length exactly.
            if(myTam == array.Length) {
                return true;
            }

            return false;
        }
        #endregion
        #endregion
    }
}
