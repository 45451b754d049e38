namespace DriverAcessoService.Acesso.HttpInner
{
    /// <summary>
    /// Terminal commands some states send by name; the values are the Enumeradores.CMD_* codes.
    /// </summary>
    public enum Comando
    {
        OnkeySolicitar = 0x08,      // CMD_ACIONAR_BIP_CURTO
        BlocoOnline = 0x1A,         // CMD_PING_ONLINE
        TecladoAutorizar = 0x6B,    // CMD_FORMAS_ENTRADA (5 bytes)
        Condensada2 = 0xD0,         // CMD_STATUS_SENSOR (3 bytes)
        Condensada3 = 0xEB          // CMD_RECEBER_QUANTIDADE_BILHETES_OFF (2 bytes)
    }
}
