/*
 * Holds a person type and direction for one reader. The parsing constructor reads two single
 * bytes, type then direction, widening each to int (0 to 255). The reader code comes from the
 * caller rather than from the array.
 */
namespace Tallania.Entidades
{
    public class TipoPessoa : TratamentoEntidade
    {
       
        private int tipo;
        private int direcao;
        private int codigoLeitor;



        public  TipoPessoa()
        {
        }

        public TipoPessoa(ref byte[] array, int codigoLeitor)
        {
            tipo = DeslocaArrayBytes(ref array, 1)[0];
            direcao = DeslocaArrayBytes(ref array, 1)[0];
            this.codigoLeitor = codigoLeitor;
        }
        
        public int Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        public int Direcao
        {
            get { return direcao; }
            set { direcao = value; }
        }

        public int CodigoLeitor
        {
            get { return codigoLeitor; }
            set { codigoLeitor = value; }
        }



    }
}
