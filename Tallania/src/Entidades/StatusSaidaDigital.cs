/*
 * Pairs a one-byte device number with a one-byte output status.
 */
namespace Tallania.Entidades
{
    public class StatusSaidaDigital
    {
        public byte Dispositivo { get; set; }

        public byte Status { get; set; }
    }
}
