/*
 * Turns a received user-list buffer into lists of card numbers and keeps the template lists that
 * go with them. The caller fills BufferListaUsuario, and one of the loading methods consumes it.
 * CarregarCartoes and CarregarCartoesExclusao reset it in a finally block, while
 * CarregarCartoesASC resets it at its last line. Two layouts are read: zero-terminated ASCII
 * strings, and blocks of a 2-byte record count and a 2-byte record length followed by that many
 * records, which BCDToDecSub turns into digits. Exclusion cards are also stored through
 * TemplateExclusaoDao, and RemoverExistentes drops cards already listed by TemplateDAO.
 */
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using System;
using System.Collections.Generic;

namespace DriverAcessoService.Acesso.Entidades
{
    public class ManutencaoTemplate
    {
        private int numeroUltimoPacote = 0;

        public int NumeroUltimoPacote
        {
            get { return numeroUltimoPacote; }
            set { numeroUltimoPacote = value; }
        }

        private int numeroPacote = 0;

        public int NumeroPacote
        {
            get { return numeroPacote; }
            set { numeroPacote = value; }
        }

        private int tamanhoPacoteRecebido;

        public int TamanhoPacoteRecebido
        {
            get { return tamanhoPacoteRecebido; }
            set { tamanhoPacoteRecebido = value; }
        }

        private bool kq;

        public bool processoGravacao
        {
            get { return kq; }
            set { kq = value; }
        }

        private byte[] bufferListaUsuario = new byte[0];

        public byte[] BufferListaUsuario
        {
            get { return bufferListaUsuario; }
            set { bufferListaUsuario = value; }
        }

        private List<String> cartoes = new List<string>();

        public List<String> Cartoes
        {
            get { return cartoes; }
            set { cartoes = value; }
        }

        private List<String> cartoesExclusao = new List<string>();

        public List<String> CartoesExclusao
        {
            get { return cartoesExclusao; }
            set { cartoesExclusao = value; }
        }

        private List<String> cartoesSemDigital = new List<string>();

        public List<String> CartoesSemDigital
        {
            get { return cartoesSemDigital; }
            set { cartoesSemDigital = value; }
        }

        private List<TemplateEnvio> templates = new List<TemplateEnvio>();

        public List<TemplateEnvio> Templates
        {
            get
            {
                return templates;
            }
            set
            {
                templates = value;
            }
        }

        private List<TemplateEnvio> templatesEnvio = new List<TemplateEnvio>();

        public List<TemplateEnvio> TemplatesEnvio
        {
            get
            {
                return templatesEnvio;
            }
            set
            {
                templatesEnvio = value;
            }
        }

        private List<TemplateEnvio> templatesEnvioBase = new List<TemplateEnvio>();

        public List<TemplateEnvio> TemplatesEnvioBase
        {
            get
            {
                return templatesEnvioBase;
            }
            set
            {
                templatesEnvioBase = value;
            }
        }

        private List<TemplateEnvio> templatesBase = new List<TemplateEnvio>();

        public List<TemplateEnvio> TemplatesBase
        {
            get
            {
                return templatesBase;
            }
            set
            {
                templatesBase = value;
            }
        }

        public void CarregarCartoesASC()
        {
            String cartao = "";
            // These two reads strip the 4-byte header before the scan. With fewer than four bytes
            // the empty array makes BitConverter.ToInt16 throw, and the exception leaves this
            // method without clearing the buffer.
            int indexinicio = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);
            int indexfim = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);

            for (int index = 0; index < bufferListaUsuario.Length; index++)
            {
                // Bytes are collected as characters until a zero byte ends the card. Cards are
                // added with leading zeros removed and empty strings are skipped, so a last card
                // with no zero after it is not added.
                if (bufferListaUsuario[index] != 0)
                {
                    cartao += Convert.ToChar(bufferListaUsuario[index]);
                }
                else
                {
                    if ((cartoes.Find(delegate (string s) { return s == cartao; }) == null && !cartao.Equals("")))
                    {
                        cartoes.Add(cartao.TrimStart('0'));
                    }

                    cartao = "";
                }
            }

