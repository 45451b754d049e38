namespace DriverAcessoService.Acesso
{
    /// <summary>
    /// Terminal reads used to probe a terminal.
    /// </summary>
    public enum ComandosInner
    {
        /// <summary>
        /// Reads the terminal clock (CMD_RECEBER_HORARIOS_SEGUNDOS, 6 bytes dd MM yy hh mm ss):
        /// any answer means the terminal is back.
        /// </summary>
        SolicitarStatus = 0xD9
    }
}
