/*
 * Describes one access reader: its device identity and position between access levels, the
 * access-rule switches it checks, and the person types allowed through it. Equals compares
 * identity and most rule fields by value, while GetHashCode hashes only a subset of them. Helper
 * methods turn stored integer codes into display text, either through the TecnologiaLeitor enum or
 * through small lookup tables built again on every call.
 */
using System.Collections.Generic;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class Leitor
    {
        /// <summary>
        /// TipoLeitor maps integer codes 0 to 5 onto these names, so the numeric values must stay
        /// as they are.
        /// </summary>
        public enum TecnologiaLeitor { Nenhum = 0, Barras = 1, Proximidade = 2, Smart = 3, Biometria = 4, Teclado = 5 };

        public Leitor()
        {
            // Starts the list empty, so callers can add to it without a null check.
            PessoasAutorizadas = new List<TipoPessoaAutorizada>();
        }
        //dispositivo
        public int Codigo { get; set; }
        public int Dispositivo { get; set; }
        public string Descricao { get; set; }
        public int Numero { get; set; }
        public int NivelAnterior { get; set; }
        public int ProximoNivel { get; set; }
        public string Direcao { get; set; }
       

        //regras de acesso
        public bool ValidaFaixaHorariaPermissao { get; set; }
        public bool ValidaFaixaHorariaPessoa { get; set; }
        public bool ValidaPermissao { get; set; }
        public bool ValidaAfastamento { get; set; }
        public bool ValidaSituacaoCracha { get; set; }
        public bool ValidaValidacaoCracha { get; set; }
        public bool ValidaNivelAcesso { get; set; }       
        public bool ValidaAntidupla { get; set; }       
        public bool ValidaInterJornada { get; set; }
        public bool ValidaIntervaloDeAlmoco { get; set; }
        public string ValidaAutorizador { get; set; }
        public int MaximoPessoasEscoltadas { get; set; }
        public string Tecnologia { get; set; }
        public int TempoAntidupla { get; set; }
        public int IdTecnologiaBio { get; set; }
        public int SensorUrna { get; set; }
        public string ValidaCreditoAcesso { get; set; }

        public List<TipoPessoaAutorizada> PessoasAutorizadas { get; set; }
      

        /// <summary>
        /// SensorUrna, ValidaCreditoAcesso and PessoasAutorizadas are not compared, so two readers
        /// that differ only in those still count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var oLeitor = (Leitor)obj;
            if (this.Codigo == oLeitor.Codigo
                && this.Descricao == oLeitor.Descricao
                && this.Direcao == oLeitor.Direcao
                && this.Dispositivo == oLeitor.Dispositivo
                && this.IdTecnologiaBio == oLeitor.IdTecnologiaBio
                && this.MaximoPessoasEscoltadas == oLeitor.MaximoPessoasEscoltadas
                && this.NivelAnterior == oLeitor.NivelAnterior
                && this.Numero == oLeitor.Numero
                && this.ProximoNivel == oLeitor.ProximoNivel
                && this.Tecnologia == oLeitor.Tecnologia
                && this.TempoAntidupla == oLeitor.TempoAntidupla
                && this.ValidaAfastamento == oLeitor.ValidaAfastamento
                && this.ValidaAntidupla == oLeitor.ValidaAntidupla
                && this.ValidaAutorizador == oLeitor.ValidaAutorizador
                && this.ValidaFaixaHorariaPermissao == oLeitor.ValidaFaixaHorariaPermissao
                && this.ValidaFaixaHorariaPessoa == oLeitor.ValidaFaixaHorariaPessoa
                && this.ValidaInterJornada == oLeitor.ValidaInterJornada
                && this.ValidaIntervaloDeAlmoco == oLeitor.ValidaIntervaloDeAlmoco
                && this.ValidaNivelAcesso == oLeitor.ValidaNivelAcesso
                && this.ValidaPermissao == oLeitor.ValidaPermissao
                && this.ValidaSituacaoCracha == oLeitor.ValidaSituacaoCracha
                && this.ValidaValidacaoCracha == oLeitor.ValidaValidacaoCracha
                )
                return true;

            else
                return false;
        }

        public override int GetHashCode()
        {
            // Built from fields that Equals compares, so readers that Equals calls equal hash alike.
            unchecked
            {
                int hash = 17;
                // Example: Codigo 1, Dispositivo 2 and Numero 3 give 17*31+1 = 528, then 528*31+2
                // = 16370, then 16370*31+3 = 507473.
                hash = hash * 31 + Codigo;
                hash = hash * 31 + Dispositivo;
                hash = hash * 31 + Numero;
                return hash;
            }
        }
        public string TipoLeitor(int tipoLeitor)
        {
            // Enum ToString gives the member name, e.g. 2 gives "Proximidade"; a value with no
            // member, such as 9, comes back as the digits "9".
            return ((TecnologiaLeitor)tipoLeitor).ToString();

        }
        public string ValorDirecao(int direcao)
        {
            // Valid keys are 0 to 2; any other value makes the dictionary indexer throw
            // KeyNotFoundException.
            return DicionarioDirecao()[direcao];
        }
        public string ValorCredito(int direcao)
        {
            // Shares the four-entry table with ValorValidaAutorizador, so keys 0 to 3 are accepted
            // and any other value throws KeyNotFoundException.
            return DicionarioVerifica()[direcao];
        }

        public string ValorValidaAutorizador(int direcao)
        {
            return DicionarioVerifica()[direcao];
        }

        private IDictionary<int, string> DicionarioDirecao()
        {
            // A new dictionary is built on each call, so lookups never share state between calls
            // or instances.
            IDictionary<int, string> Direcao = new Dictionary<int, string>();
            Direcao.Add(0, "Ambos sentidos");
            Direcao.Add(1, "Somente Entrada");
            Direcao.Add(2, "Somente saída");
            return Direcao;
        }

        private IDictionary<int, string> DicionarioVerifica()
        {

            // Codes 1 and 2 mean the entry and exit directions only, and 3 means both.
            IDictionary<int, string> Verifica = new Dictionary<int, string>();
            Verifica.Add(0, "Não verifica");
            Verifica.Add(1, "Verifica na entrada");
            Verifica.Add(2, "Verifica na saída");
            Verifica.Add(3, "Verifica em ambos os sentidos");
            return Verifica;
        }
    }
}