            bufferListaUsuario = new byte[0];
        }

        public void CarregarCartoes()
        {
            try
            {
                do
                {
                    if (bufferListaUsuario != null && bufferListaUsuario.Length > 0)
                    {
                        int indexinicio = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);
                        int indexfim = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);
                        // indexinicio is the number of records in the block and indexfim the
                        // length of each, so a header of 00 02 00 05 is followed by two 5-byte
                        // records. The outer loop repeats block by block until the buffer is
                        // empty.
                        for (int index = 0; index < indexinicio; index++)
                        {
                            // A record longer than what remains makes DeslocaArrayBytes return
                            // null and BCDToDecSub throw. The catch then ends loading, and the
                            // cards read so far are kept.
                            String cartao = BCDToDecSub(this.DeslocaArrayBytes(ref bufferListaUsuario, indexfim), -1);
                            this.cartoes.Add(cartao);
                        }
                    }
                } while (bufferListaUsuario.Length > 0);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Runs whether the loop ended normally or through an exception, so each buffer is
                // loaded only once.
                bufferListaUsuario = new byte[0];
            }
        }

        public void RemoverExistentes(int dispositivo, int tecnologiaBio)
        {
            List<TemplateEnvio> templatesExistentes = TemplateDAO.getInstance().ListarTemplates(dispositivo, true, tecnologiaBio);
            foreach (TemplateEnvio cartao in templatesExistentes)
            {
                try
                {
                    // Cards match ignoring leading zeros on both sides, so a stored "123" removes
                    // "000123". An exception for one template is swallowed and the loop continues
                    // with the next.
                    this.cartoes.RemoveAll(delegate (string s) { return s.TrimStart('0') == cartao.Cartao.TrimStart('0'); });
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Returns the first deslocamento bytes and replaces the array with the rest. If the array
        /// is null or too short, Array.Copy throws before the replacement, so null is returned and
        /// the array is left unchanged.
        /// </summary>
        private byte[] DeslocaArrayBytes(ref byte[] array, int deslocamento)
        {
            try
            {
                byte[] novo = new byte[deslocamento];
                Array.Copy(array, novo, novo.Length);

                byte[] novoRemovido = new byte[array.Length - deslocamento];
                Array.Copy(array, deslocamento, novoRemovido, 0, array.Length - deslocamento);

                array = novoRemovido;
                return novo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same split as DeslocaArrayBytes, but the taken bytes are reversed so that
        /// BitConverter.ToInt16 on a little-endian host reads them high byte first: 00 05 becomes
        /// 05 00 and reads as 5. On failure it returns an empty array instead of null.
        /// </summary>
        private byte[] DeslocaArrayBytesNumeros(ref byte[] array, int deslocamento)
        {
            try
            {
                byte[] novo = new byte[deslocamento];
                Array.Copy(array, novo, novo.Length);
                Array.Reverse(novo);

                byte[] novoRemovido = new byte[array.Length - deslocamento];
                Array.Copy(array, deslocamento, novoRemovido, 0, array.Length - deslocamento);

                array = novoRemovido;
                return novo;
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Each nonzero byte is shifted by adicao and written as two hex digits, and zero bytes are
        /// skipped. With adicao -1, 0x13 (19) becomes 18 and is written "12", and 0x01 becomes
        /// "00".
        /// </summary>
        public String BCDToDecSub(byte[] bcd, int adicao)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0; i < bcd.Length; i++)
            {
                byte teste;
                if (bcd[i] != 0)
                {
                    teste = bcd[i];
                    teste = Convert.ToByte(int.Parse(teste.ToString()) + adicao);
                    sb.Append(teste.ToString("x").PadLeft(2, '0'));
                }
            }
            return sb.ToString();
        }

        public void CarregarCartoesExclusao(int dispositivo, int versaoAlta)
        {
            try
            {
                String cartao = "";
                // versaoAlta of 5 or more selects the block layout; lower values select the
                // zero-terminated ASCII layout.
                if (versaoAlta >= 5)
                {
                    do
                    {
                        if (bufferListaUsuario != null && bufferListaUsuario.Length > 0)
                        {
                            int indexinicio = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);
                            int indexfim = BitConverter.ToInt16(this.DeslocaArrayBytesNumeros(ref bufferListaUsuario, 2), 0);
                            for (int index = 0; index < indexinicio; index++)
                            {
                                cartao = BCDToDecSub(this.DeslocaArrayBytes(ref bufferListaUsuario, indexfim), -1);
                                InserirTemplateExclusao(dispositivo, cartao);
                                cartao = "";
                            }
                        }
                    } while (bufferListaUsuario.Length > 0);
                }
                else
                {

                    for (int index = 0; index < bufferListaUsuario.Length; index++)
                    {
                        if (bufferListaUsuario[index] != 0)
                        {
                            cartao += Convert.ToChar(bufferListaUsuario[index]);
                        }
                        else
                        {
                            if (!cartao.Trim().Equals("") && Utils.Sonumeros(cartao).Length > 0)
                            {
                                InserirTemplateExclusao(dispositivo, cartao);
                                cartao = "";
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                bufferListaUsuario = new byte[0];
            }
        }

        /// <summary>
        /// Saves the card with its device as a TemplateExclusao, then adds the Utils.Sonumeros form
        /// of the card to CartoesExclusao.
        /// </summary>
        private void InserirTemplateExclusao(int dispositivo, string cartao)
        {
            TemplateExclusao templateExclusao = new TemplateExclusao();
            templateExclusao.Cartao = cartao;
            templateExclusao.Dispositivo = dispositivo;
            TemplateExclusaoDao.getInstance().Adicionar(templateExclusao);
            cartoesExclusao.Add(Utils.Sonumeros(cartao));
        }
    }
}
