using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;

namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Asks the reader for its board model (request 1) and keeps it in Firmware.ModeloBio; on
    /// success the device goes on to the bio version.
    /// </summary>
    public class ModeloBio : AbstractRequisicaoBio
    {
        public override void TratarResposta(AbstractInner innerAtual, byte[] bytes)
        {
            // With firmware above 5 the status byte sits at offset 1, otherwise at offset 0.
            int iCnt = innerAtual.Firmware.VersaoAlta > 5 ? 1 : 0;

            if (bytes[iCnt] == 1)
            {
                innerAtual.TentativasBio = 0;
                innerAtual.Firmware.ModeloBio = ConverteModeloBio(innerAtual, bytes);
                innerAtual.EstadoBio = new VersaoBio();
                innerAtual.EstadoAtual = RequisicaoBio.getInstance();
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

        public override bool EnviarRequisicao(AbstractInner innerAtual, ComunicacaoInner comunica)
        {
            innerAtual.EstadoAtual = AguardarComando.getInstance();
            innerAtual.TempoSolicitarRespostaBio = DateTime.Now;
            innerAtual.ProximoEstado = SolicitaRespostaRequisicao.getInstance();
            byte BytesTam = 0x00;
            byte[] Bytes = innerAtual.Firmware.MontarRequisicao(ItemRequisicaoBio.Modelo, ref BytesTam);
            return comunica.EnviarDados(innerAtual.IP, BytesTam, Bytes);
        }

        public override void TratarRespostaBilhete(AbstractInner innerAtual)
        {
        }

        public override string ToString()
        {
            return "1 (Modelo do Bio)";
        }

        /// <summary>
        /// LM and LFD boards are known by the firmware's bio technology. Otherwise firmware above 5
        /// names the model as zero-terminated text from offset 2 (for example "SM25" or "5060"),
        /// and older firmware gives its code in byte 1 (for example 80 for FIM 5060).
        /// </summary>
        private Acesso.ModeloBio.ModeloAbstract ConverteModeloBio(AbstractInner innerAtual, byte[] bytes)
        {
            if (innerAtual.Firmware.TecnologiaBio == (byte)Enumeradores.TecnologiaBio.LM)
                return new Acesso.ModeloBio.ModeloLM();
            if (innerAtual.Firmware.TecnologiaBio == (byte)Enumeradores.TecnologiaBio.LFD)
                return new Acesso.ModeloBio.ModeloLFD();

            string modelo = "";
            if (innerAtual.Firmware.VersaoAlta > 5)
            {
                for (int i = 2; i < bytes.Length && bytes[i] != 0; i++)
                {
                    modelo += (char)bytes[i];
                }
            }
            else
            {
                modelo = bytes[1].ToString();
            }
            return Utils.ModeloBio(modelo);
        }
    }
}
