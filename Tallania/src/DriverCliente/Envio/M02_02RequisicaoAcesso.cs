/*
 * Builds an outgoing access-request message, type 0x02 and code 0x02, from a RequisicaoAcesso and
 * writes it either byte by byte through GetEnumerator or as one array through Escrever.
 * MontarPacote turns each request field into bytes and computes the total length; the constructor,
 * GetEnumerator and Escrever each call it, so each output starts from fresh arrays built from the
 * stored request. ValidarMensagem checks a received array against the declared length and the
 * request's reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallania.Entidades;

namespace Tallania.DriverCliente.Envio
{
    public class M02_02RequisicaoAcesso : MsgEnvioSenior
    {
        RequisicaoAcesso requisicaoAtual;

        uint tamanhoPacote;
        byte[] leitor;
        byte[] data;
        byte[] gmt;
        byte feriado;
        byte[] cartao;
        byte[] pessoa;

        /// <summary>
        /// Values set through these setters last only until the next MontarPacote call, which
        /// GetEnumerator and Escrever both make; after an enumeration, Leitor holds its reversed
        /// bytes.
        /// </summary>
        public byte[] Leitor
        {
            get { return leitor; }
            set { leitor = value; }
        }
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
        public byte[] Gmt
        {
            get { return gmt; }
            set { gmt = value; }
        }
        public byte Feriado
        {
            get { return feriado; }
            set { feriado = value; }
        }
        public byte[] Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }
        public byte[] Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public M02_02RequisicaoAcesso(byte numero, RequisicaoAcesso requisicao)
        {
            requisicaoAtual = requisicao;
            Numero = numero;
            MontarPacote(numero, requisicao);
        }

        private void MontarPacote(byte numero, RequisicaoAcesso requisicao)
        {
            requisicaoAtual = requisicao;

            uint feriadoLength = 1;

            Numero = numero;     
            Tipo = 0x02;     
            Codigo = 0x02;     
            // The header size 9 counts the 4-byte Tamanho, Numero, Tipo, Codigo and this 2-byte
            // field.
            TamanhoCabecalho = BitConverter.GetBytes((ushort)0x09);     

            leitor = BitConverter.GetBytes(requisicao.Leitor);
            data = BitConverter.GetBytes(Utils.ConverterDataParaNumero(requisicao.Data));
            gmt = BitConverter.GetBytes(requisicao.Gmt);     
            feriado = requisicao.Feriado;     
            cartao = BitConverter.GetBytes(requisicao.Cartao);
            // Null fails the second test and empty fails the first, so both become 23 zero bytes;
            // a non-empty name is encoded through Encoding.Default, reached via ASCIIEncoding, at
            // whatever length it yields, with no padding or cut.
            if (requisicao.Pessoa != "" && requisicao.Pessoa != null)
                pessoa = ASCIIEncoding.Default.GetBytes(requisicao.Pessoa);
            else
                pessoa = new byte[23];

            // For example, if Leitor, the date number, Gmt and Cartao each convert to 4 bytes and
            // Pessoa is empty, the total is 9 + 4 + 4 + 4 + 1 + 4 + 23 = 49.
            tamanhoPacote = (uint)(9 + leitor.Length + data.Length + gmt.Length) + feriadoLength + (uint)cartao.Length + (uint)pessoa.Length;
            Tamanho = BitConverter.GetBytes(tamanhoPacote);     
        }

        public override IEnumerator GetEnumerator()
        {
            // Array.Reverse below changes the field arrays in place, so rebuilding first keeps a
            // second enumeration from flipping them back.
            MontarPacote(Numero, requisicaoAtual);

            Array.Reverse(Tamanho);

            for (int posicao = 0; posicao < Tamanho.Length; posicao++)
            {
                yield return Tamanho[posicao];
            }

            yield return Numero;     
            yield return Tipo;     
            yield return Codigo;     

            Array.Reverse(TamanhoCabecalho);

            for (int posicao = 0; posicao < TamanhoCabecalho.Length; posicao++)
            {
                yield return TamanhoCabecalho[posicao];
            }

            Array.Reverse(Leitor);

            for (int posicao = 0; posicao < Leitor.Length; posicao++)
            {
                yield return Leitor[posicao];
            }

            Array.Reverse(data);

            for (int posicao = 0; posicao < data.Length; posicao++)
            {
                yield return data[posicao];
            }

            Array.Reverse(gmt);

            for (int posicao = 0; posicao < gmt.Length; posicao++)
            {
                yield return gmt[posicao];
            }

            yield return feriado;

            Array.Reverse(cartao);

            for (int posicao = 0; posicao < cartao.Length; posicao++)
            {
                yield return cartao[posicao];
            }

            // Pessoa is text, so its bytes go out in stored order.
            for (int posicao = 0; posicao < pessoa.Length; posicao++)
            {
                yield return pessoa[posicao];
            }
        }

        public override byte[] Escrever()
        {
            try
            {
                // Rebuilding gives Escrever unreversed arrays even after an earlier enumeration.
                MontarPacote(Numero, requisicaoAtual);
                int posicao = 0;
                byte[] envio = new byte[tamanhoPacote];

                AcrescentarPacote(ref posicao, ref envio, Tamanho);
                AcrescentarPacote(ref posicao, ref envio, Numero);
                AcrescentarPacote(ref posicao, ref envio, Tipo);
                AcrescentarPacote(ref posicao, ref envio, Codigo);
                AcrescentarPacote(ref posicao, ref envio, TamanhoCabecalho);
                AcrescentarPacote(ref posicao, ref envio, Leitor);
                AcrescentarPacote(ref posicao, ref envio, data);
                AcrescentarPacote(ref posicao, ref envio, gmt);
                AcrescentarPacote(ref posicao, ref envio, feriado);
                AcrescentarPacote(ref posicao, ref envio, cartao);
                AcrescentarPacoteString(ref posicao, ref envio, pessoa);

                return envio;
            }
            catch (Exception e)
            {
                throw new Exception("M02_02RequisicaoAcesso -> " + e.Message);
            }
        }

        public override bool ValidarMensagem(byte[] array)
        {
            // Offset 9 is the first byte after the 9-byte header, where this class writes Leitor;
            // the array passes only when its declared length equals its real length and the reader
            // matches the current request.
            int tamanho = LerArrayBytesNumeros(array, 0, 4);
            int leitor = LerArrayBytesNumeros(array, 9, 4);

            if (tamanho == array.Length && leitor == requisicaoAtual.Leitor )
                return true;
            else
                return false;
        }

        public override string ToString()
        {
            try
            {
                return string.Format("Tamanho do Pacote {0} codigo {1}_{2} leitor {3} cartao {4}", tamanhoPacote, Codigo, Tipo,
                                requisicaoAtual.Leitor.ToString(),
                                requisicaoAtual.Cartao.ToString());
            }
            catch
            {
                // A null requisicaoAtual makes the property access throw, landing here.
                return base.ToString();
            }
        }
    }
}
