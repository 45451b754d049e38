/*
 * Pairs a property name with its value as plain strings; nothing here parses or checks them.
 */
namespace Tallania.Entidades
{
    public class StatusDispositivo
    {
        private string propriedade;
        private string valor;

        public string Propriedade
        {
            get { return propriedade; }
            set { propriedade = value; }
        }
        public string Valor
        {
            get { return valor; }
            set { valor = value; }
        }
    }
}
