/*
 * Event carrying a message number, a list of PessoasCartaoBio and a device code. The constructor
 * sets the inherited NumeroMensagem and keeps the given list reference, so later changes to that
 * list show through Pessoas.
 */
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
    public class DeleteBiometria:Evento
    {
        private List<PessoasCartaoBio> pessoas;
        private int dispositivo;

        public List<PessoasCartaoBio> Pessoas
        {
            get { return pessoas; }
            set { pessoas = value; }
        }
        public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }

        public DeleteBiometria(byte numero, List<PessoasCartaoBio> pessoas, int dispositivo)
        {
            this.NumeroMensagem = numero;
            this.pessoas = pessoas;
            this.dispositivo = dispositivo;
        }

    }
}
