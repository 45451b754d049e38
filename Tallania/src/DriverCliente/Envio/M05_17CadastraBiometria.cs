/*
 * Builds the outgoing frame with type 5 and code 17, which carries the Pessoa bytes, an 8-byte
 * Cartao number, a TecnologiaBio byte, a template count and the templates themselves. The
 * constructor turns a CadastroBio into byte fields and works out the total packet size once.
 * GetEnumerator and Escrever then emit the same frame in the same field order. GetEnumerator
 * yields it lazily for the base GetArrayBytes, and Escrever fills a buffer of exactly the
 * precomputed size. Multi-byte numbers are kept in machine byte order and reversed on output,
 * while the Pessoa bytes and template bodies go out unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class M05_17CadastraBiometria : MsgEnvioSenior
    {
        

        /// <summary>
        /// Escrever sizes its buffer from this value alone, so it has to match the total length of
        /// the fields that Escrever writes.
        /// </summary>
        private uint tamanhoPacote;
        private byte[] pessoa;
        private byte[] cartao;
        private byte tecnologiaBio;
        private byte quantidadeTemplates;

        public byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }
        public byte TecnologiaBio
        {
            get { return tecnologiaBio; }
            set { tecnologiaBio = value; }
        }
        public byte QuantidadeTemplates
        {
            get { return quantidadeTemplates; }
            set { quantidadeTemplates = value; }
        }
        private List<Entidades.BytesTemplatesCadastros> templates = new List<BytesTemplatesCadastros>();

        public List<Entidades.BytesTemplatesCadastros> Templates
        {
            get { return templates; }
            set { templates = value; }
        }
        public M05_17CadastraBiometria(byte numero, CadastroBio listaTemplate)
        {
            // Starts at 2 to count the TecnologiaBio byte and the template-count byte, which are
            // added to the packet size together with the templates.
            int tamanhoTemplates = 2;

            this.Numero = numero;
            this.Tipo = 5;
            this.Codigo = 17;
            // A header length of 9 bytes: 4 for the size, 1 each for number, type and code, and 2
            // for this field itself.
            this.TamanhoCabecalho = BitConverter.GetBytes((UInt16)9);

            // A null or empty Pessoa falls back to 23 zero bytes. Otherwise the string is encoded
            // with Encoding.Default, so its byte length depends on the text and the system code
            // page.
            if (listaTemplate.Pessoa != "" && listaTemplate.Pessoa != null)
            {
                pessoa = Encoding.Default.GetBytes(listaTemplate.Pessoa);
            }
            else
            {
                pessoa = new byte[23];
            }

            // BitConverter.GetBytes on a ulong always yields 8 bytes, in machine order.
            cartao = BitConverter.GetBytes((ulong)listaTemplate.Cartao);
            tecnologiaBio = listaTemplate.TecnologiaBio;
            // Cast to one byte, so a count above 255 keeps only its low eight bits, while the loop
            // below still adds every template.
            quantidadeTemplates = (byte)listaTemplate.Biometria.Count;

            for (int i = 0; i < listaTemplate.Biometria.Count; i++)
            {
                // Each template length is stored as a 2-byte Int16. Convert.ToInt16 throws
                // OverflowException for a template longer than 32767 bytes.
                templates.Add(new  Tallania.Entidades.BytesTemplatesCadastros()
                {
                    Tamanhotemplate = BitConverter.GetBytes(Convert.ToInt16(listaTemplate.Biometria[i].Template.Length)),
                    Template = listaTemplate.Biometria[i].Template
                });

                //o tamanho do template + 2 do tamanho do template
                tamanhoTemplates += (listaTemplate.Biometria[i].Template.Length + 2);

            }
            // Example: a 5-byte Pessoa and two templates of 400 and 500 bytes give
            // tamanhoTemplates = 2 + 402 + 502 = 906, so the total is 9 + 5 + 8 + 906 = 928.
            tamanhoPacote = (uint)(9 + pessoa.Length + cartao.Length + tamanhoTemplates);

            // Stored as 4 bytes, so the base GetArrayBytes takes its 4-byte branch when sizing its
            // array.
            this.Tamanho = BitConverter.GetBytes(tamanhoPacote);




        }

        #region MsgEnvioSenior Members

        /// <summary>
        /// Retorna um enumerador para cada valor do frame de mensagem.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator GetEnumerator()
        {

            // Size and header size are reversed copies, so on a little-endian machine they go out
            // most significant byte first, and the stored arrays keep their order.
            byte[] tamanho = this.Tamanho.Reverse().ToArray();
            for (int posicao = 0; posicao < tamanho.Length; posicao++)
            {
                yield return tamanho[posicao];
            }
            // Number, type and code are single bytes and need no reversal.
            yield return this.Numero;
            yield return this.Tipo;
            yield return this.Codigo;

            byte[] tamanhoCabecalho = this.TamanhoCabecalho.Reverse().ToArray();
            for (int posicao = 0; posicao < tamanhoCabecalho.Length; posicao++)
            {
                yield return tamanhoCabecalho[posicao];

            }



            // The Pessoa bytes go out unreversed because they hold encoded text or zero padding,
            // not a number.
            for (int posicao = 0; posicao < pessoa.Length; posicao++)
            {
                yield return pessoa[posicao];
            }
           
            // The 8-byte card number is reversed like the other numeric fields.
            byte[] cartaoInvertido = this.cartao.Reverse().ToArray();
            for (int posicao = 0; posicao < cartaoInvertido.Length; posicao++)
            {
                yield return cartaoInvertido[posicao];
            }

            yield return this.tecnologiaBio;           
            yield return this.quantidadeTemplates;

            // Each template goes out as its 2-byte length followed by its body, in list order.
            for (int posicao = 0; posicao < templates.Count; posicao++)
            {

                // Reversed per template into a copy, so the stored sizes keep their byte order.
                byte[] tamanhoTemplate = templates[posicao].Tamanhotemplate.Reverse().ToArray();

                for (int posicaoK = 0; posicaoK < tamanhoTemplate.Length; posicaoK++)
                {
                    yield return tamanhoTemplate[posicaoK];

                }
                for (int posicaoL = 0; posicaoL < templates[posicao].Template.Length; posicaoL++)
                {
                    yield return templates[posicao].Template[posicaoL];

                }
            }
          


        }


        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;


                // Array.Copy inside the helpers throws if the fields need more room than
                // tamanhoPacote allows.
                byte[] montador = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref montador, this.Tamanho);

                AcrescentarPacote(ref posicao, ref montador, this.Numero);

                AcrescentarPacote(ref posicao, ref montador, this.Tipo);

                AcrescentarPacote(ref posicao, ref montador, this.Codigo);

               

                AcrescentarPacote(ref posicao, ref montador, this.TamanhoCabecalho);

                // Pessoa and the template bodies use AcrescentarPacoteString, so they are not
                // reversed. Every array passed to AcrescentarPacote is reversed, which makes this
                // output match GetEnumerator byte for byte.
                AcrescentarPacoteString(ref posicao, ref montador,pessoa);

                AcrescentarPacote(ref posicao, ref montador, cartao);
                
                AcrescentarPacote(ref posicao, ref montador, this.tecnologiaBio);

                AcrescentarPacote(ref posicao, ref montador, this.QuantidadeTemplates);

                for (int i = 0; i < templates.Count; i++)
                {
                    AcrescentarPacote(ref posicao, ref montador, templates[i].Tamanhotemplate);
                    AcrescentarPacoteString(ref posicao, ref montador, templates[i].Template);
                }
               

                return montador;



            }
            catch (Exception e)
            {
                // Any failure, such as a field that does not fit in the buffer, is rethrown as a
                // plain Exception whose message starts with the class name.
                throw new Exception("M05_17CadastraBiometria -> " + e.Message);
            }



        }


        #region MsgEnvioSenior Members

        /// <summary>
        /// Reads the first 4 bytes as a reversed 32-bit integer and accepts the frame only when
        /// that declared size equals the array length. For the 928-byte example, the frame begins
        /// 00 00 03 A0 on a little-endian machine, and that reads back as 928.
        /// </summary>
        public override bool ValidarMensagem(byte[] array)
        {
            int valor = LerArrayBytesNumeros(array, 0, 4);

            if (valor == array.Length)
            {

                return true;

            }
            else
                return false;
        }

        #endregion

        #endregion
    }
}
