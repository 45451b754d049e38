/*
 * Asks the biometric board for its version, always on the polling path, so TratarRespostaBilhete
 * is empty. On success it stores the parsed string in Firmware.VersaoBIO. It then queues a
 * QuantidadeBiometrias request through RequisicaoBio with ConfigurarEntradas as the following
 * state. Status 0 re-polls, and other codes go to ValidarRespostaRequisicao.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using Brimeno.ComunicacaoBio.Comunicacao;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Requisicao
{
    public class VersaoBio : AbstractRequisicaoBio
    {
        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            int iCnt = innerAtual.Firmware.VersaoAlta > 5 ? 1 : 0;

            // The status byte is at index 1 for VersaoAlta above 5 and at index 0 otherwise.
            if (bytes[iCnt] == 1)
            {
                innerAtual.TentativasBio = 0;
                innerAtual.Firmware.VersaoBIO = ConverteVersaoBio(bytes, innerAtual.Firmware.VersaoAlta);
                innerAtual.TentativasBio = 0;
                innerAtual.EstadoBio = new QuantidadeBiometrias();
                innerAtual.EstadoAtual = RequisicaoBio.getInstance();
                innerAtual.ProximoEstado = ConfigurarEntradas.getInstance();
            }
            else if (bytes[iCnt] == 0)
            {
                ValidarProcessandoComando(innerAtual);
            }
            else
            {
                ValidarRespostaRequisicao(innerAtual, bytes[iCnt]);
            }
        }
        
        /// <summary>
        /// Command 0x02 is built by the firmware object, and polling is used regardless of firmware
        /// version.
        /// </summary>
        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            ItemRequisicaoBio item = new ItemRequisicaoBio();
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
            innerAtual.ProximoEstado = SolicitaRespostaRequisicao.getInstance();
            byte BytesTam = 0x00;
            byte[] Bytes = innerAtual.Firmware.MontarRequisicao(0x02, ref BytesTam);
            return comunica.EnviarDados(innerAtual.IP, BytesTam, Bytes);
        }

        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
        }

        public override string ToString()
        {
            return "2 (Versão do Bio)";
        }

        /// <summary>
        /// For VersaoAlta above 5, characters are read from index 2 until a zero byte or the
        /// second-to-last byte. When at least four are read, the first two and the next two pass
        /// through Utils.Sonumeros and are parsed as hex into "high.low". If parsing fails, the raw
        /// string is kept. Older firmware joins bytes 1 and 2: 3 and 7 give "3.7". An array too
        /// short for the older path returns "".
        /// </summary>
        private string ConverteVersaoBio(byte[] bytes, byte versaoInner)
        {
            string version = "";
            try
            {
                if (versaoInner > 5)
                {
                    for (int i = 2; i < bytes.Length - 1; i++)
                    {
                        if (bytes[i] != 0)
                            version += char.ConvertFromUtf32(bytes[i]);
                        else
                            break;
                    }

                    try
                    {
                        if (version.Length >= 4)
                            version = Convert.ToInt32(Utils.Sonumeros(version.Substring(0, 2)), 16) + "."
                                    + Convert.ToInt32(Utils.Sonumeros(version.Substring(2, 2)), 16);
                    }
                    catch (Exception ex) { }
                }
                else
                {
                    version = bytes[1] + "." + bytes[2];
                }
            }
            catch 
            { 
                version = "";            
            }
            return version;
        }
    }
}
