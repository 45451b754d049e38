/*
 * Hands raw firmware reply bytes to TratarFirmware.Processar through a new Coletor. Each test then
 * checks the parsed Firmware, the next state and what is left of the packet.
 */
using DriverAcessoService.Acesso;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using Xunit;

namespace DriverAcesso.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// The Coletor is new for each call, with the bytes placed in Pacote as if they had just
        /// been received.
        /// </summary>
        private static Coletor Tratar(params byte[] resposta)
        {
            var inner = new Coletor { Pacote = resposta };
            // The handler gets no connection at all, and the three tests pass without one.
            ComunicacaoInner comunicacao = null;
            TratarFirmware.getInstance().Processar(inner, ref comunicacao);
            return inner;
        }

        [Fact]
        public void TratarFirmware_RespostaDe8Bytes_PreencheFirmwareESegueParaConfigurarOffline()
        {
            // [0] line 18, [3] major 5, [4] minor 2, [6] reset version 3, [7] bio technology 7 (LFD)
            Coletor inner = Tratar(18, 0, 0, 5, 2, 0, 3, 7);

            Assert.Equal("Inner Acesso Bio Rev 3 Versao : 5.2", inner.Firmware.Versao);
            Assert.Equal(18, inner.Firmware.Linha);
            Assert.Equal(5, inner.Firmware.VersaoAlta);
            Assert.Equal(2, inner.Firmware.VersaoBaixa);
            Assert.True(inner.Firmware.InnerAcesso);
            Assert.True(inner.Firmware.Biometrico);
            Assert.Same(ConfigurarOffline.getInstance(), inner.EstadoAtual);
            // A complete reply is consumed from the packet.
            Assert.Empty(inner.Pacote);
            Assert.Same(SolicitarQuantidadeBilhetes.getInstance(), inner.Firmware.EstadoColetarBilhetes());
        }

        [Fact]
        public void TratarFirmware_OutraLinhaSemBio_NaoEInnerAcessoEColetaSemContagem()
        {
            Coletor inner = Tratar(3, 0, 0, 4, 11, 0, 0, 0);

            Assert.Equal("Inner Linha 3 Versao : 4.11", inner.Firmware.Versao);
            Assert.False(inner.Firmware.InnerAcesso);
            Assert.False(inner.Firmware.Biometrico);
            Assert.Same(ColetarBilhetes.getInstance(), inner.Firmware.EstadoColetarBilhetes());
        }

        [Fact]
        public void TratarFirmware_RespostaIncompleta_MantemEstadoEAguarda()
        {
            // Four bytes, short of the eight a full reply has.
            Coletor inner = Tratar(18, 0, 0, 5);

            Assert.Same(SolicitaDataHora.getInstance(), inner.EstadoAtual);
            Assert.Equal(0, inner.Firmware.VersaoAlta);
            // The four bytes stay in the packet, waiting for the rest of the reply.
            Assert.Equal(4, inner.Pacote.Length);
        }
    }
}
