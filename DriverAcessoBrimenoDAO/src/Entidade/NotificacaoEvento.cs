/*
 * Data holder for a raw event byte array from a device, together with its occurrence time.
 */
using System;

namespace DriverAcessoBrimeno.DAO.Entidade
{
    public class NotificacaoEvento
    {
        public int Dispositivo { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public Byte[] Evento { get; set; }
    }
}
