namespace DriverAcessoService.Acesso.Requisicao
{
    /// <summary>
    /// Command codes: the terminal commands some states send by name (same values as the
    /// Enumeradores.CMD_* constants) and the bio board request codes that go in byte 0 of a
    /// 17-byte request (ItemRequisicaoBio).
    /// </summary>
    public enum CodigoComandos
    {
        #region Comandos do Inner
        PermissaoSaida = 0x04,              // CMD_MANTER_RELE1_ACIONADO
        RelayDesativa = 0x07,               // CMD_DESABILITAR_RELE2
        BIP3 = 0x09,                        // CMD_ACIONAR_BIP_LONGO
        Semaforo_Desligado = 0x1C,          // CMD_DESLIGAR_LUZ_VERMELHA
        Configuracao = 0x64,                // CMD_CONFIGURACAO
        Configura_Sinalizacao_Sonora = 0x6C, // CMD_SINALIZACAO_SONORA
        Dedo1_Modelo_Bio = 0xDD,            // CMD_RECEBER_TEMPLATE_USUARIOS_BIO (emulado)
        AtualizarTemplate = 0xE7,           // CMD_RECEBER_TEMPLATE_USUARIOS_BIO_NAO_EMULADO
        Verificar_Firmware = 0xFA,          // CMD_RECEBER_FIRMWARE
        #endregion

        #region Requisições da placa biométrica
        ListaUsuariosBio = 10,
        VerificarUsuario = 0x14,            // REQUISICAO_TEMPLATE_USUARIO (20)
        ExcluirUsuario = 0x15,              // REQUISICAO_EXCLUIR_TEMPLATE_USUARIO (21)
        EnviarUsuario = 23,
        TrocarTemplate = 33,
        /// <summary>
        /// No literal in the tree names it; the next free code after TrocarTemplate.
        /// </summary>
        SecurityLevel = 34
        #endregion
    }
}
