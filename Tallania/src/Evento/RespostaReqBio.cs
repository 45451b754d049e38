/*
 * Event carrying a message number and a list of PessoasBio; the constructor stores the list
 * reference as given, so PessoasBio returns that same list.
 */
using System.Collections.Generic;
using Tallania.Entidades;
namespace Tallania.Evento
{
    public class RespostaReqBio : Evento
    {
        private List<PessoasBio> pessoasBio;
        public List<PessoasBio> PessoasBio
        {
            get { return pessoasBio; }
            set { pessoasBio = value; }
        }

        public RespostaReqBio(byte numero, List<PessoasBio> pessoasBio)
        {
            this.NumeroMensagem = numero;
            this.pessoasBio = pessoasBio;
        }

    }
    
    
}
