/*
 * Sends command 125 with a 66-byte payload: byte 0 is 6, followed by inner.TipoChave, inner.Bloco,
 * six bytes of inner.ChaveCFG at offset 3, and 0xFF in bytes 9 to 65. The states are set before
 * sending: AguardarComando now, and the firmware's record collection state next. The send result
 * goes to ValidarRetorno.
 */
using DriverAcessoService.Acesso.Entidades;
using System;

namespace DriverAcessoService.Acesso.Estados
{
    public class EstadoEnviarChave : AbstractEstados
    {
        private static EstadoEnviarChave acionar;

        public static EstadoEnviarChave getInstance()
        {
            if (acionar == null)
            {
                acionar = new EstadoEnviarChave();
            }
            return acionar;
        }

        public override void Processar(AbstractInner inner, ref ComunicacaoInner comunicacao)
        {
            byte[] dados = new byte[66];

            dados[0] = 6;                       //Longitude Cmd
            dados[1] = inner.TipoChave;         //Tipo da Chave a ser Carregada
            dados[2] = inner.Bloco;             //Bloco Definido

            // ChaveCFG must hold at least 6 bytes or Array.Copy throws, and this method has no
            // catch.
            Array.Copy(inner.ChaveCFG, 0, dados, 3, 6);
            
            for (int i = 9; i < dados.Length; i++)
            {
                dados[i] = 0xFF;
            }

            inner.ProximoEstado = inner.Firmware.EstadoColetarBilhetes();
            inner.EstadoAtual = AguardarComando.getInstance();

            bool resultado = comunicacao.EnviarDados(inner.IP, 125, dados);
            ValidarRetorno(resultado, inner, this);
        }
    }
}
