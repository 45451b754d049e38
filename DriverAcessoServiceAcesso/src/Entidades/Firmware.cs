using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Estados;
using DriverAcessoService.Acesso.ModeloBio;
using DriverAcessoService.LOG;
using Tallania.Entidades;

namespace DriverAcessoService.Acesso.Entidades
{
    /// <summary>
    /// Firmware of one terminal, filled by TratarFirmware from the 8-byte reply: [0] product line,
    /// [3] major version, [4] minor version, [5] and [6] reset versions, [7] biometric technology
    /// (0 = none). The bio board model is set later by the ModeloBio request.
    /// </summary>
    public class Firmware
    {
        #region "Propriedades"

        /// <summary>
        /// Product line that runs the access firmware: large offline lists (128 KiB) and a count
        /// of offline records before collecting them. It also takes lights and sound by command 108.
        /// </summary>
        public const byte LINHA_INNER_ACESSO = 18;

        public byte VersaoAlta { get; set; }
        public byte VersaoBaixa { get; set; }
        public byte Linha { get; set; }
        public byte TecnologiaBio { get; set; }
        public string Versao { get; set; } = "";
        public string VersaoBIO { get; set; } = "";
        public bool InnerAcesso { get; set; }
        public bool Biometrico { get; set; }
        public ModeloAbstract ModeloBio { get; set; } = new FIMDesconhecido();

        #endregion

        #region "Métodos"

        /// <summary>
        /// Names the product line of the firmware reply and marks whether it is the access line and
        /// whether a biometric board is fitted (TecnologiaBio must be set first). For example line
        /// 18 with reset version 2 gives "Inner Acesso Rev 2".
        /// </summary>
        public string ValidarLinhaProduto(AbstractInner inner, byte linha, byte versaoReset2)
        {
            string produto;
            InnerAcesso = linha == LINHA_INNER_ACESSO;
            Biometrico = TecnologiaBio != 0;
            if (InnerAcesso)
            {
                produto = "Inner Acesso";
            }
            else
            {
                produto = "Inner Linha " + linha;
            }
            if (Biometrico)
            {
                produto += " Bio";
            }
            if (versaoReset2 != 0)
            {
                produto += " Rev " + versaoReset2;
            }
            Log.GetInstance().GravarLogInner(inner, "Firmware " + produto, false);
            return produto;
        }

        /// <summary>
        /// The access line reports how many offline records it holds, so collection starts by asking
        /// for the count; other lines push their records until they go quiet.
        /// </summary>
        public AbstractEstados EstadoColetarBilhetes()
        {
            if (InnerAcesso)
            {
                return SolicitarQuantidadeBilhetes.getInstance();
            }
            return ColetarBilhetes.getInstance();
        }

        /// <summary>
        /// Firmware data as property/value pairs for the server's status request (M06_01).
        /// </summary>
        public List<StatusDispositivo> ListarStatus()
        {
            List<StatusDispositivo> status = new List<StatusDispositivo>();
            status.Add(new StatusDispositivo() { Propriedade = "Firmware", Valor = Versao });
            status.Add(new StatusDispositivo() { Propriedade = "Linha", Valor = Linha.ToString() });
            status.Add(new StatusDispositivo() { Propriedade = "InnerAcesso", Valor = InnerAcesso ? "1" : "0" });
            if (Biometrico)
            {
                status.Add(new StatusDispositivo() { Propriedade = "ModeloBio", Valor = ModeloBio.Modelo() });
                status.Add(new StatusDispositivo() { Propriedade = "VersaoBio", Valor = VersaoBIO });
            }
            return status;
        }

        /// <summary>
        /// Builds a bio board request in the 17-byte layout of ItemRequisicaoBio ([0] request code,
        /// [1..16] parameters, zero here) and sets the terminal command that carries it (0x78).
        /// </summary>
        public byte[] MontarRequisicao(byte codigo, ref byte comando)
        {
            byte[] requisicao = new byte[Enumeradores.TAMANHO_REQUISICAO_BIO];
            requisicao[0] = codigo;
            comando = Enumeradores.CMD_REQUISICAO_BIO;
            return requisicao;
        }

        #endregion
    }
}
