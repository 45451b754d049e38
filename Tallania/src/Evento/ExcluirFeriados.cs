/*
 * Event carrying a message number and a single int named dispositivos; the constructor takes that
 * int second.
 */
namespace Tallania.Evento
{
    public class ExcluirFeriados:Evento 
    {
        int dispositivos;

        public int Dispositivos
        {
            get { return dispositivos; }
            set { dispositivos = value; }
        }

        public ExcluirFeriados(byte numero, int dispositivos)
        {
            this.dispositivos = dispositivos;
            this.NumeroMensagem = numero;
        }

    }
}
