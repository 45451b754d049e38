/*
 * Holds a Cartao string, integer Origem and Complemento codes and a Data timestamp. Each sits
 * behind a plain get/set property with no checks or defaults of its own, so an unset instance
 * carries null, 0, 0 and DateTime.MinValue.
 */
using System;

namespace DriverAcessoService.Acesso.Entidades
{
    public class Bilhete
    {
        #region atributos
        private string cartao;


        private int origem;


        private int complemento;

        private DateTime data;
        #endregion

        #region propriedades
        public string Cartao
        {
            get
            {
                return cartao;
            }
            set
            {
                cartao = value;
            }
        }

        public int Origem
        {
            get { return origem; }
            set { origem = value; }
        }

        public int Complemento
        {
            get { return complemento; }
            set { complemento = value; }
        }

        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion

    }
}
