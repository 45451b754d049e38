/*
 * Parses the firmware reply held in innerAtual.Pacote and records line, version text, major and
 * minor version, and bio technology on the inner's Firmware object. Only a packet of exactly eight
 * bytes is handled. Any other length leaves EstadoAtual and the packet untouched. After parsing,
 * the packet is emptied and the inner moves to ConfigurarOffline.
 */
using System;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.LOG;

namespace DriverAcessoService.Acesso.Estados
{
    public class TratarFirmware : AbstractEstados
    {
        private static TratarFirmware tratar;

        public static TratarFirmware getInstance()
        {
            if (tratar == null)
            {
                tratar = new TratarFirmware();
            }
            return tratar;
        }

        public override void Processar(AbstractInner innerAtual, ref ComunicacaoInner comunicacao)
        {
            try
            {
                string linha = "";
                byte excecao1 = 0;
                byte excecao2 = 0;
                byte Versao = 0;
                byte VersaoReset1 = 0;
                byte VersaoReset2 = 0;

                if (innerAtual.Pacote.Length == 8)
                {
                    innerAtual.Firmware.InnerAcesso = false;
                    excecao1 = innerAtual.Pacote[0];
                    // Bytes read: 0 for Linha and ValidarLinhaProduto, 3 for VersaoAlta, 4 for
                    // VersaoBaixa, 5 into excecao2, 6 for ValidarLinhaProduto and 7 for
                    // TecnologiaBio. Bytes 1 and 2 are not read.
                    Versao = innerAtual.Pacote[3];
                    VersaoReset1 = innerAtual.Pacote[4];
                    excecao2 = innerAtual.Pacote[5];
                    VersaoReset2 = innerAtual.Pacote[6];
                    innerAtual.Firmware.TecnologiaBio = innerAtual.Pacote[7];

                    linha = innerAtual.Firmware.ValidarLinhaProduto(innerAtual, excecao1, VersaoReset2);
                    // Example: Versao 5 and VersaoReset1 12 append " Versao : 5.12" to the text
                    // returned by ValidarLinhaProduto.
                    linha += (" Versao : " + Convert.ToString(Versao) + "." + Convert.ToString(VersaoReset1));
                    innerAtual.Firmware.Versao = linha;
                    innerAtual.Firmware.VersaoAlta = Versao;
                    innerAtual.Firmware.VersaoBaixa = VersaoReset1;
                    innerAtual.EstadoAtual = Estados.ConfigurarOffline.getInstance();
                    // The packet is replaced with an empty array, so the same eight bytes are not
                    // parsed again.
                    innerAtual.Pacote = new byte[0];
                    innerAtual.Firmware.Linha = excecao1;
                }
            }
            catch (Exception ex)
            {
                global::DriverAcessoService.LOG.Log.GetInstance().GravaLogException(innerAtual.Dispositivo, ex.Message + ex.StackTrace);
                //se der erro causar reset no inner innerAtual.EstadoAtual
                innerAtual.EstadoAtual = Reconectar.getInstance();
            }
        }
    }
}
