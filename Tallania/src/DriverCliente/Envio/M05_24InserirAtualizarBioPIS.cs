/*
 * Builds an outgoing message of type 0x05, code 24 that carries a PIS with its biometric
 * templates, sized and filled once in the constructor. GetEnumerator yields the bytes with the
 * numeric fields read backwards, while Escrever appends the same fields in the same order into a
 * buffer of the precomputed length. ValidarMensagem only compares the declared total length with
 * the array length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{

    public class M05_24InserirAtualizarBioPIS : MsgEnvioSenior
    {
        /// <summary>
        /// Computed once in the constructor; replacing Templates or QuantidadeTemplates later does
        /// not update it or Tamanho.
        /// </summary>
        uint tamanhoPacote;
        byte[] pis;
        byte tecnologiaBio;
        byte quantidadeTemplates;
        List<BytesTemplatesCadastros> templates = new List<BytesTemplatesCadastros>();

        public byte QuantidadeTemplates
        {
            get { return quantidadeTemplates; }
            set { quantidadeTemplates = value; }
        }
        public List<BytesTemplatesCadastros> Templates
        {
            get { return templates; }
            set { templates = value; }
        }

        public M05_24InserirAtualizarBioPIS(byte numero, CadastroBioPis listaTemplate){

            // Starts at 2 for the tecnologiaBio and quantidadeTemplates bytes.
            int tamanhoTemplate = 2;

            Numero = numero;     
            Tipo = 0x05;     
            Codigo = 24;     
            TamanhoCabecalho = BitConverter.GetBytes((ushort)0x09);     
            // PadLeft only pads, so a PIS longer than 12 characters keeps its length; null or
            // empty gives 12 zero bytes.
            if (listaTemplate.Pis != "" && listaTemplate.Pis != null) 
                pis = ASCIIEncoding.Default.GetBytes(listaTemplate.Pis.PadLeft(12, '0'));
            else
                pis = new byte[12];

            tecnologiaBio = listaTemplate.TecnologiaBio;

            quantidadeTemplates = (byte)listaTemplate.Biometria.Count;

            for(int posicao = 0; posicao < listaTemplate.Biometria.Count ; posicao++)
            {
            	// Convert.ToInt16 throws OverflowException for a template longer than 32767 bytes;
            	// this 2-byte length goes in front of each template.
            	templates.Add(new BytesTemplatesCadastros
                {
                    Tamanhotemplate = BitConverter.GetBytes(Convert.ToInt16(listaTemplate.Biometria[posicao].Template.Length)),
                	Template = listaTemplate.Biometria[posicao].Template
                }); 
                tamanhoTemplate += listaTemplate.Biometria[posicao].Template.Length + 2;
            }

            // For example, PIS "123" padded to 12 bytes and templates of 400 and 500 bytes give 2
            // + 402 + 502 = 906, so the total is 9 + 12 + 906 = 927.
            tamanhoPacote = (uint)(9 + pis.Length + (tamanhoTemplate));     
            Tamanho = BitConverter.GetBytes(tamanhoPacote);     
        }

        public override IEnumerator GetEnumerator()
        {
            // Reading backwards instead of calling Array.Reverse leaves the arrays unchanged, so
            // enumerating twice gives the same bytes.
            for (int posicao = Tamanho.Length - 1; posicao >= 0; posicao--)
            {
                yield return Tamanho[posicao];
            }

            yield return Numero;     
            yield return Tipo;     
            yield return Codigo;

            for (int posicao = TamanhoCabecalho.Length - 1; posicao >= 0; posicao--)
            {
                yield return TamanhoCabecalho[posicao];
            }

            for (int posicao = 0; posicao < pis.Length; posicao++)
            {
                yield return pis[posicao];
            }

            yield return tecnologiaBio;
            yield return QuantidadeTemplates;
           
            for (int posicao = 0; posicao < templates.Count; posicao++)
            {
                // Each template's length prefix is yielded backwards like the header numbers; the
                // template bytes follow in stored order.
                for (int posicaoK = templates[posicao].Tamanhotemplate.Length - 1; posicaoK >= 0; posicaoK--)
                {
                    yield return templates[posicao].Tamanhotemplate[posicaoK];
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
                // The buffer length comes from the constructor, so the appended fields must total
                // exactly tamanhoPacote bytes.
                byte[] envio = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref envio, Tamanho);
                AcrescentarPacote(ref posicao, ref envio, Numero);
                AcrescentarPacote(ref posicao, ref envio, Tipo);
                AcrescentarPacote(ref posicao, ref envio, Codigo);
                AcrescentarPacote(ref posicao, ref envio, TamanhoCabecalho);
                AcrescentarPacoteString(ref posicao, ref envio, pis);
                AcrescentarPacote(ref posicao, ref envio, tecnologiaBio);
                AcrescentarPacote(ref posicao, ref envio, QuantidadeTemplates);

                for (int n = 0; n < templates.Count; n++)
                {
                    AcrescentarPacote(ref posicao, ref envio, templates[n].Tamanhotemplate);
                    AcrescentarPacoteString(ref posicao, ref envio, templates[n].Template);
                }

                return envio;
            }
            catch (Exception e)
            {
                // Failures are rethrown as a plain Exception with the class name in front of the
                // original message.
                throw new Exception("M05_24InserirAtualizarBioPIS -> " + e.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            int tamanho = LerArrayBytesNumeros(array, 0, 4);

            if (tamanho == array.Length)
                return true;
            else
                return false;
        }
    }
}
