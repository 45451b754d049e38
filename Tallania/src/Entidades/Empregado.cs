/*
 * Builds an employee record from bytes read in a fixed order. One constructor handles content with
 * a single card and the other handles content with a card list that includes card types. Both read
 * person text, a length-prefixed name and the PIS text, then create TecnologiaBioEmpregado entries
 * that read their own bytes from the same array.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tallania.Entidades
{
    public class Empregado : TratamentoEntidade
    {
        private String pessoa;
        private String nome;
        private String pis;
        private int statusBio;
        private Byte verificacaoBio;
        /// <summary>
        /// These lists are initialized here, so the constructors can add to them and a record built
        /// with the parameterless constructor has empty lists rather than null ones.
        /// </summary>
        private List<TecnologiaBioEmpregado> listaTecnologiaBio = new List<TecnologiaBioEmpregado>();
        private List<Cartao> cartao = new List<Cartao>();

        public Empregado()
        {

        }

        /// <summary>
        /// Popula o empregado a partir de um array de bytes contendo um único cartão.
        /// </summary>
        /// <param name="array"> Array de bytes com os dados a serem populados</param>
        public Empregado(ref Byte[] array)
        {
            // Single-card layout: card number (8 bytes, kept as a decimal string), technology (1),
            // person (23 bytes of text), name length (1) and name, PIS (12 bytes of text), bio
            // status (1). With a 10-byte name this part is 56 bytes.
            Cartao cartaoEmpregado = new Cartao();
            cartaoEmpregado.NumeroCartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref array, 8), 0).ToString();
            cartaoEmpregado.Tecnologia = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
            cartao.Add(cartaoEmpregado);

            pessoa = Encoding.Default.GetString(DeslocaArrayBytes(ref array, 23));
            Int32 tamanhoNome = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            nome = Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamanhoNome));
            pis = Encoding.Default.GetString(DeslocaArrayBytes(ref array, 12));
            statusBio = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);

            // The biometric block is optional. Only when bytes remain are the verification byte, a
            // 1-byte technology count and that many technology entries read.
            if (array.Length > 0)
            {
                verificacaoBio = DeslocaArrayBytesNumeros(ref array, 1)[0];
                Int32 quantidadeTecnologia = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
                for (int i = 0; i < quantidadeTecnologia; i++)
                {
                    // This uses the TecnologiaBioEmpregado constructor that reads a 1-byte
                    // security level.
                    ListaTecnologiaBio.Add(new TecnologiaBioEmpregado(ref array));
                }
            }
        }

        /// <summary>
        /// Popula o empregado a partir de um array de bytes contendo a lista de cartões.
        /// </summary>
        /// <param name="array"> Array de bytes com os dados a serem populados</param>
        public Empregado(ref Byte[] array, Boolean ComListaCartao)
        {
            // The Boolean only selects this overload and its value is not read. This layout has no
            // leading card: person (23), name length and name, PIS (12), then verification (1).
            pessoa = Encoding.Default.GetString(DeslocaArrayBytes(ref array, 23));
            Int32 tamanhoNome = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            nome = Encoding.Default.GetString(DeslocaArrayBytes(ref array, tamanhoNome));
            pis = Encoding.Default.GetString(DeslocaArrayBytes(ref array, 12));
            verificacaoBio = DeslocaArrayBytesNumeros(ref array, 1)[0];

            // The card count is 4 bytes and each card is 10 bytes (number 8, technology 1, type
            // 1), so two cards take 4 + 20 = 24 bytes.
            Int32 quantidadeCartao = BitConverter.ToInt32(DeslocaArrayBytesNumeros(ref array, 4), 0);
            for (int i = 0; i < quantidadeCartao; i++)
            {
                Cartao cartaoEmpregado = new Cartao();
                cartaoEmpregado.NumeroCartao = BitConverter.ToInt64(DeslocaArrayBytesNumeros(ref array, 8), 0).ToString();
                cartaoEmpregado.Tecnologia = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
                cartaoEmpregado.TipoCartao = Convert.ToInt32(DeslocaArrayBytesNumeros(ref array, 1)[0]);
                cartao.Add(cartaoEmpregado);
            }

            // Unlike the single-card constructor, this one always reads the technology count, and
            // it sleeps 3 ms after each entry.
            Int32 quantidadeTecnologia = Convert.ToInt32(DeslocaArrayBytes(ref array, 1)[0]);
            for (int i = 0; i < quantidadeTecnologia; i++)
            {
                ListaTecnologiaBio.Add(new TecnologiaBioEmpregado(ref array));
                System.Threading.Thread.Sleep(3);
            }
        }

        public String Pessoa
        {
            get { return pessoa; }
            set { pessoa = value; }
        }

        public String Nome
        {
            get { return nome; }
            set { nome = value; }
        }

        public String Pis
        {
            get { return pis; }
            set { pis = value; }
        }

        public int StatusBio
        {
            get { return statusBio; }
            set { statusBio = value; }
        }

        public Byte VerificacaoBio
        {
            get { return verificacaoBio; }
            set { verificacaoBio = value; }
        }

        public List<TecnologiaBioEmpregado> ListaTecnologiaBio
        {
            get { return listaTecnologiaBio; }
            set { listaTecnologiaBio = value; }
        }

        public List<Cartao> Cartao
        {
            get { return cartao; }
            set { cartao = value; }
        }
    }
}
