using System;
using System.Collections.Generic;
using Tallania.Entidades;

namespace Tallania.Evento
{
	/// <summary>
	/// Evento que será passado para o EnviaQueue, para este gerar a mensagem e enviar ao servidor
	/// </summary>
	public class EnviaListaPermissoes : Evento
    {
		private int dispositivo;
		public int Dispositivo
        {
            get { return dispositivo; }
            set { dispositivo = value; }
        }
		
		private List<PermissaoLeitor> listaPermissao = new List<PermissaoLeitor>();

		public EnviaListaPermissoes(Byte numero, List<PermissaoLeitor> permissoes, int dispositivo)
		{
			this.NumeroMensagem = numero;
			// Replaces the default empty list with the caller's list, which may be null.
			this.listaPermissao = permissoes;
			this.dispositivo = dispositivo;
		}

		public List<PermissaoLeitor> ListaPermissao
        {
            get { return listaPermissao; }
            set { listaPermissao = value; }
        }
    }
}
