/*
 * Holds one property and its value as raw byte arrays, each paired with a separate one-byte length
 * field; each length and its array are set independently through their own properties.
 */
namespace Tallania.Entidades
{
    public class BytesStatusDispositivo
    {

        byte tamanhoPropriedade;
        public byte TamanhoPropriedade
        {
            get { return tamanhoPropriedade; }
            set { tamanhoPropriedade = value; }
        }
        byte[] propriedade;
        public byte[] Propriedade
        {
            get { return propriedade; }
            set { propriedade = value; }
        }
        byte tamanhoValor;
        public byte TamanhoValor
        {
            get { return tamanhoValor; }
            set { tamanhoValor = value; }
        }
        byte[] valor;
        public byte[] Valor
        {
            get { return valor; }
            set { valor = value; }
        }
    }
}
