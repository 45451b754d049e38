/*
 * Holds one device's configuration as settable properties, together with six lookup tables that
 * turn numeric setting codes into descriptive text. The constructor fills the tables. Each get
 * method reads a table and, for an unknown code, returns the text of a fixed fallback key instead
 * of throwing. getData builds a DateTime from the leading year, month and day digits of a string.
 * Equals treats two devices as equal when most of their properties and their reader lists match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class DispositivoInner
    {
        /// <summary>
        /// Starts as an empty list; Equals runs SequenceEqual on it, which throws
        /// ArgumentNullException if Leitores has been set to null.
        /// </summary>
        private List<Leitor> leitores = new List<Leitor>();
        /// <summary>
        /// Six code-to-text tables, filled once by the constructor and only read afterwards through
        /// the get methods.
        /// </summary>
        private IDictionary<Int32, String> TiposdeEquipamento = new Dictionary<Int32, String>();
        private IDictionary<Int32, String> listaPadraoCartao = new Dictionary<Int32, String>();
        private IDictionary<Int32, String> TipoAcionamento = new Dictionary<Int32, String>();
        private IDictionary<Int32, String> ListaAcionarReles = new Dictionary<Int32, string>();
        private IDictionary<Int32, String> TrabalharComSenha = new Dictionary<Int32, string>();
        private IDictionary<Int32, String> ListaFormatoCartao = new Dictionary<Int32, String>();

        /// <summary>
        /// Fills every table before any get method can run; the fallback lookups inside the catch
        /// blocks rely on those entries, and each loader uses Add, so running one twice would throw
        /// ArgumentException on the repeated key.
        /// </summary>
        public DispositivoInner()
        {
            carregarAcionarReles();
            carregarlistaPadraoCartao();
            carregarTipoEquipamento();
            carregarTipoAcionamento();
            carregarTrabalharComSenha();
            carregarListaFormatoCartao();
        }

        public Int32 Codigo { get; set; }
        public Int32 NumeroInner { get; set; }
        public String Driver { get; set; }
        public String Descricao { get; set; }
        /// <summary>
        /// Settings such as PadraoCartao, TipoEquipamento and the two Acionamento fields are kept
        /// as text rather than as the Constantes enums, and Equals compares them as strings,
        /// case-sensitively.
        /// </summary>
        public String PadraoCartao { get; set; }
        public String TipoEquipamento { get; set; }
        public String Ip { get; set; }
        public String NumeroSerial { get; set; }
        public String MensagemPadrao { get; set; }
        public Int32 GMT { get; set; }
        public DateTime InicioHorarioVerao { get; set; }
        public DateTime FimHorarioVerao { get; set; }
        public Int32 TempoBurla { get; set; }
        public Boolean HabilitaTeclado { get; set; }
        public Int32 QuantidadeDigitos { get; set; }
        public String Acionamento1 { get; set; }
        public String Acionamento2 { get; set; }
        public Int32 TempoAcionamento1 { get; set; }
        public Int32 TempoAcionamento2 { get; set; }
        public String CartaoMaster { get; set; }
        public Boolean Negar_Acesso_Revista { get; set; }
        public Boolean DoisLeitores { get; set; }

        //Aciona Rele 
        public String AcionarReles { get; set; }
        public String SolicitarSenha { get; set; }
        public Int32 TempoAguardaSenha { get; set; }

        public Int32 TecnologiaBio { get; set; }
        public Boolean Biometrico { get; set; }
        public Boolean Urna { get; set; }
        public Boolean IdentificacaoBio { get; set; }
        public Boolean VerificacaoBio { get; set; }
        public Int32 Invertida { get; set; }
        public Boolean Conectado { get; set; }
        public Boolean UmaDigitalPorPessoa { get; set; }
        public String FormatoCartao { get; set; }
        public Int32 TempoAguardaFuncao { get; set; }
        public String Funcoes { get; set; }
        public Int32 BotaoExterno { get; set; }

        /// <summary>
        /// Replaces the whole list, not its contents; Equals compares whatever list is assigned.
        /// </summary>
        public List<Leitor> Leitores { get { return leitores; } set { leitores = value; } }

        /// <summary>
        /// Looks the code up and, when the key is missing, catches the KeyNotFoundException and
        /// returns key 1's text, so getTipoEquipamento(7) returns "Coletor".
        /// </summary>
        public String getTipoEquipamento(Int32 valor)
        {
            try
            {
                return TiposdeEquipamento[valor];
            }
            catch (Exception)
            {
                return TiposdeEquipamento[1];
            }
        }

        /// <summary>
        /// Keys 1 to 4; key 4 has no counterpart in Constantes.TipoEquipamento, which stops at 3.
        /// </summary>
        private void carregarTipoEquipamento()
        {
            TiposdeEquipamento.Add(1, "Coletor");
            TiposdeEquipamento.Add(2, "Catraca");
            TiposdeEquipamento.Add(3, "Torniquete");
            TiposdeEquipamento.Add(4, "Coletor Urna");

        }

        private void carregarlistaPadraoCartao()
        {
            listaPadraoCartao.Add(0, "Brimeno");
            listaPadraoCartao.Add(1, "Livre");
        }

        /// <summary>
        /// Unknown codes fall back to key 1, so getPadraoCartao(5) returns "Livre", not the text
        /// for code 0.
        /// </summary>
        public String getPadraoCartao(Int32 valor)
        {
            try
            {
                return listaPadraoCartao[valor];
            }
            catch (Exception)
            {
                return listaPadraoCartao[1];
            }
        }

        /// <summary>
        /// Keys 0 to 9 follow the numbering of Constantes.Acionamento.
        /// </summary>
        private void carregarTipoAcionamento()
        {
            TipoAcionamento.Add(0, "Nenhum");
            TipoAcionamento.Add(1, "Aciona uma entrada ou saída");
            TipoAcionamento.Add(2, "Aciona uma entrada");
            TipoAcionamento.Add(3, "Aciona uma saída");
            TipoAcionamento.Add(4, "Aciona uma sirene");
            TipoAcionamento.Add(5, "Aciona revista aleatória");
            TipoAcionamento.Add(6, "Catraca com saída liberada");
            TipoAcionamento.Add(7, "Catraca com entrada liberada");
            TipoAcionamento.Add(8, "Catraca liberada nos dois sentidos");
            TipoAcionamento.Add(9, "Catraca aciona entrada e saída");
        }

        /// <summary>
        /// Falls back to key 0, so getTipoAcionamento(12) returns "Nenhum".
        /// </summary>
        public String getTipoAcionamento(Int32 valor)
        {
            try
            {
                return TipoAcionamento[valor];
            }
            catch (Exception)
            {
                return TipoAcionamento[0];
            }
        }

        /// <summary>
        /// Keys 0 to 5, two more than Constantes.AcionarRele defines.
        /// </summary>
        private void carregarAcionarReles()
        {
            ListaAcionarReles.Add(0, "Nenhum");
            ListaAcionarReles.Add(1, "Aciona rele 1");
            ListaAcionarReles.Add(2, "Aciona rele 2");
            ListaAcionarReles.Add(3, "Aciona rele 1 e 2");
            ListaAcionarReles.Add(4, "Aciona rele 1 ou 2");
            ListaAcionarReles.Add(5, "rele integrado com torniquete");
        }

        /// <summary>
        /// Missing codes return key 0's text, "Nenhum".
        /// </summary>
        public String getListaAcionarReles(Int32 valor)
        {
            try
            {
                return ListaAcionarReles[valor];
            }
            catch (Exception)
            {
                return ListaAcionarReles[0];
            }
        }

        /// <summary>
        /// Keys 0 to 2 follow the numbering of Constantes.SolicitarSenha.
        /// </summary>
        private void carregarTrabalharComSenha()
        {
            TrabalharComSenha.Add(0, "Não solicita");
            TrabalharComSenha.Add(1, "Sempre solicita");
            TrabalharComSenha.Add(2, "Solicita se cadastrada");
        }

        /// <summary>
        /// Missing codes return key 0's text, so a negative code also gives "Não solicita".
        /// </summary>
        public String getSolicitaSenha(Int32 valor)
        {
            try
            {
                return TrabalharComSenha[valor];
            }
            catch (Exception)
            {
                return TrabalharComSenha[0];
            }
        }

        /// <summary>
        /// Keys 0 to 11; Constantes.FormatoCartao has members only up to 9.
        /// </summary>
        private void carregarListaFormatoCartao()
        {
            ListaFormatoCartao.Add(0, "Código de Barras");
            ListaFormatoCartao.Add(1, "Wiegand");
            ListaFormatoCartao.Add(2, "Wiegand Facility Code");
            ListaFormatoCartao.Add(3, "HID Abatrack II");
            ListaFormatoCartao.Add(4, "Motorola Abatrack II");
            ListaFormatoCartao.Add(5, "Smart Card Abatrack II");
            ListaFormatoCartao.Add(6, "Acura Abatrack II");
            ListaFormatoCartao.Add(7, "Top Prox");
            ListaFormatoCartao.Add(8, "Top Smart");
            ListaFormatoCartao.Add(9, "DMP");
            ListaFormatoCartao.Add(10, "Barras Serial");
            ListaFormatoCartao.Add(11, "Wiegand Facility Code sem Separador");
        }

        /// <summary>
        /// Unknown codes return key 0's text, "Código de Barras".
        /// </summary>
        public String getFormatoCartao(Int32 valor)
        {
            try
            {
                return ListaFormatoCartao[valor];
            }
            catch (Exception)
            {
                return ListaFormatoCartao[0];
            }
        }

        /// <summary>
        /// Reads only the first eight characters as year (4), month (2) and day (2); anything after
        /// them, such as the time in a PADRAODATASTRING value, is ignored.
        /// </summary>
        public DateTime getData(String data)
        {
            DateTime retorno = new DateTime();
            // Strings shorter than 8 characters return the DateTime default, DateTime.MinValue,
            // instead of failing; a null string throws NullReferenceException here.
            if (data.Length >= 8)
            {
                // Int32.Parse throws FormatException on non-digits, and the DateTime constructor
                // throws ArgumentOutOfRangeException for a month or day out of range; neither is
                // caught.
                retorno = new DateTime(Int32.Parse(data.Substring(0, 4)), Int32.Parse(data.Substring(4, 2)), Int32.Parse(data.Substring(6, 2)) );
            }
            return retorno;
        }

        public override bool Equals(object obj)
        {
            // Expects another DispositivoInner: the cast throws InvalidCastException for any other
            // type, and a null argument throws NullReferenceException at the first field read.
            DispositivoInner outro = (DispositivoInner)obj;
            // Driver, MensagemPadrao, Negar_Acesso_Revista, Biometrico, Urna and BotaoExterno are
            // not compared, so two devices differing only in those are equal; the readers must
            // match in count and order, element by element, under Leitor's own equality.
            if (Codigo == outro.Codigo
                && Conectado == outro.Conectado
                && Descricao == outro.Descricao
                && DoisLeitores == outro.DoisLeitores
                && Acionamento1 == outro.Acionamento1
                && Acionamento2 == outro.Acionamento2
                && AcionarReles == outro.AcionarReles
                && CartaoMaster == outro.CartaoMaster
                && FimHorarioVerao == outro.FimHorarioVerao
                && FormatoCartao == outro.FormatoCartao
                && GMT == outro.GMT
                && HabilitaTeclado == outro.HabilitaTeclado
                && IdentificacaoBio == outro.IdentificacaoBio
                && InicioHorarioVerao == outro.InicioHorarioVerao
                && Invertida == outro.Invertida
                && Ip == outro.Ip
                && NumeroSerial == outro.NumeroSerial
                && PadraoCartao == outro.PadraoCartao
                && QuantidadeDigitos == outro.QuantidadeDigitos
                && SolicitarSenha == outro.SolicitarSenha
                && TecnologiaBio == outro.TecnologiaBio
                && TempoAcionamento1 == outro.TempoAcionamento1
                && TempoAcionamento2 == outro.TempoAcionamento2
                && TempoAguardaSenha == outro.TempoAguardaSenha
                && TempoBurla == outro.TempoBurla
                && TipoEquipamento == outro.TipoEquipamento
                && UmaDigitalPorPessoa == outro.UmaDigitalPorPessoa
                && VerificacaoBio == outro.VerificacaoBio
                && NumeroInner == outro.NumeroInner
                && leitores.SequenceEqual(outro.leitores)
                && TempoAguardaFuncao == outro.TempoAguardaFuncao
                && Funcoes == outro.Funcoes)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }


}
