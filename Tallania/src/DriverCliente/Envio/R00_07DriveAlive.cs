using System; 
using System.Collections;



namespace Tallania.DriverCliente.Envio
{
    /// <summary>
    /// Classe que gerencia envio do comando do gerenciador de controle de acesso com 
    /// funcionalidade para montar pacote, retornar o pacote e analisar o retorno '
    /// do comando.
    /// </summary>
    public class R00_07DriveAlive : MsgEnvioSenior
    {
        /// <summary>
        /// Construtor Padrão.
        /// </summary>
        /// <param name="numero">Numero do pacote.</param>
        public R00_07DriveAlive(Byte numero)
        {
            Tamanho = BitConverter.GetBytes(Convert.ToUInt32(9));
            Numero = numero;
            Tipo = 0;
            Codigo = 7;
            TamanhoCabecalho = BitConverter.GetBytes(Convert.ToUInt16(9));
        }

        /// <summary>
        /// Retorna o comando em um formato de operador nexte.,.
        /// </summary>
        /// <returns>Operador Next com o comando</returns>
        public override IEnumerator GetEnumerator()
        {
            Byte[] tamanhoInvertido = (Byte[])Tamanho.Clone();
            Array.Reverse(tamanhoInvertido);
            for (int posicao = 0; posicao < tamanhoInvertido.Length; posicao++)
                yield return tamanhoInvertido[posicao];

            yield return Numero;
            yield return Tipo;
            yield return Codigo;
            Byte[] tamanhoCabecalhoInvertido = (Byte[])TamanhoCabecalho.Clone();
            Array.Reverse(tamanhoCabecalhoInvertido);
            for (int posicao = 0; posicao < tamanhoCabecalhoInvertido.Length; posicao++)
                yield return tamanhoCabecalhoInvertido[posicao];
        }

        /// <summary>
        /// Método para retornar array de bytes com a estrutura do comando
        /// a ser enviado para a placa. 
        /// </summary>
        /// <returns></returns>
        public override byte[] Escrever()
        {
            try
            {
                int posicao = 0;
                Byte[] retorno = new Byte[9];
                AcrescentarPacote(ref posicao, ref retorno, Tamanho);
                AcrescentarPacote(ref posicao, ref retorno, Numero);
                AcrescentarPacote(ref posicao, ref retorno, Tipo);
                AcrescentarPacote(ref posicao, ref retorno, Codigo);
                AcrescentarPacote(ref posicao, ref retorno, TamanhoCabecalho);
                return retorno;
            }
            catch (Exception ex)
            {
                throw new Exception("R00_07DriveAlive -> " + ex.Message);
            }
        }

        /// <summary>
        /// Tratar o retorno do comando.
        /// </summary>
        /// <param name="array">Array contendo retorno.</param>
        /// <returns>Retornando se a operação foi concluida com exito.</returns>
        public override bool ValidarMensagem(Byte[] array)
        {
            int arrayLength = LerArrayBytesNumeros(array, 0, 4);
            if (arrayLength == array.Length)
                return true;

            return false;
        }
    }
}
